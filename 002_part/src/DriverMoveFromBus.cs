using UnityEngine;

/// <summary>
/// The bus driver; his object is active while he is out of the bus, and Bill stays hidden then.
/// </summary>
public class DriverMoveFromBus : MonoBehaviour
{
}
