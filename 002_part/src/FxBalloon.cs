using UnityEngine;

/// <summary>
/// A unit's speech balloon.
/// </summary>
public class FxBalloon : MonoBehaviour
{
    private const float Cooldown = 3f;

    private static float lastSpawnTime = float.MinValue;

    public string Text { get; set; }

    /// <summary>
    /// One balloon in the battle every Cooldown seconds, unless the caller ignores it.
    /// </summary>
    public static bool CanSpawnBalloon(bool ignoreCooldown)
    {
        if (!ignoreCooldown && Time.time - lastSpawnTime < Cooldown)
        {
            return false;
        }
        lastSpawnTime = Time.time;
        return true;
    }
}
