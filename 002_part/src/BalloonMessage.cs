using System;
using UnityEngine;

/// <summary>
/// A balloon with a text, pointing at a target; it goes when closed.
/// </summary>
public class BalloonMessage : MonoBehaviour
{
    [SerializeField]
    private TextV2 text;

    public event Action Closed = delegate { };

    public void Init(string message)
    {
        text.text = message;
    }

    public void Close()
    {
        Closed();
        Destroy(gameObject);
    }
}
