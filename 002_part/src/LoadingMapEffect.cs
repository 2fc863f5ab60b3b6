using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map coming in after loading: the map's camera zooms out from close to its view, then the
/// effect calls back and goes away.
/// </summary>
public class LoadingMapEffect : MonoBehaviour
{
    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private float startZoom = 0.8f;

    public void StartEffect(Camera mapCamera, Action onComplete)
    {
        var size = mapCamera.orthographicSize;
        mapCamera.orthographicSize = size * startZoom;
        DOTween.To(() => mapCamera.orthographicSize, s => mapCamera.orthographicSize = s, size, duration).OnComplete(delegate
        {
            onComplete();
            Destroy(gameObject);
        });
    }
}
