using UnityEngine;

/// <summary>
/// The sand storm over the road; its wind is strong while the storm is active.
/// </summary>
public class SandEffect : MonoBehaviour
{
    public enum SandStormState
    {
        None,
        Raising,
        Active,
        Disappear,
    }

    public SandStormState State { get; set; }

    public bool IsStrongWind
    {
        get { return State == SandStormState.Active; }
    }
}
