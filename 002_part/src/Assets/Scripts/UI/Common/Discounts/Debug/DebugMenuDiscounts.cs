/*
 * Empty MonoBehaviour in the discounts debug namespace; it holds no code.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Common.Discounts.Debug
{
    public class DebugMenuDiscounts : MonoBehaviour
    {
    }
}
