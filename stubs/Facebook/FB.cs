// Stands in for the Facebook SDK (Facebook.Unity): nobody is signed in unless a test or the host
// calls SignIn; app events, purchases, requests and invites are kept as the code sends them, and the
// requests friends send the user wait in Inbox until the code deletes them.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public class Request
		{
			public string From;
			public string Message;
			public List<string> To;
			public string Data;
		}

		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> AppEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();
		public static readonly List<KeyValuePair<float, Dictionary<string, object>>> Purchases = new List<KeyValuePair<float, Dictionary<string, object>>>();
		public static readonly List<Request> Requests = new List<Request>();

		/// <summary>The requests friends sent the signed-in user (a friend's device adds them).</summary>
		public static readonly List<Request> Inbox = new List<Request>();

		/// <summary>The signed-in user's friends: id and name.</summary>
		public static readonly List<KeyValuePair<string, string>> Friends = new List<KeyValuePair<string, string>>();

		/// <summary>A request the user cancels in the dialog (set by a test).</summary>
		public static bool CancelRequests;

		public static bool IsLoggedIn { get { return AccessToken != null; } }
		public static string AccessToken { get; private set; }
		public static string UserId { get; private set; }
		public static string UserName { get; private set; }

		public static void SignIn(string userId, string userName, params KeyValuePair<string, string>[] friends)
		{
			UserId = userId;
			UserName = userName;
			AccessToken = "token-" + userId;
			Friends.Clear();
			Friends.AddRange(friends);
		}

		public static void Reset()
		{
			AccessToken = UserId = UserName = null;
			Friends.Clear();
			AppEvents.Clear();
			Purchases.Clear();
			Requests.Clear();
			Inbox.Clear();
			Mobile.Invites.Clear();
			CancelRequests = false;
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			AppEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			var p = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
			p["currency"] = currency;
			Purchases.Add(new KeyValuePair<float, Dictionary<string, object>>(logPurchase, p));
		}

		/// <summary>The request dialog: answers true when sent, false when the user cancels.</summary>
		public static void AppRequest(string message, IEnumerable<string> to, string data, Action<bool> callback)
		{
			if (!CancelRequests)
			{
				Requests.Add(new Request { Message = message, To = new List<string>(to), Data = data });
			}
			callback(!CancelRequests);
		}

		/// <summary>The requests sent to the user (the Graph API's me/apprequests).</summary>
		public static void GetAppRequests(Action<List<Request>> callback)
		{
			callback(new List<Request>(Inbox));
		}

		public static void DeleteAppRequest(Request request)
		{
			Inbox.Remove(request);
		}

		public static class Mobile
		{
			public static readonly List<Uri> Invites = new List<Uri>();

			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, Action<object> callback = null)
			{
				Invites.Add(appLinkUrl);
			}
		}
	}
}
