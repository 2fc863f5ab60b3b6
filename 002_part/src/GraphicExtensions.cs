/*
 * Changes only a UI graphic's alpha, keeping its other color channels.
 */
using UnityEngine.UI;

public static class GraphicExtensions
{
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        var c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }
}
