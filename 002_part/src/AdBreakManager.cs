using System;
using UnityAds;

/// <summary>
/// The ad breaks: a video ad of the ads plug-in, shown on request; AdFinished when it ends.
/// </summary>
public class AdBreakManager
{
    private const string GameId = "1234567";
    private const string Placement = "video";

    private static readonly AdBreakManager instance = new AdBreakManager();

    private IUnityAds ads;

    public static AdBreakManager Instance
    {
        get { return instance; }
    }

    public event Action AdFinished = delegate { };

    /// <summary>
    /// Whether the last ad break's ad was shown to its end (not skipped, failed or missing).
    /// </summary>
    public bool IsAdShown { get; private set; }

    public void Init(IUnityAds ads)
    {
        this.ads = ads;
        ads.AdFinished += OnAdFinished;
        ads.Initialize(GameId, !Game.IsProduction);
    }

    /// <summary>
    /// With no ad ready the break ends at once, as an ad that wasn't shown.
    /// </summary>
    public void ShowAd()
    {
        if (!ads.IsReady(Placement))
        {
            OnAdFinished(Placement, false);
            return;
        }
        ads.ShowAd(Placement);
    }

    private void OnAdFinished(string placementId, bool shown)
    {
        if (placementId == Placement)
        {
            IsAdShown = shown;
            AdFinished();
        }
    }
}
