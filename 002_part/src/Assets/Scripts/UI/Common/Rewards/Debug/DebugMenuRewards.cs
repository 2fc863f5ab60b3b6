/*
 * Empty MonoBehaviour in the rewards debug namespace; it holds no code.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Common.Rewards.Debug
{
    public class DebugMenuRewards : MonoBehaviour
    {
    }
}
