/*
 * Tests for the iOS app-controller, background-task and store plug-ins, and for the Android ads
 * plug-in, driven through IOSDevice calls that play the native side. Each plug-in is built with
 * mainThread.Add as its invoker, so callbacks it queues wait in the list until RunMainThread runs
 * them. Lifecycle events are raised at once; notifications, store results and ad events go through
 * the queue. Each store test disposes its store at the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Billing;
using Plugins;
using UnityAds;
using Xunit;

/// <summary>
/// The plug-ins reach the device through static instances and the native side's callbacks, which
/// these tests share: one class, so one xunit collection, run one test at a time.
/// </summary>
public class PluginsTests
{
	/// <summary>The main-thread invoker: what the plug-ins queue runs when the test says.</summary>
	readonly List<Action> mainThread = new List<Action>();

	/// <summary>
	/// The queue is copied and cleared before running, so actions queued by a running action wait
	/// for the next call instead of changing the list during the loop.
	/// </summary>
	void RunMainThread()
	{
		var queued = mainThread.ToArray();
		mainThread.Clear();
		foreach (var action in queued)
		{
			action();
		}
	}

	[Fact]
	public void AppControllerRaisesLifecycleAtOnceAndQueuesNotifications()
	{
		var controller = new IOSMyAppController(mainThread.Add);
		var raised = new List<string>();
		controller.ApplicationDidEnterBackground += () => raised.Add("background");
		controller.ApplicationDidBecomeActive += () => raised.Add("active");
		controller.ApplicationWillTerminate += () => raised.Add("terminate");
		controller.UserNotificationSettingsChanged += () => raised.Add("settings");
		controller.ApplicationDidReceiveLocalNotification += json => raised.Add("notification " + json);

		IOSDevice.EnterBackground();
		IOSDevice.BecomeActive();
		IOSDevice.WillTerminate();
		IOSDevice.UserNotificationSettingsChanged();
		IOSDevice.ReceiveLocalNotification("{\"type\":\"energy_full\"}");
		// Before the queue runs, only the three lifecycle events have been raised; the settings
		// change and the notification are still queued.
		Assert.Equal(new[] { "background", "active", "terminate" }, raised);

		// The queued events arrive in the order they were posted, after the lifecycle events.
		RunMainThread();
		Assert.Equal(new[] { "background", "active", "terminate", "settings", "notification {\"type\":\"energy_full\"}" }, raised);
	}

	[Fact]
	public void OpenUrlFromAnotherAppIsRefused()
	{
		var controller = new IOSMyAppController(mainThread.Add);
		var openedFromDA = 0;
		controller.ApplicationOpenedFromDA += () => openedFromDA++;

		// A URL from another app and a null URL both return false, and ApplicationOpenedFromDA is
		// never raised.
		Assert.False(IOSDevice.OpenUrl("com.apple.mobilesafari"));
		Assert.False(IOSDevice.OpenUrl(null));
		Assert.Equal(0, openedFromDA);
	}

	/// <summary>
	/// An exception can't cross the native side (the process ends), so the registered handler
	/// is called as a managed delegate on another thread.
	/// </summary>
	[Fact]
	public void OpenUrlOffTheMainThreadThrows()
	{
		var controller = new IOSMyAppController(mainThread.Add);
		var openedFromDA = false;
		controller.ApplicationOpenedFromDA += () => openedFromDA = true;
		// The handler is the managed delegate registered for the native URL callback, so the test
		// can call it from any thread.
		var handler = IOSDevice.OpenUrlHandler();
		Exception thrown = null;

		var thread = new Thread(() =>
		{
			try
			{
				// DynamicInvoke wraps whatever the handler throws in a TargetInvocationException,
				// so the catch unwraps InnerException.
				handler.DynamicInvoke(IntPtr.Zero);
			}
			catch (TargetInvocationException e)
			{
				thrown = e.InnerException;
			}
		});
		thread.Start();
		// Join makes sure thrown is set before the asserts read it.
		thread.Join();

		Assert.Equal("OnApplicationOpenURLCallback current thread is not main", thrown.Message);
		// The thread check throws before the event would be raised.
		Assert.False(openedFromDA);
	}

	[Fact]
	public void BackgroundTaskExpiresItsOwnHandlerUntilEnded()
	{
		var tasks = new IOSBackgroundTasks();
		var expired = new List<string>();
		// The first task's handler does not end its task, while the second's does, so the two show
		// different expiry results.
		var first = tasks.BeginBackgroundTask(id => expired.Add("first " + id));
		// Like the game's handlers, this one ends its task when it expires.
		var second = tasks.BeginBackgroundTask(id => { expired.Add("second " + id); tasks.EndBackgroundTask(id); });

		// The first expiry runs the second handler, which ends the task, so expiring it again
		// returns false.
		Assert.True(IOSDevice.ExpireBackgroundTask(second));
		Assert.False(IOSDevice.ExpireBackgroundTask(second));
		// An ended task cannot expire, so the first handler never runs and only one entry is
		// recorded.
		tasks.EndBackgroundTask(first);
		Assert.False(IOSDevice.ExpireBackgroundTask(first));
		Assert.Equal(new[] { "second " + second }, expired);
	}

	[Fact]
	public void PricesRaiseLocaleOnceThenEachProduct()
	{
		IStore store = new StoreIOS(mainThread.Add);
		var raised = new List<string>();
		store.LocaleLoaded += locale => raised.Add("locale " + locale);
		store.ProductInfoReceived += (id, price) => raised.Add(id + " " + price);

		store.RequestPrices(new[] { "gold_small", "gold_big" }, new[] { true, true });
		// Nothing is raised until the main-thread queue runs.
		Assert.Empty(raised);
		RunMainThread();

		// The locale comes once, before the products, and each product then gets its own event,
		// here both at $0.99.
		Assert.Equal(new[] { "locale en_US", "gold_small $0.99", "gold_big $0.99" }, raised);
		store.Dispose();
	}

	[Fact]
	public void PaymentIsAnsweredUnpaid()
	{
		IStore store = new StoreIOS(mainThread.Add);
		var raised = new List<string>();
		store.PaymentFailed += (id, transaction, error) => raised.Add(id + " " + (transaction ?? "no transaction") + " " + error);
		store.ItemPurchased += (id, transaction) => raised.Add("purchased " + id);

		store.RequestPayment("gems_pack");
		RunMainThread();

		// The payment is answered cancelled with no transaction, and ItemPurchased is never
		// raised.
		Assert.Equal(new[] { "gems_pack no transaction PaymentCancelled" }, raised);
		store.Dispose();
	}

	[Fact]
	public void PurchaseCompletedByTheStoreReachesTheGameAndIsFinalized()
	{
		var store = new StoreIOS(mainThread.Add);
		var raised = new List<string>();
		store.ItemPurchased += (id, transaction) => raised.Add(id + " " + transaction);
		store.ItemPurchasedIos += (id, price, currency, transaction, isRestored, receipt, title, description, localizedPrice) =>
			raised.Add(string.Join(" ", id, price, currency, transaction, isRestored, receipt, title, localizedPrice));
		var receiptBytes = new byte[] { 0x30, 0x82, 0x01, 0x00, 0xff, 0x7f };
		store.RequestPrices(new[] { "starter_pack" }, new[] { false });
		RunMainThread();

		// CompletePurchase returns true once the store has a transaction for the product.
		Assert.True(IOSDevice.CompletePurchase("starter_pack", "1000000123", receiptBytes));
		RunMainThread();
		store.FinalizeSuccessfulPayment("starter_pack", "1000000123");

		// ItemPurchased is raised before ItemPurchasedIos. The price is formatted with the current
		// culture, the same way string.Join formats the handler's double.
		Assert.Equal(new[]
		{
			"starter_pack 1000000123",
			string.Join(" ", "starter_pack", 0.99.ToString(), "USD", "1000000123", false, "MIIBAP9/", "starter_pack", 0.99)
		}, raised);
		Assert.Equal("1000000123", IOSDevice.FinalizedTransaction("starter_pack"));
		store.Dispose();
	}

	[Fact]
	public void PurchaseOfAProductWithoutPriceRaisesOnlyItemPurchased()
	{
		var store = new StoreIOS(mainThread.Add);
		var raised = new List<string>();
		store.ItemPurchased += (id, transaction) => raised.Add(id + " " + transaction);
		store.ItemPurchasedIos += (id, price, currency, transaction, isRestored, receipt, title, description, localizedPrice) => raised.Add("ios " + id);

		IOSDevice.CompletePurchase("never_priced", "1000000456", new byte[] { 1 });
		RunMainThread();

		// Without a known price, only the generic ItemPurchased is raised for the product.
		Assert.Equal(new[] { "never_priced 1000000456" }, raised);
		store.Dispose();
	}

	[Fact]
	public void ShownAdIsReportedShownOnlyWhenCompleted()
	{
		IUnityAds ads = new UnityAdsAndroid(mainThread.Add);
		var raised = new List<string>();
		ads.AdReady += placement => raised.Add("ready " + placement);
		ads.AdChangedState += (placement, isReady) => raised.Add("state " + placement + " " + isReady);
		ads.AdStarted += placement => raised.Add("started " + placement);
		ads.AdFinished += (placement, shown) => raised.Add("finished " + placement + " " + shown);

		// Initialize reports the rewarded video placement ready through the queue, so the events
		// appear only after RunMainThread.
		ads.Initialize("1234567", true);
		RunMainThread();
		Assert.Contains("ready rewardedVideo", raised);
		Assert.Contains("state rewardedVideo True", raised);
		Assert.True(ads.IsReady("rewardedVideo"));

		raised.Clear();
		ads.ShowAd("rewardedVideo");
		// The second show ends skipped. The finally restores COMPLETED so later tests see the
		// default finish state even if ShowAd throws.
		UnityAdsSdk.ShownAdFinishState = UnityAdsSdk.FinishState.SKIPPED;
		try
		{
			ads.ShowAd("rewardedVideo");
		}
		finally
		{
			UnityAdsSdk.ShownAdFinishState = UnityAdsSdk.FinishState.COMPLETED;
		}
		RunMainThread();

		// Each show raises started and then finished, and finished reports true only for the
		// completed show.
		Assert.Equal(new[] { "started rewardedVideo", "finished rewardedVideo True", "started rewardedVideo", "finished rewardedVideo False" }, raised);
	}
}
