/*
 * Connects the Android Unity Ads SDK to the base class's events. Initialize creates a Java
 * listener object and hands it a runnable; when the listener fires it, NativeCallback reads the
 * event data and queues the matching Raise call through the dispatcher passed to the constructor.
 * IsReady, ShowAd and GetPendingRewardPlacementId call the listener directly, so Initialize must
 * run before them.
 */
using System;
using UnityEngine;

namespace UnityAds
{
    public class UnityAdsAndroid : IUnityAds
    {
        static AndroidJavaClass unityAdsCls = new AndroidJavaClass("com.unity3d.ads.UnityAds");

        AndroidJavaObject androidListener;

        /// <summary>
        /// Each event-raising delegate runs through this dispatcher; if the constructor gets null,
        /// it stays unset.
        /// </summary>
        private Action<Action> beginInvokeOnMainThread;

        public UnityAdsAndroid(Action<Action> beginInvokeOnMainThread)
        {
            if (beginInvokeOnMainThread == null)
            {
                return;
            }
            this.beginInvokeOnMainThread = beginInvokeOnMainThread;
        }

        public override bool IsSupported
        {
            get
            {
                return unityAdsCls.CallStatic<bool>("isSupported");
            }
        }

        public override void Initialize(string gameId, bool testMode)
        {
            androidListener = new AndroidJavaObject("com.torralio.DeadAheadTactics.unityads.UnityAdsListener");
            // The listener calls NativeCallback back through this runnable, so each event reaches
            // C# only after init.
            androidListener.Call("init", gameId, testMode, new AndroidJavaRunnable(NativeCallback));
        }

        public override bool IsReady(string placementId)
        {
            return androidListener.Call<bool>("isReady", placementId);
        }

        public override void ShowAd(string placementId)
        {
            androidListener.Call("show", placementId);
        }

        public override string GetPendingRewardPlacementId()
        {
            return androidListener.Call<string>("getPendingRewardPlacementId");
        }

        void NativeCallback()
        {
            // The using block releases the Java reference to the callback data once its fields
            // have been read.
            using (var data = androidListener.Call<AndroidJavaObject>("getCallbackData"))
            {
                string evt = data.Get<string>("event");
                string placement = data.Get<string>("placement");

                this.beginInvokeOnMainThread.Invoke(() => {
                    Debug.LogFormat("Callback event:{0} - {1}",evt,placement);
                });

                switch (evt)
                {
                case "AdsReady":
                    this.beginInvokeOnMainThread.Invoke(() => {
                        RaiseAdReady(placement);
                    });
                    break;
                case "AdsStart":
                    this.beginInvokeOnMainThread.Invoke(() => {
                        RaiseAdStarted(placement);
                    });
                    break;
                case "AdsFinish":
                    var finishState = data.Get<string>("finishState");
                    this.beginInvokeOnMainThread.Invoke(() => {
                        // Shown is true only for an exact "COMPLETED" match, so a skipped ad
                        // reports false.
                        RaiseAdFinished(placement, finishState == "COMPLETED");
                    });
                    break;
                // Errors raise no event, so listeners get no finish notice for a failed ad.
                case "AdsError":
                    break;
                case "AdsChangedState":
                    // The state change comes in the same finishState field, and is matched to
                    // "Ready" ignoring case, so "READY" also counts as ready.
                    var isReady = data.Get<string>("finishState").Equals("Ready", StringComparison.OrdinalIgnoreCase);
                    this.beginInvokeOnMainThread.Invoke(() => {
                        RaiseAdChangedState(placement, isReady);
                    });
                    break;
                case "AdsClick":
                    this.beginInvokeOnMainThread.Invoke(() => {
                        RaiseAdClicked(placement);
                    });
                    break;
                }
            }
        }
    }
}
