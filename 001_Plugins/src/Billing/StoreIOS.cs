/*
 * Bridges the native App Store billing layer to IStore. The constructor stores itself in a static
 * field and registers static callbacks with the native side; those callbacks reach the object only
 * through that field, so only the most recently constructed instance gets events. Each callback
 * copies native strings into managed ones on the calling thread, then queues the event on the main
 * thread through the supplied beginInvokeOnMainThread action. Product details from price responses
 * are cached by id, and a later purchase of a cached id also raises ItemPurchasedIos with price,
 * currency, title and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;
using Plugins;
using Plugins.Utils;

namespace Billing
{
    public class StoreIOS : IStore
	{
		/// <summary>
		/// Cached store details for one product, filled from a price response and read when that
		/// product is bought.
		/// </summary>
		class ProductInfo
		{
		    public ProductInfo(double locPrice, string currency, string title, string description)
		    {
		        LocPrice = locPrice;
		        Currency = currency;
		        Title = title;
		        Description = description;
		    }

		    public double LocPrice { get; private set; }

			/// <summary>
			/// Culture-sensitive: LocPrice.ToString() uses the current culture, so 4.99 becomes
			/// "4.99" or "4,99" depending on the device settings.
			/// </summary>
			public string Price
			{
				get
				{
					return LocPrice.ToString();
				}

			}

            public string Currency { get; private set; }

			public string Title { get; private set; }

			public string Description { get; private set; }
		};

		public delegate void ProductInfoReceivedCallbackNative(IntPtr productId, IntPtr formattedPrice, double price, IntPtr currency, IntPtr locale, IntPtr title, IntPtr description);
		public delegate void BeforeItemPurchasedCallbackIos();
		public delegate void ItemPurchasedCallbackNative(IntPtr productId, IntPtr transactionId, bool isRestored, byte[] receipt);
		public delegate void ItemPurchasedCallbackIos(string productId, string price, string currency, string transactionId, bool isRestored, string receipt, string localizedTitle, string localizedDescription, double localizedPrice);
        public delegate void PaymentFailedCallbackNative(IntPtr productId, IntPtr transactionId, StoreError error);
		public delegate void PromoIAPReceivedCallbackNative(IntPtr productId);
		public delegate void PromoIAPReceivedCallbackIos(string productId);

	    /// <summary>
	    /// iOS-specific events beyond IStore; like the base events they start with empty handlers
	    /// so invoking them needs no null check.
	    /// </summary>
	    public event BeforeItemPurchasedCallbackIos BeforeItemPurchasedIos = () => { };
	    public event ItemPurchasedCallbackIos ItemPurchasedIos = (a, b, c, d, e, f, g, h, i) => { };
	    public event PromoIAPReceivedCallbackIos PromoIAPReceivedIos = (s) => { };

	    static StoreIOS instance;
	    // Kept here, because native code calls them long after the constructor hands them over.
	    static readonly ProductInfoReceivedCallbackNative onProductInfoReceived = OnProductInfoReceived;
	    static readonly BeforeItemPurchasedCallbackIos onBeforeItemPurchased = OnBeforeItemPurchased;
	    static readonly ItemPurchasedCallbackNative onItemPurchased = OnItemPurchased;
	    static readonly PaymentFailedCallbackNative onPaymentFailed = OnPaymentFailed;
	    static readonly RestorePurchasesFinishedCallback onRestorePurchasesFinished = OnRestorePurchasesFinished;
	    static readonly PromoIAPReceivedCallbackNative onPromoIAPReceived = OnPromoIAPReceived;
	    /// <summary>
	    /// Supplied by the caller; every native callback in this class posts its work through it so
	    /// subscribers receive events on the main thread.
	    /// </summary>
	    private Action<Action> beginInvokeOnMainThread;

        /// <summary>
        /// Keyed by product id; a repeat price response for the same id overwrites the entry.
        /// Written and read only inside actions queued to the main thread.
        /// </summary>
        private Dictionary<string, ProductInfo> productInfos = new Dictionary<string, ProductInfo>();

		public StoreIOS(Action<Action> beginInvokeOnMainThread)
		{
			// Set before the native init call so callbacks arriving from the init onward can reach
			// this instance.
			instance = this;
			this.beginInvokeOnMainThread = beginInvokeOnMainThread;
			IOSAppStoreBillingInit(onProductInfoReceived, onBeforeItemPurchased, onItemPurchased, onPaymentFailed, onRestorePurchasesFinished, onPromoIAPReceived);
		}

		[DllImport("__Internal")]
		private static extern void IOSAppStoreBillingInit(ProductInfoReceivedCallbackNative cb1, BeforeItemPurchasedCallbackIos cb2, ItemPurchasedCallbackNative cb3, PaymentFailedCallbackNative cb4, RestorePurchasesFinishedCallback cb5, PromoIAPReceivedCallbackNative cb6);

		[DllImport("__Internal")]
		private static extern void IOSAppStoreBillingDestroy();

		[DllImport("__Internal")]
		private static extern void IOSAppStoreBillingRequestPrices(IntPtr[] productIDs, int size);

		[DllImport("__Internal")]
		private static extern void IOSAppStoreBillingCancelRequestPrices();

		[DllImport("__Internal")]
		private static extern bool IOSAppStoreBillingCanMakePayments();

		[DllImport("__Internal")]
		private static extern void IOSAppStoreBillingRequestPayment(IntPtr productID);

        [DllImport("__Internal")]
		private static extern void IOSAppStoreBillingFinalizePayment(IntPtr productID, IntPtr transactionId);

		[DllImport("__Internal")]
		private static extern void IOSAppStoreBillingRestoreCompletedTransactions();

        public override void Dispose()
        {
			IOSAppStoreBillingDestroy();
            instance = null;
        }

        [MonoPInvokeCallback(typeof(ProductInfoReceivedCallbackNative))]
		private static void OnProductInfoReceived(IntPtr productId, IntPtr formattedPrice, double price, IntPtr currency, IntPtr locale, IntPtr title, IntPtr description)
		{
			// Strings are converted here, before queuing, so the main-thread action captures
			// managed copies rather than the native pointers.
			var productIdStr = StringUtils.GetStringFromNativeUtf8(productId);
			var formattedPriceStr = StringUtils.GetStringFromNativeUtf8(formattedPrice);
			var currencyStr = StringUtils.GetStringFromNativeUtf8(currency);
			var localeStr = StringUtils.GetStringFromNativeUtf8(locale);
			var titleStr = StringUtils.GetStringFromNativeUtf8(title);
			var descriptionStr = StringUtils.GetStringFromNativeUtf8(description);

			instance.beginInvokeOnMainThread.Invoke(() =>
				{
					// Locale is raised before the product info, and because of the base-class
					// latch only the first response's locale reaches LocaleLoaded.
					instance.RaiseLocaleLoaded(localeStr);
					instance.RaiseProductInfoReceived(productIdStr, formattedPriceStr);
					// Cached so a later OnItemPurchased for this id can add price, currency, title
					// and description to ItemPurchasedIos.
					instance.productInfos[productIdStr] = new ProductInfo(price, currencyStr, titleStr, descriptionStr);
				});
        }

		[MonoPInvokeCallback(typeof(BeforeItemPurchasedCallbackIos))]
		private static void OnBeforeItemPurchased()
		{
			IOSLogger.Log("StoreIOS, OnBeforeItemPurchased");

			instance.beginInvokeOnMainThread.Invoke(() =>
				instance.BeforeItemPurchasedIos());
		}
			
		[MonoPInvokeCallback(typeof(ItemPurchasedCallbackNative))]
		private static void OnItemPurchased(IntPtr productId, IntPtr transactionId, bool isRestored, byte[] receipt)
		{
			var productIdStr = StringUtils.GetStringFromNativeUtf8(productId);
			var transactionIdStr = StringUtils.GetStringFromNativeUtf8(transactionId);
            // The receipt bytes are encoded to Base64 on the native callback thread, so the queued
            // action holds a string rather than the marshaled array.
            var base64receipt = Convert.ToBase64String(receipt);

			IOSLogger.Log(string.Format("StoreIOS, OnItemPurchased productId={0} transactionId={1} restored = {2}", productIdStr, transactionIdStr, isRestored));

			instance.beginInvokeOnMainThread.Invoke(() =>
			    {
                    // ItemPurchased always fires; ItemPurchasedIos fires only when a price
                    // response for this product was cached earlier, so buying or restoring a
                    // product whose price was never requested raises just the base event.
                    instance.RaiseItemPurchased(productIdStr, transactionIdStr);
                    ProductInfo productInfo;
                    if (instance.productInfos.TryGetValue(productIdStr, out productInfo))
                        instance.ItemPurchasedIos(productIdStr, productInfo.Price, productInfo.Currency, transactionIdStr, isRestored, base64receipt, productInfo.Title, productInfo.Description, productInfo.LocPrice);
            });
		}
			
		[MonoPInvokeCallback(typeof(PaymentFailedCallbackNative))]
        private static void OnPaymentFailed(IntPtr productId, IntPtr transactionId, StoreError error)
		{
			var productIdStr = StringUtils.GetStringFromNativeUtf8(productId);
            var transactionIdStr = StringUtils.GetStringFromNativeUtf8(transactionId);
			instance.beginInvokeOnMainThread.Invoke(() =>
				{ 
					IOSLogger.Log(string.Format("StoreIOS, payment {0} failed with error: {1}", productIdStr, error));
					instance.RaisePaymentFailed(productIdStr, transactionIdStr, error);
				});
		}

		[MonoPInvokeCallback(typeof(RestorePurchasesFinishedCallback))]
		private static void OnRestorePurchasesFinished()
		{
			instance.beginInvokeOnMainThread.Invoke(() =>
				instance.RaiseRestorePurchasesFinished());
		}

		[MonoPInvokeCallback(typeof(PromoIAPReceivedCallbackNative))]
		private static void OnPromoIAPReceived(IntPtr productId)
		{
			var productIdStr = StringUtils.GetStringFromNativeUtf8(productId);
			// Invoked directly rather than through a protected Raise method, because this event is
			// declared in this class.
			instance.beginInvokeOnMainThread.Invoke(() =>
			    instance.PromoIAPReceivedIos.Invoke(productIdStr));
		}

		public override void RequestPrices(string[] ids, bool[] consumableTypes)
		{
			// Each id is copied into unmanaged UTF-8 memory, and every copy is freed right after
			// the native call returns, so the pointers are valid only during that call. An empty
			// ids array sends size 0.
			var productIDs = ids.Select(StringUtils.AllocNativeUtf8FromString).ToArray();
            IOSAppStoreBillingRequestPrices(productIDs, ids.Length);
			foreach (var productID in productIDs)
			{
				Marshal.FreeHGlobal(productID);
			}
		}

		public override void CancelRequestPrices()
		{
			IOSAppStoreBillingCancelRequestPrices();
		}

		public override bool CanMakePayments()
		{
			return IOSAppStoreBillingCanMakePayments();
		}

		public override void RequestPayment(string productId)
		{
			// Same allocate, call, free pattern as RequestPrices: the pointer lives only for the
			// duration of the native call.
			var productIdNativePointer = StringUtils.AllocNativeUtf8FromString(productId);
			IOSAppStoreBillingRequestPayment(productIdNativePointer);
            Marshal.FreeHGlobal(productIdNativePointer);
        }

		public override void FinalizeSuccessfulPayment(string productId, string transactionId)
		{
			var productIdNativePointer = StringUtils.AllocNativeUtf8FromString(productId);
			var transactionIdNativePointer = StringUtils.AllocNativeUtf8FromString(transactionId);
			IOSAppStoreBillingFinalizePayment(productIdNativePointer, transactionIdNativePointer);
            Marshal.FreeHGlobal(productIdNativePointer);
            Marshal.FreeHGlobal(transactionIdNativePointer);
        }

		public override bool CanRestorePurchases()
		{
			// Always reports true; restore availability is not queried from the native layer.
			return true;
		}

		public override void RestorePurchases()
		{
			IOSAppStoreBillingRestoreCompletedTransactions();
		}
	}
}
