/*
 * Holds the battle scene's effect prefabs, assigned in the Unity inspector, and hands them out
 * through read-only properties; four are typed effect components and three are plain GameObjects.
 * Nothing here spawns or changes them. Each property returns the serialized reference as it is,
 * which is null when the inspector slot was left empty.
 */
using UnityEngine;

/// <summary>
/// The battle scene's effect prefabs.
/// </summary>
public class BattleEffects : MonoBehaviour
{
    [SerializeField] private FxBalloon fxBalloon;
    [SerializeField] private FxBulletHit fxBulletHit;
    [SerializeField] private FxEarnedResourceText fxEarnedResourceText;
    [SerializeField] private GameObject bangExplosion;
    [SerializeField] private GameObject fxLightning;
    [SerializeField] private GameObject fxDustExplosion;
    [SerializeField] private FxLootItem fxLootItem;

    public FxBalloon FxBalloon
    {
        get { return fxBalloon; }
    }

    public FxBulletHit FxBulletHit
    {
        get { return fxBulletHit; }
    }

    public FxEarnedResourceText FxEarnedResourceText
    {
        get { return fxEarnedResourceText; }
    }

    public GameObject BangExplosion
    {
        get { return bangExplosion; }
    }

    public GameObject FxLightning
    {
        get { return fxLightning; }
    }

    public GameObject FxDustExplosion
    {
        get { return fxDustExplosion; }
    }

    public FxLootItem FxLootItem
    {
        get { return fxLootItem; }
    }
}
