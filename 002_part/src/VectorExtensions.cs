using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// "x y z".
    /// </summary>
    public static Vector3 Parse(string value)
    {
        float[] v = ParseFloats(value);
        return new Vector3(v[0], v[1], v[2]);
    }

    /// <summary>
    /// Numbers separated by spaces, with a point for decimals.
    /// </summary>
    public static float[] ParseFloats(string value)
    {
        return value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    }
}
