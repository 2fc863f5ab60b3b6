using UnityEngine;

/// <summary>
/// A smoke puff a part on the bus shows.
/// </summary>
public class CarPartSmoke : MonoBehaviour
{
}
