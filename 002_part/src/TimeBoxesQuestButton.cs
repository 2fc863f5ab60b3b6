using UnityEngine;

/// <summary>
/// The map's time boxes quest button; MenuManager keeps the one the map sets.
/// </summary>
public class TimeBoxesQuestButton : MonoBehaviour
{
}
