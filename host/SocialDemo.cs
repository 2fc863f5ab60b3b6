// -- fuel: before the map loads, the player signs in to Facebook (the stand-in, with two friends) and
// a friend sends fuel, which the map takes when it loads; once the map shows, the player asks the
// friends for fuel from the map's window, sees the daily limit, then sends fuel.
// -- analytics: at the end, the app goes to the background (Firehose sends its batch) and the host
// prints what Firehose, AppsFlyer and Facebook's events received.
using System;
using System.Collections.Generic;
using System.Linq;
using FacebookManager;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class SocialDemo
	{
		public static void SignIn()
		{
			Console.WriteLine("== facebook ==");
			Facebook.Unity.FB.SignIn("100", "Player", new KeyValuePair<string, string>("101", "Ann"), new KeyValuePair<string, string>("102", "Bob"));
			FbLogin.LogIn();
			Console.WriteLine("facebook: " + FbLogin.State + " as " + FbLogin.UserName + "; fuel " + StaminaManager.Instance.Stamina);
			Facebook.Unity.FB.Inbox.Add(new Facebook.Unity.FB.Request { From = "101", To = new List<string> { "100" }, Data = "SendFuel" });
			Console.WriteLine("Ann sent fuel");
		}

		public static void Fuel()
		{
			Console.WriteLine("== fuel ==");
			Console.WriteLine("fuel " + StaminaManager.Instance.Stamina + ", requests left in the inbox: " + Facebook.Unity.FB.Inbox.Count);
			foreach (var mode in new[] { FbRequests.RequestMode.AskFuel, FbRequests.RequestMode.AskFuel, FbRequests.RequestMode.SendFuel })
			{
				var menu = MenuManager.Instance.Present<AskFuelMenu>(m => m.Init(mode));
				PlayerLoop.RunFrames(3);
				var panels = menu.GetComponentsInChildren<AskFuelMenuPanel>();
				var button = menu.GetComponentsInChildren<Button>().First(b => b.name == "button");
				var limit = menu.GetComponentsInChildren<TextV2>(true).First(t => t.name == "textTomorrow");
				Console.WriteLine(mode + ": friends " + string.Join(", ", panels.Select(p => p.Friend.Name + " (picture " + p.GetComponentInChildren<FbUserPicture>().GetComponentsInChildren<Image>().First(i => i.name == "photo").sprite.texture.name + ")"))
					+ (limit.gameObject.activeSelf ? "; limit text: " + limit.text : "") + "; button " + (button.interactable ? "enabled" : "disabled"));
				if (button.interactable)
				{
					button.onClick.Invoke();
					var request = Facebook.Unity.FB.Requests.Last();
					Console.WriteLine("request sent (" + request.Data + ") to " + string.Join(", ", request.To));
				}
				else
				{
					MenuManager.Instance.Hide<AskFuelMenu>();
				}
				PlayerLoop.RunFrames(30);
				Console.WriteLine("window " + (menu != null && menu.IsShowing ? "open" : "closed"));
			}
			var window = MenuManager.Instance.Present<AskFuelMenu>(m => m.Init(FbRequests.RequestMode.SendFuel));
			PlayerLoop.RunFrames(3);
			window.GetComponentInChildren<FbInvitePanel>().GetComponentInChildren<Button>().onClick.Invoke();
			Console.WriteLine("invited through " + Facebook.Unity.FB.Mobile.Invites.Last());
			MenuManager.Instance.Hide<AskFuelMenu>();
			PlayerLoop.RunFrames(30);
		}

		public static void Analytics()
		{
			Console.WriteLine("== analytics ==");
			IOSDevice.EnterBackground();
			PlayerLoop.RunFrames(2);
			foreach (var stream in Amazon.KinesisFirehose.AmazonKinesisFirehoseClient.Streams)
			{
				foreach (var record in stream.Value)
				{
					Console.WriteLine("firehose " + stream.Key + ": " + record);
				}
			}
			foreach (var e in AppsFlyerSDK.AppsFlyer.Events)
			{
				Console.WriteLine("appsflyer: " + e.Key + " " + string.Join(" ", e.Value.Select(kv => kv.Key + "=" + kv.Value)));
			}
			foreach (var e in Facebook.Unity.FB.AppEvents)
			{
				Console.WriteLine("facebook event: " + e.Key + " " + string.Join(" ", e.Value.Select(kv => kv.Key + "=" + kv.Value)));
			}
		}
	}
}
