/*
 * Shows a localized notice before an ad: it fades the text in, waits half a second of real time,
 * asks AdBreakManager to play the ad and fades the text out. MenuClosed is raised when the manager
 * reports the ad finished, and that subscription exists only while the component is enabled.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AdBreakMenu : MonoBehaviour {
    /// <summary>
    /// Starts with an empty handler, so raising the event never throws when nobody has subscribed.
    /// </summary>
    public event Action MenuClosed = () => { };

    [SerializeField]
    private TextV2 text;
    
    private void Awake() {
        text.text = LocalizationManager.Instance.Get("gui.menu.AdBreak.text");
    }

    private void OnEnable() {
        AdBreakManager.Instance.AdFinished += OnAdFinished;
    }

    private void OnDisable() {
        AdBreakManager.Instance.AdFinished -= OnAdFinished;
    }

    public void ShowMenu() {
        text.SetAlpha(0f);
        // Both fades run on unscaled time, as the ad break pauses the game with Time.timeScale zero.
        text.DOFade(1f, 0.5f).SetUpdate(true).OnComplete(ShowAd);
    }

    private void ShowAd() {
        StartCoroutine(CoShowAd());
    }

    private IEnumerator CoShowAd() {
        yield return new WaitForSecondsRealtime(0.5f);
        AdBreakManager.Instance.ShowAd();
        // The fade-out starts right after the ad is requested, not after the ad has finished.
        text.DOFade(0f, 0.5f).SetUpdate(true);
    }

    private void OnAdFinished() {
        MenuClosed();
    }
}
