using UnityEngine.UI;

/// <summary>
/// The green button; RequireGlow asks for its glow.
/// </summary>
public class GreenButton : Button
{
    public bool RequireGlow { get; set; }

    public TextV2 Text
    {
        get { return GetComponentInChildren<TextV2>(); }
    }
}
