using UnityEngine;

/// <summary>
/// The fear or rage sign over a unit's head.
/// </summary>
public class FearAndRageAnimation : MonoBehaviour
{
    public enum AnimationType
    {
        None = 0,
        Fear,
        Rage
    }

    public AnimationType Playing { get; private set; }

    public void Play(AnimationType type)
    {
        Playing = type;
    }

    public void Stop(AnimationType type)
    {
        if (Playing == type)
        {
            Playing = AnimationType.None;
        }
    }
}
