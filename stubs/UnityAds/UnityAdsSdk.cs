// Stand-in for the Unity Ads Android SDK (Java class com.unity3d.ads.UnityAds) and the game's Java
// listener around it (UnityAdsListener), reached through AndroidJavaClass/AndroidJavaObject. No ad
// is fetched or shown: init reports the placements ready, and a shown ad starts and ends as
// ShownAdFinishState says. The listener calls its runnable on the calling thread, once an event,
// with the event's data in getCallbackData.
using System;
using UnityEngine;

[AndroidJavaStandIn("com.unity3d.ads.UnityAds")]
public class UnityAdsSdk
{
	/// <summary>com.unity3d.ads.UnityAds.FinishState</summary>
	public enum FinishState { ERROR, SKIPPED, COMPLETED }

	/// <summary>The game's placements, ready once initialised.</summary>
	public static string[] Placements = { "video", "rewardedVideo" };

	/// <summary>How every shown ad ends; set by the host or a test.</summary>
	public static FinishState ShownAdFinishState = FinishState.COMPLETED;

	public static bool isSupported()
	{
		return true;
	}
}

[AndroidJavaStandIn("com.torralio.DeadAheadTactics.unityads.UnityAdsListener")]
public class UnityAdsListener
{
	/// <summary>What the runnable was called about.</summary>
	public class CallbackData
	{
		public string @event;
		public string placement;
		public string finishState;
	}

	AndroidJavaRunnable callback;
	CallbackData callbackData;
	bool initialized;
	string showing;

	public void init(string gameId, bool testMode, AndroidJavaRunnable callback)
	{
		this.callback = callback;
		initialized = true;
		foreach (var placement in UnityAdsSdk.Placements)
		{
			Report("AdsReady", placement, null);
			Report("AdsChangedState", placement, "Ready");
		}
	}

	public bool isReady(string placementId)
	{
		return initialized && Array.IndexOf(UnityAdsSdk.Placements, placementId) >= 0;
	}

	public void show(string placementId)
	{
		if (!isReady(placementId))
		{
			Report("AdsError", placementId, null);
			return;
		}
		showing = placementId;
		Report("AdsStart", placementId, null);
		Report("AdsFinish", placementId, UnityAdsSdk.ShownAdFinishState.ToString());
		showing = null;
	}

	/// <summary>The placement of the ad being shown, whose reward is pending; null otherwise.</summary>
	public string getPendingRewardPlacementId()
	{
		return showing;
	}

	public CallbackData getCallbackData()
	{
		return callbackData;
	}

	void Report(string evt, string placement, string finishState)
	{
		callbackData = new CallbackData { @event = evt, placement = placement, finishState = finishState };
		callback();
	}
}
