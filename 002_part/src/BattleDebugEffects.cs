using UnityEngine;

/// <summary>
/// Marks on the battle field for development builds, e.g. a cross where the player tapped.
/// </summary>
public class BattleDebugEffects
{
    private const float CrossLifeTime = 1f;

    private static readonly BattleDebugEffects instance = new BattleDebugEffects();

    public static BattleDebugEffects Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Only in development builds; autoHide removes the cross after a second.
    /// </summary>
    public void SpawnDebugCross(Vector3 position, Transform parent, Color color, bool autoHide)
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }
        var cross = new GameObject("DebugCross");
        cross.transform.SetParent(parent, false);
        cross.transform.position = position;
        cross.AddComponent<SpriteRenderer>().color = color;
        if (autoHide)
        {
            Object.Destroy(cross, CrossLifeTime);
        }
    }
}
