/*
 * Defines the abstract store contract: subclasses implement price requests, payments, finalization
 * and restores, and report results back through the protected Raise methods, which fire the public
 * events. Events start with empty handlers, and the locale event is latched so it fires at most
 * once per store instance.
 */
using System;

namespace Billing
{
    public abstract class IStore : IDisposable
    {
        public delegate void ProductInfoReceivedCallback(string productId, string formattedPrice);

        public delegate void ItemPurchasedCallback(string productId, string transactionId);

        public delegate void RestorePurchasesFinishedCallback();

        public delegate void PaymentFailedCallback(string productId, string transactionId, StoreError errorCode);

        public delegate void LocaleLoadedCallback(string locale);

        /// <summary>
        /// Each event starts with an empty handler, so the Raise methods can invoke it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event ProductInfoReceivedCallback ProductInfoReceived = (a, b) => { };

        public event ItemPurchasedCallback ItemPurchased = (a, b) => { };

        public event PaymentFailedCallback PaymentFailed = (a, b, c) => { };

        public event RestorePurchasesFinishedCallback RestorePurchasesFinished = () => { };

        public event LocaleLoadedCallback LocaleLoaded = a => { };

        /// <summary>
        /// Latch for RaiseLocaleLoaded; once set it is never cleared, so every locale after the
        /// first is dropped.
        /// </summary>
        private bool localeLoadedFlag;
        /// <summary>
        /// Values follow declaration order (ClientInvalid is 0, ValidationFailed is 8); StoreIOS
        /// receives this enum directly from native callbacks, so reordering members changes what
        /// each incoming code means.
        /// </summary>
        public enum StoreError
        {
            ClientInvalid,
            PaymentCancelled,
            PaymentInvalid,
            PaymentNotAllowed,
            ProductNotAvailable,
            Unknown,
            None,
            ValidationNotAvaialble,
            ValidationFailed
        }

		public abstract void Dispose();

		public abstract void RequestPrices(string[] ids, bool[] consumableTypes);

        public abstract void CancelRequestPrices();

		public abstract bool CanMakePayments();

		public abstract void RequestPayment(string productId);

		public abstract void FinalizeSuccessfulPayment(string productId, string transactionId);

        public abstract bool CanRestorePurchases();

        public abstract void RestorePurchases();

		protected void RaiseProductInfoReceived(string productId, string formattedPrice)
        {
			ProductInfoReceived(productId, formattedPrice);
        }

        protected void RaiseItemPurchased(string productId, string transactionId)
        {
			ItemPurchased(productId, transactionId);
        }

		protected void RaisePaymentFailed(string productId, string transactionId, StoreError error)
        {
			PaymentFailed(productId, transactionId, error);
        }

        protected void RaiseRestorePurchasesFinished()
        {
            RestorePurchasesFinished();
        }

		protected void RaiseLocaleLoaded(string locale)
        {
            if (!localeLoadedFlag)
            {
                localeLoadedFlag = true;
                LocaleLoaded(locale);
            }
        }
    }
}
