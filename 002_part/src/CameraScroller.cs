using UnityEngine;

/// <summary>
/// Scrolls the map's camera; MapLoader turns it on once the map starts.
/// </summary>
public class CameraScroller : MonoBehaviour
{
}
