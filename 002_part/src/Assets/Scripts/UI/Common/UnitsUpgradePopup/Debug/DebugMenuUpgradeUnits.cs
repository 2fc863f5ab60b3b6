/*
 * Empty MonoBehaviour in the unit upgrade debug namespace; it holds no code.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Common.UnitsUpgradePopup.Debug
{
    public class DebugMenuUpgradeUnits : MonoBehaviour
    {
    }
}
