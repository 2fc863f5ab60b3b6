using UnityEngine;

/// <summary>
/// The map's bottom buttons; MenuManager hands it out and keeps it inside the safe area.
/// </summary>
public class BottomButtonsPanel : MonoBehaviour
{
}
