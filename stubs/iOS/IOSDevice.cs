// The device's side for the host and tests: raises the iOS device's events and the App Store's
// answers through the entry points of lib__Internal.so (internal.c), and reads the store's state.
// Going to the background and becoming active also tell the scripts OnApplicationPause(true/false),
// as Unity does on iOS.
using System;
using System.Runtime.InteropServices;

public static class IOSDevice
{
	/// <summary>StoreIOS.ItemPurchasedCallbackNative's signature.</summary>
	delegate void ItemPurchasedCallback(IntPtr productId, IntPtr transactionId, bool isRestored, byte[] receipt);

	/// <summary>IOSMyAppController.ApplicationOpenUrlCallback's signature.</summary>
	delegate bool OpenUrlCallback(IntPtr sourceApplication);

	delegate void ItemPurchasedInvoker(IntPtr callback, IntPtr productId, IntPtr transactionId, bool isRestored, IntPtr receipt, int receiptLength);

	static readonly ItemPurchasedInvoker itemPurchasedInvoker = InvokeItemPurchased;

	static IOSDevice()
	{
		IOSDeviceSetItemPurchasedInvoker(itemPurchasedInvoker);
	}

	[DllImport("__Internal")] static extern void IOSDeviceEnterBackground();
	[DllImport("__Internal")] static extern void IOSDeviceBecomeActive();
	[DllImport("__Internal")] static extern void IOSDeviceWillTerminate();
	[DllImport("__Internal")] static extern void IOSDeviceUserNotificationSettingsChanged();
	[DllImport("__Internal")] static extern void IOSDeviceReceiveLocalNotification([MarshalAs(UnmanagedType.LPUTF8Str)] string userInfoJson);
	[DllImport("__Internal")] static extern bool IOSDeviceOpenUrl([MarshalAs(UnmanagedType.LPUTF8Str)] string sourceApplication);
	[DllImport("__Internal")] static extern IntPtr IOSDeviceGetOpenUrlCallback();
	[DllImport("__Internal")] static extern bool IOSDeviceExpireBackgroundTask(uint taskId);
	[DllImport("__Internal")] static extern void IOSDeviceSetItemPurchasedInvoker(ItemPurchasedInvoker invoker);
	[DllImport("__Internal")] static extern bool IOSDeviceCompletePurchase([MarshalAs(UnmanagedType.LPUTF8Str)] string productId, [MarshalAs(UnmanagedType.LPUTF8Str)] string transactionId, bool isRestored, byte[] receipt, int receiptLength);
	[DllImport("__Internal")] static extern int IOSDeviceBillingPricesAsked([MarshalAs(UnmanagedType.LPUTF8Str)] string productId);
	[DllImport("__Internal")] static extern IntPtr IOSDeviceBillingFinalizedTransaction([MarshalAs(UnmanagedType.LPUTF8Str)] string productId);

	[DllImport("__Internal")] static extern IntPtr IOSDeviceAlertMessage();
	[DllImport("__Internal")] static extern bool IOSDeviceTapAlertButton(bool positive);

	/// <summary>The message of the native alert on screen, or null.</summary>
	public static string AlertMessage() { return Marshal.PtrToStringUTF8(IOSDeviceAlertMessage()); }

	/// <summary>The user taps a button of the alert on screen; false when none is shown.</summary>
	public static bool TapAlertButton(bool positive) { return IOSDeviceTapAlertButton(positive); }

	public static void EnterBackground()
	{
		UnityEngine.PlayerLoop.SendApplicationPause(true);
		IOSDeviceEnterBackground();
	}

	public static void BecomeActive()
	{
		IOSDeviceBecomeActive();
		UnityEngine.PlayerLoop.SendApplicationPause(false);
	}

	public static void WillTerminate() { IOSDeviceWillTerminate(); }

	public static void UserNotificationSettingsChanged() { IOSDeviceUserNotificationSettingsChanged(); }

	public static void ReceiveLocalNotification(string userInfoJson) { IOSDeviceReceiveLocalNotification(userInfoJson); }

	/// <summary>Another app opens a URL of this one; the app's answer.</summary>
	public static bool OpenUrl(string sourceApplication) { return IOSDeviceOpenUrl(sourceApplication); }

	/// <summary>
	/// The open-URL handler the app registered, as its managed delegate (one IntPtr argument), or
	/// null. An exception can't cross native code (the process ends), so a caller that expects one
	/// calls this instead of OpenUrl.
	/// </summary>
	public static Delegate OpenUrlHandler()
	{
		var callback = IOSDeviceGetOpenUrlCallback();
		return callback == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(callback, typeof(OpenUrlCallback));
	}

	/// <summary>The task's time is up; false if it has ended.</summary>
	public static bool ExpireBackgroundTask(uint taskId) { return IOSDeviceExpireBackgroundTask(taskId); }

	/// <summary>The App Store completes a payment; false if billing is not initialised.</summary>
	public static bool CompletePurchase(string productId, string transactionId, byte[] receipt, bool isRestored = false)
	{
		return IOSDeviceCompletePurchase(productId, transactionId, isRestored, receipt, receipt.Length);
	}

	/// <summary>How many times the store was asked the product's price.</summary>
	public static int PricesAsked(string productId) { return IOSDeviceBillingPricesAsked(productId); }

	/// <summary>The transaction last finalized for the product, or null.</summary>
	public static string FinalizedTransaction(string productId)
	{
		return Marshal.PtrToStringUTF8(IOSDeviceBillingFinalizedTransaction(productId));
	}

	/// <summary>
	/// Called by internal.c to deliver a purchase. Called through native code, the callback's
	/// byte[] receipt (it has no length) arrives as one byte. The callback is the app's own
	/// delegate, which .NET hands back for its pointer, so it is called here with the whole receipt.
	/// </summary>
	static void InvokeItemPurchased(IntPtr callback, IntPtr productId, IntPtr transactionId, bool isRestored, IntPtr receipt, int receiptLength)
	{
		var bytes = new byte[receiptLength];
		if (receiptLength > 0)
		{
			Marshal.Copy(receipt, bytes, 0, receiptLength);
		}
		Marshal.GetDelegateForFunctionPointer(callback, typeof(ItemPurchasedCallback)).DynamicInvoke(productId, transactionId, isRestored, bytes);
	}
}
