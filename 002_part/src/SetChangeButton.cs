using UnityEngine;

/// <summary>
/// The map's button that changes the set; MenuManager hands it out.
/// </summary>
public class SetChangeButton : MonoBehaviour
{
}
