using UnityEngine;

/// <summary>
/// The weekly event battle's zombie counter; MenuManager hands it out and keeps it inside the safe area.
/// </summary>
public class EventZombiesCounter : MonoBehaviour
{
    public int ZombiesKilled { get; set; }
}
