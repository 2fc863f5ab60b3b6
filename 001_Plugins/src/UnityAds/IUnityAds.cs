using UnityEngine;

namespace UnityAds
{
    /// <summary>
    /// Base class of all Unity Ads solutions for different platforms.
    /// </summary>
    public abstract class IUnityAds
    {
        /// <summary>
        /// Finish status after playing an ad.
        /// </summary>
        public enum AdFinishState { Error, Skipped, Completed }

        /// <summary>
        /// Each callback receives the placement id the native side sent with the event.
        /// </summary>
        public delegate void AdReadyCallback(string placementId);

        public delegate void AdStartedCallback(string placementId);

        /// <summary>
        /// In the Android implementation, shown is true only for a completed ad. Skipped or failed
        /// ads report false.
        /// </summary>
        public delegate void AdFinishedCallback(string placementId, bool shown);

        public delegate void AdClickedCallback(string placementId);

        /// <summary>
        /// isReady is the placement's new readiness after the change.
        /// </summary>
        public delegate void AdChangedStateCallback(string placementId, bool isReady);

        /// <summary>
        /// Each event starts with an empty handler, so the Raise methods can invoke it with no null
        /// check even when nothing has subscribed.
        /// </summary>
        public event AdReadyCallback AdReady = s => { };
        public event AdStartedCallback AdStarted = s => { };
        public event AdFinishedCallback AdFinished = (s, b) => { };
        public event AdClickedCallback AdClicked = s => { };
        public event AdChangedStateCallback AdChangedState = (s, b) => { };

        /// <summary>
        /// C# events can only be invoked inside the declaring class, so these helpers let
        /// subclasses fire them.
        /// </summary>
        protected void RaiseAdReady(string placementId)
        {
            AdReady(placementId);
        }

        protected void RaiseAdStarted(string placementId)
        {
            AdStarted(placementId);
        }

        protected void RaiseAdFinished(string placementId, bool shown)
        {
            AdFinished(placementId, shown);
        }

        protected void RaiseAdClicked(string placementId)
        {
            AdClicked(placementId);
        }

        protected void RaiseAdChangedState(string placementId, bool isReady)
        {
            AdChangedState(placementId, isReady);
        }

        /// <summary>
        /// Whether Unity Ads is supported by the device.
        /// </summary>
        /// <value>
        /// <c>true</c> if this is supported; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsSupported { get; }

        /// <summary>
        /// Initialize UnityAds plugin for the specified gameId and testMode.
        /// </summary>
        /// <param name="gameId">Game identifier.</param>
        /// <param name="testMode">If set to <c>true</c> test mode will be enabled.</param>
        public abstract void Initialize(string gameId, bool testMode);

        /// <summary>
        /// Determines whether there is an ad available for the specified placementId.
        /// </summary>
        /// <returns><c>true</c> if the SDK has received a callback stating the specified placement is ready to be shown to a user; otherwise, <c>false</c>if the specified placement is not ready to
        /// be shown to a user.</returns>
        /// <param name="placementId">Placement identifier.</param>
        public abstract bool IsReady(string placementId);

        /// <summary>
        /// Shows an ad  for the specified placementId.
        /// </summary>
        /// <param name="placementId">Placement identifier.</param>
        public abstract void ShowAd(string placementId);

        /// <summary>
        /// If there is a pending reward from an incentivized placement while an ad is showing, the placement ID will be returned.
        /// </summary>
        /// <returns>The pending reward placement identifier.</returns>
        public abstract string GetPendingRewardPlacementId();
    }
}
