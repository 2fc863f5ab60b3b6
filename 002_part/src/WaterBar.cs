using UnityEngine;

/// <summary>
/// The water bar of a battle's HUD; MenuManager hands it out.
/// </summary>
public class WaterBar : MonoBehaviour
{
}
