using System.Collections.Generic;
using UnityEngine;

public static class Colors
{
    public static readonly Color GrayOutlineText = new Color32(70, 70, 70, 128);

    public static readonly Color DarkOutlineText = new Color32(20, 20, 20, 160);

    public static readonly Color TransparantWhite = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// A price the player can't pay.
    /// </summary>
    public static readonly Color MoneyTextInsufficient = new Color32(230, 40, 40, 255);

    public static readonly Dictionary<InGameCurrencies, Color> InGameCurrenciesColors = new Dictionary<InGameCurrencies, Color>
    {
        { InGameCurrencies.Coins, new Color32(255, 220, 60, 255) },
        { InGameCurrencies.Prem, new Color32(90, 220, 255, 255) },
    };

    /// <summary>
    /// A unit's sprite as drawn, not tinted.
    /// </summary>
    public static readonly Color DefaultUnitColor = Color.white;

    /// <summary>
    /// A mission's complexity (1 to 3 in the config) to its label's color.
    /// </summary>
    public static readonly Dictionary<int, Color> MissionComplexitiesColors = new Dictionary<int, Color>
    {
        { 1, new Color32(120, 200, 60, 255) },
        { 2, new Color32(255, 170, 0, 255) },
        { 3, new Color32(230, 50, 40, 255) },
    };

    /// <summary>
    /// "r g b a", each from 0 to 1.
    /// </summary>
    public static Color Parse(string value)
    {
        float[] c = VectorExtensions.ParseFloats(value);
        return new Color(c[0], c[1], c[2], c[3]);
    }
}
