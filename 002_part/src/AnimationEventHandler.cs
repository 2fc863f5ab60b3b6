using System;
using UnityEngine;

/// <summary>
/// Receives the animation event of its object's animator clip and raises AnimationEvent.
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
    public event Action AnimationEvent = delegate { };

    /// <summary>
    /// Called by the clip's animation event.
    /// </summary>
    public void OnAnimationEvent()
    {
        AnimationEvent();
    }
}
