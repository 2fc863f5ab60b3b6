using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SaveGame;
using UI.Blockers;
using UnityEngine;

namespace Billing
{
    /// <summary>
    /// The game's store: the platform's IStore (StoreIOS on iOS, none elsewhere). Products are
    /// known to the store by their ProductId's name. A purchase the store reports paid is given
    /// through Shop, saved, then finalized; an unpaid one gives nothing. Purchases the player
    /// started in the App Store (promo IAPs) wait here until the game processes them.
    /// </summary>
    public class StoreService
    {
        private static StoreService instance;

        private readonly IStore store;

        private readonly List<string> unconsumedPromoIAPs = new List<string>();

        private readonly Dictionary<ProductId, string> prices = new Dictionary<ProductId, string>();

        private InAppUIBlocker blocker;

        private int purchasedCount;

        /// <summary>
        /// A product's formatted price arrived.
        /// </summary>
        public event Action<ProductId> PriceReceived = delegate { };

        private StoreService()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var storeIOS = new StoreIOS(Game.Instance.BeginInvokeOnMainThread);
                storeIOS.PromoIAPReceivedIos += productId => unconsumedPromoIAPs.Add(productId);
                // A build not installed from the App Store buys in its sandbox.
                storeIOS.ItemPurchasedIos += (productId, price, currency, transactionId, isRestored, receipt, title, description, localizedPrice) =>
                    Analytics.Instance.OnItemPurchasedIos(productId, price, currency, transactionId, isRestored, !Game.IsAppStore, ++purchasedCount);
                store = storeIOS;
                store.ProductInfoReceived += OnProductInfoReceived;
                store.ItemPurchased += OnItemPurchased;
            }
        }

        public static StoreService Instance
        {
            get { return instance ?? (instance = new StoreService()); }
        }

        public IStore Store
        {
            get { return store; }
        }

        /// <summary>
        /// Asks the store for the prices of every product.
        /// </summary>
        public void RequestPrices()
        {
            var products = (ProductId[])Enum.GetValues(typeof(ProductId));
            store.RequestPrices(products.Select(p => p.ToString()).ToArray(), products.Select(p => GetShopBundle(p) == Shop.ShopBundleType.None).ToArray());
        }

        /// <summary>
        /// The store's formatted price; null until it arrives.
        /// </summary>
        public string GetPrice(ProductId productId)
        {
            string price;
            prices.TryGetValue(productId, out price);
            return price;
        }

        public void RequestPayment(ProductId productId)
        {
            store.RequestPayment(productId.ToString());
        }

        public static ProductId GetShopBundleProductId(Shop.ShopBundleType bundle)
        {
            return (ProductId)Enum.Parse(typeof(ProductId), "ShopBundle_" + bundle);
        }

        private static Shop.ShopBundleType GetShopBundle(ProductId productId)
        {
            var name = productId.ToString();
            return name.StartsWith("ShopBundle_") ? (Shop.ShopBundleType)Enum.Parse(typeof(Shop.ShopBundleType), name.Substring("ShopBundle_".Length)) : Shop.ShopBundleType.None;
        }

        private void OnProductInfoReceived(string productId, string formattedPrice)
        {
            ProductId id;
            if (Enum.TryParse(productId, out id))
            {
                prices[id] = formattedPrice;
                PriceReceived(id);
            }
        }

        /// <summary>
        /// Gives what was paid for, saves, then finalizes the transaction. A product the game
        /// doesn't know is left unfinalized.
        /// </summary>
        private void OnItemPurchased(string productId, string transactionId)
        {
            ProductId id;
            if (!Enum.TryParse(productId, out id))
            {
                Debug.LogWarning("StoreService: unknown product purchased: " + productId);
                return;
            }

            var bundle = GetShopBundle(id);
            switch (id)
            {
                case ProductId.CoinPack1:
                case ProductId.CoinPack2:
                case ProductId.CoinPack3:
                    Shop.Instance.BuyCoinPackForIAP(id);
                    break;
                case ProductId.SupplyPack:
                    Shop.Instance.BuyShoxBox1PackForIAP(id);
                    break;
                case ProductId.LegendaryBoxes1:
                case ProductId.LegendaryBoxes2:
                case ProductId.LegendaryBoxes3:
                    Shop.Instance.BuyLegendaryBoxesForIAP(id);
                    break;
                default:
                    Shop.Instance.BuyShopBundle(bundle, id, productId);
                    break;
            }

            SaveGameService.Instance.SaveUserData("StoreService.OnItemPurchased", SaveGameService.SaveMode.LocalAndServer, false);
            store.FinalizeSuccessfulPayment(productId, transactionId);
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
