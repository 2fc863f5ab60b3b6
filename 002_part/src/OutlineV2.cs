using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The outline of a UI text.
/// </summary>
public class OutlineV2 : Outline
{
    public Color EffectColor
    {
        get { return effectColor; }
        set { effectColor = value; }
    }
}
