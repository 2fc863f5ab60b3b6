using UnityEngine;

/// <summary>
/// A car on the battle field whose door lets units out (the player's bus, the bandits' truck).
/// </summary>
public abstract class CommonCar : MonoBehaviour
{
    public enum State
    {
        None,
        Slows,
        Moving,
    }
}
