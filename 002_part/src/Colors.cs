using UnityEngine;

public static class Colors
{
    /// <summary>
    /// "r g b a", each from 0 to 1.
    /// </summary>
    public static Color Parse(string value)
    {
        float[] c = VectorExtensions.ParseFloats(value);
        return new Color(c[0], c[1], c[2], c[3]);
    }
}
