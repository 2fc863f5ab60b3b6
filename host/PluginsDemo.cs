// The plug-ins as the game creates them, each with the main-thread invoker, driven by the
// device's and the stores' stand-ins; prints what the code reports.
using System;
using Billing;
using Plugins;
using UnityAds;
using UnityEngine;

namespace Host
{
	public static class PluginsDemo
	{
		public static void Run()
		{
			// The game creates the iOS plug-ins (Game.Awake) and hands each plug-in its main-thread invoker.
			Action<Action> beginInvokeOnMainThread = Game.Instance.BeginInvokeOnMainThread;
			var appController = Game.Instance.IOSMyAppController;
			appController.ApplicationDidEnterBackground += () => Console.WriteLine("app: entered background");
			appController.ApplicationDidBecomeActive += () => Console.WriteLine("app: became active");
			appController.ApplicationWillTerminate += () => Console.WriteLine("app: will terminate");
			appController.UserNotificationSettingsChanged += () => Console.WriteLine("app: notification settings changed");
			appController.ApplicationDidReceiveLocalNotification += json => Console.WriteLine("app: local notification " + json);
			appController.ApplicationOpenedFromDA += () => Console.WriteLine("app: opened from the partner app");
			var backgroundTasks = Game.Instance.IOSBackgroundTasks;

			IOSDevice.EnterBackground();
			var taskId = backgroundTasks.BeginBackgroundTask(id => Console.WriteLine("app: background task " + id + " expired"));
			IOSDevice.ExpireBackgroundTask(taskId);
			backgroundTasks.EndBackgroundTask(taskId);
			IOSDevice.BecomeActive();
			IOSDevice.UserNotificationSettingsChanged();
			IOSDevice.ReceiveLocalNotification("{\"type\":\"energy_full\"}");
			Console.WriteLine("app: open URL from com.torralio.deadahead answered " + IOSDevice.OpenUrl("com.torralio.deadahead"));
			Console.WriteLine("app: open URL from com.apple.mobilesafari answered " + IOSDevice.OpenUrl("com.apple.mobilesafari"));
			PlayerLoop.RunFrames(1);

			IStore store = new StoreIOS(beginInvokeOnMainThread);
			store.LocaleLoaded += locale => Console.WriteLine("store: locale " + locale);
			store.ProductInfoReceived += (id, price) => Console.WriteLine("store: " + id + " costs " + price);
			store.PaymentFailed += (id, transaction, error) => Console.WriteLine("store: payment for " + id + " failed: " + error);
			store.ItemPurchased += (id, transaction) =>
			{
				Console.WriteLine("store: " + id + " purchased in transaction " + transaction);
				store.FinalizeSuccessfulPayment(id, transaction);
			};
			((StoreIOS)store).ItemPurchasedIos += (id, price, currency, transaction, isRestored, receipt, title, description, localizedPrice) =>
				Console.WriteLine("store: iOS purchase " + id + " " + price + " " + currency + ", receipt " + receipt);
			store.RequestPrices(new[] { "starter_pack", "gold_small" }, new[] { false, true });
			PlayerLoop.RunFrames(1);
			store.RequestPayment("starter_pack");
			PlayerLoop.RunFrames(1);
			IOSDevice.CompletePurchase("starter_pack", "1000000001", new byte[] { 0x30, 0x82, 0x01, 0x00 });
			PlayerLoop.RunFrames(1);
			Console.WriteLine("store: transaction finalized for starter_pack: " + IOSDevice.FinalizedTransaction("starter_pack"));
			IOSDevice.WillTerminate();

			IUnityAds ads = new UnityAdsAndroid(beginInvokeOnMainThread);
			ads.AdReady += placement => Console.WriteLine("ads: " + placement + " ready");
			ads.AdStarted += placement => Console.WriteLine("ads: " + placement + " started");
			ads.AdFinished += (placement, shown) => Console.WriteLine("ads: " + placement + " finished, shown " + shown);
			Console.WriteLine("ads: supported " + ads.IsSupported);
			ads.Initialize("1234567", true);
			PlayerLoop.RunFrames(1);
			ads.ShowAd("rewardedVideo");
			UnityAdsSdk.ShownAdFinishState = UnityAdsSdk.FinishState.SKIPPED;
			ads.ShowAd("rewardedVideo");
			UnityAdsSdk.ShownAdFinishState = UnityAdsSdk.FinishState.COMPLETED;
			PlayerLoop.RunFrames(1);
		}
	}
}
