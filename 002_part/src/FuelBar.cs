using UnityEngine;

/// <summary>
/// The HUD's fuel (stamina) bar, on the map and in a campaign battle. The fuel it shows comes with
/// StaminaManager, which is not in the build yet.
/// </summary>
public class FuelBar : MonoBehaviour
{
    public void Init(bool isMap)
    {
    }
}
