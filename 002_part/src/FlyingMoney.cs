using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coins that fly to the currency bar; MenuManager places it from its prefab when first asked.
/// </summary>
public class FlyingMoney : MonoBehaviour
{
    private const float FlyTime = 0.5f;

    public enum Options
    {
        None
    }

    /// <summary>
    /// The sprites fly from one image to the other; onComplete runs when they land.
    /// </summary>
    public void AnimateItems(Image from, Image to, List<Sprite> sprites, Action onComplete, Options options)
    {
        DOTween.Sequence().AppendInterval(FlyTime).AppendCallback(() => onComplete());
    }
}
