using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shakes a menu's content: a jolt down by the strength, then back to its place.
/// </summary>
public class ShakeAnimation
{
    private const float Offset = 10f;
    private const float Duration = 0.2f;

    public void Shake(RectTransform target, Vector3 initialPosition, float strength)
    {
        target.localPosition = initialPosition + Vector3.down * Offset * strength;
        target.DOLocalMove(initialPosition, Duration);
    }
}
