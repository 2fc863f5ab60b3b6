using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bus's look: its roof door, which opens for Bill and closes behind him.
/// </summary>
public class BusSkin : MonoBehaviour
{
    public enum DoorTopAnimation
    {
        Open,
        Close
    }

    [SerializeField] private RepaintableAnimation doorTop;
    [SerializeField] private List<Sprite> doorTopOpenFrames = new List<Sprite>();
    [SerializeField] private List<Sprite> doorTopCloseFrames = new List<Sprite>();

    public RepaintableAnimation DoorTop
    {
        get { return doorTop; }
    }

    /// <summary>
    /// Sets the roof door's frames and rewinds it; it plays when told to.
    /// </summary>
    public void SetDoorTopAnimation(DoorTopAnimation animation)
    {
        doorTop.Frames = animation == DoorTopAnimation.Open ? doorTopOpenFrames : doorTopCloseFrames;
        doorTop.Reset();
    }
}
