using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The retry paid with an ad, offered when the fuel is short.
/// </summary>
public class RetryVideoButton : MonoBehaviour
{
    [SerializeField] private Button button;

    public Button Button
    {
        get { return button; }
    }
}
