using UnityEngine.UI;

/// <summary>
/// The game's text component.
/// </summary>
public class TextV2 : Text
{
    public void SetAlpha(float alpha)
    {
        var c = color;
        c.a = alpha;
        color = c;
    }
}
