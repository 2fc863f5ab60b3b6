using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup's arrow: it stands on the top or bottom edge of the popup's content and points away
/// from it (bottom: down, top: up).
/// </summary>
public class Corners : MonoBehaviour
{
    private const float AppearDuration = 0.1f;

    public enum CornerType
    {
        top,
        bottom
    }

    /// <summary>
    /// contentAboveArrow puts the arrow under the content, else over it; animate grows the arrow in.
    /// </summary>
    public void Init(CornerType type, HorizontalLayoutGroup content, bool animate, bool contentAboveArrow)
    {
        transform.localRotation = type == CornerType.bottom ? Quaternion.identity : Quaternion.Euler(0f, 0f, 180f);

        var contentRect = (RectTransform)content.transform;
        float halfHeight = contentRect.rect.height * 0.5f;
        transform.localPosition = contentRect.localPosition + new Vector3(0f, contentAboveArrow ? -halfHeight : halfHeight, 0f);

        if (animate)
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, AppearDuration);
        }
    }
}
