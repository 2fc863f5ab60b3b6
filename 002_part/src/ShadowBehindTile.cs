using UnityEngine;

/// <summary>
/// The shadow the map draws behind a tile.
/// </summary>
public class ShadowBehindTile : MonoBehaviour
{
}
