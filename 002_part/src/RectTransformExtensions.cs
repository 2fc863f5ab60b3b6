/*
 * Changes only anchoredPosition's y; the struct copy must be assigned back to take effect.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static void SetAnchoredPosY(this RectTransform transform, float y)
    {
        var position = transform.anchoredPosition;
        position.y = y;
        transform.anchoredPosition = position;
    }
}
