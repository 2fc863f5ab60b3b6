using UnityEngine;

/// <summary>
/// A team's battle resources: courage (Water) and Rage.
/// </summary>
public class WaterManager : MonoBehaviour
{
    public enum Resource
    {
        None = 0,
        Water,
        Rage
    }
}
