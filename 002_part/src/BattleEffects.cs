using UnityEngine;

/// <summary>
/// The battle scene's effect prefabs.
/// </summary>
public class BattleEffects : MonoBehaviour
{
    [SerializeField] private FxBalloon fxBalloon;

    public FxBalloon FxBalloon
    {
        get { return fxBalloon; }
    }
}
