// Stands in for the AppsFlyer SDK (AppsFlyerSDK): keeps the events and in-app purchases it is sent.
using System.Collections.Generic;

namespace AppsFlyerSDK
{
	public static class AppsFlyer
	{
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();
		public static readonly List<string[]> Purchases = new List<string[]>();
		public static string DevKey { get; private set; }

		public static void initSDK(string devKey, string appID)
		{
			DevKey = devKey;
		}

		public static string getAppsFlyerId()
		{
			// Returns a fixed string on every device, where the real SDK returns the AppsFlyer ID
			// it gave this install.
			return "af-standin-id";
		}

		public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
		{
			Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
		}

		public static void validateAndSendInAppPurchase(string productIdentifier, string price, string currency, string transactionId, Dictionary<string, string> additionalParameters, object gameObject)
		{
			Purchases.Add(new[] { productIdentifier, price, currency, transactionId });
		}

		public static void Reset()
		{
			Events.Clear();
			Purchases.Clear();
		}
	}
}
