using UnityEngine;

/// <summary>
/// The rage bar of a battle's HUD; MenuManager hands it out.
/// </summary>
public class RageBar : MonoBehaviour
{
}
