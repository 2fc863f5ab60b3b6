using UnityEngine;

/// <summary>
/// The map's rank bar; a scene that has one is the map (MenuManager.IsMap).
/// </summary>
public class PlayerRank : MonoBehaviour
{
}
