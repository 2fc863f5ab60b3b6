// The plug-ins as the game creates them, driven by the device's and the stores' stand-ins: the
// device's events, the game's store (prices, one payment, which the App Store answers unpaid) and
// an ad break; prints what the code reports. Where the game has no iOS plug-ins or no store (Android),
// those parts are skipped.
using System;
using System.Linq;
using Billing;
using UnityEngine;

namespace Host
{
	public static class PluginsDemo
	{
		public static void Run()
		{
			// The game creates the iOS plug-ins (Game.Awake) and hands each plug-in its main-thread invoker.
			var appController = Game.Instance.IOSMyAppController;
			if (appController == null) Console.WriteLine("app: no iOS plug-ins on " + Application.platform);
			else Device(appController);
			var store = StoreService.Instance;
			if (store.Store == null) Console.WriteLine("store: none on " + Application.platform + " (the game has the App Store only)");
			else Store(store);

			Action finished = () => Console.WriteLine("ads: ad break finished");
			AdBreakManager.Instance.AdFinished += finished;
			AdBreakManager.Instance.ShowAd();
			PlayerLoop.RunFrames(1);
			AdBreakManager.Instance.AdFinished -= finished;
			if (appController != null) IOSDevice.WillTerminate();
		}

		static void Device(Plugins.IOSMyAppController appController)
		{
			appController.ApplicationDidEnterBackground += () => Console.WriteLine("app: entered background");
			appController.ApplicationDidBecomeActive += () => Console.WriteLine("app: became active");
			appController.ApplicationWillTerminate += () => Console.WriteLine("app: will terminate");
			appController.UserNotificationSettingsChanged += () => Console.WriteLine("app: notification settings changed");
			appController.ApplicationDidReceiveLocalNotification += json => Console.WriteLine("app: local notification " + json);
			var backgroundTasks = Game.Instance.IOSBackgroundTasks;

			IOSDevice.EnterBackground();
			var taskId = backgroundTasks.BeginBackgroundTask(id => Console.WriteLine("app: background task " + id + " expired"));
			IOSDevice.ExpireBackgroundTask(taskId);
			backgroundTasks.EndBackgroundTask(taskId);
			IOSDevice.BecomeActive();
			IOSDevice.UserNotificationSettingsChanged();
			IOSDevice.ReceiveLocalNotification("{\"type\":\"energy_full\"}");
			Console.WriteLine("app: open URL from com.apple.mobilesafari answered " + IOSDevice.OpenUrl("com.apple.mobilesafari"));
			PlayerLoop.RunFrames(1);
		}

		static void Store(StoreService store)
		{
			store.Store.PaymentFailed += (id, transaction, error) => Console.WriteLine("store: payment for " + id + " failed: " + error);
			store.RequestPrices();
			PlayerLoop.RunFrames(1);
			Console.WriteLine("store: prices " + string.Join(", ", ((ProductId[])Enum.GetValues(typeof(ProductId))).Select(id => id + " " + store.GetPrice(id))));
			var coins = MoneyManager.Instance.Coins;
			store.RequestPayment(ProductId.CoinPack1);
			PlayerLoop.RunFrames(1);
			Console.WriteLine("store: coins " + coins + " -> " + MoneyManager.Instance.Coins);
		}
	}
}
