using System.Collections;
using System.Collections.Generic;
using UI.Blockers;
using UnityEngine;

namespace Billing
{
    /// <summary>
    /// The game's store: the platform's IStore (StoreIOS on iOS, none elsewhere). Purchases the
    /// player started in the App Store (promo IAPs) wait here until the game processes them.
    /// </summary>
    public class StoreService
    {
        private static StoreService instance;

        private readonly IStore store;

        private readonly List<string> unconsumedPromoIAPs = new List<string>();

        private InAppUIBlocker blocker;

        private StoreService()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var storeIOS = new StoreIOS(Game.Instance.BeginInvokeOnMainThread);
                storeIOS.PromoIAPReceivedIos += productId => unconsumedPromoIAPs.Add(productId);
                store = storeIOS;
            }
        }

        public static StoreService Instance
        {
            get { return instance ?? (instance = new StoreService()); }
        }

        /// <summary>
        /// The map's menu shown while a purchase is under way.
        /// </summary>
        public void SetBlocker(InAppUIBlocker blocker)
        {
            this.blocker = blocker;
        }

        public bool HasUnconsumedPromoIAPs
        {
            get { return unconsumedPromoIAPs.Count > 0; }
        }

        /// <summary>
        /// Asks the store for the payment of each promo IAP, one at a time, and waits until the store
        /// answers it (paid or failed).
        /// </summary>
        public IEnumerator ProcessPromoIAPs()
        {
            while (unconsumedPromoIAPs.Count > 0)
            {
                var productId = unconsumedPromoIAPs[0];
                unconsumedPromoIAPs.RemoveAt(0);
                bool answered = false;
                IStore.ItemPurchasedCallback onPurchased = (id, transactionId) => answered |= id == productId;
                IStore.PaymentFailedCallback onFailed = (id, transactionId, error) => answered |= id == productId;
                store.ItemPurchased += onPurchased;
                store.PaymentFailed += onFailed;
                store.RequestPayment(productId);
                while (!answered)
                {
                    yield return null;
                }
                store.ItemPurchased -= onPurchased;
                store.PaymentFailed -= onFailed;
            }
        }
    }
}
