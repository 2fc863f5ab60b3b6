using UnityEngine;

/// <summary>
/// The map's star bar; MenuManager shows, hides and moves it.
/// </summary>
public class StarBar : MonoBehaviour
{
}
