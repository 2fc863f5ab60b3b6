using UnityEngine;

/// <summary>
/// One small panel of a unit's characteristic.
/// </summary>
public class SmallCharacteristicPanel : MonoBehaviour
{
}
