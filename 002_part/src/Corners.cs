using UnityEngine;

/// <summary>
/// The frame of a balloon or panel, with its arrow at one corner.
/// </summary>
public class Corners : MonoBehaviour
{
    public enum CornerType
    {
        top,
        bottom
    }
}
