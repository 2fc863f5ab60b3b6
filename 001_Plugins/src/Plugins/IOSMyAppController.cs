/*
 * Forwards iOS application lifecycle, notification and URL-open callbacks from native code to
 * managed events. The constructor stores itself in a static field, records the constructing
 * thread's id and registers six static callbacks natively; those static methods reach the object
 * through that field. Notification callbacks are queued onto the main thread through the supplied
 * action, while the background, active and terminate callbacks run their events synchronously on
 * whatever thread native code calls from.
 */
using System;
using System.Threading;
using AOT;
using Plugins.Utils;
using System.Runtime.InteropServices;

namespace Plugins
{
    public class IOSMyAppController : IDisposable
    {
		public delegate void UserNotificationSettingsCallback();
		public delegate void ApplicationDidReceiveLocalNotificationCallbackNative(IntPtr userInfoJson);
		public delegate void ApplicationDidEnterBackgroundCallback();
		public delegate void ApplicationDidBecomeActiveCallback();
		public delegate void ApplicationWillTerminateCallback();
		/// <summary>
		/// Returns a bool to native code: true when the open came from the recognised source
		/// application, false otherwise.
		/// </summary>
		public delegate bool ApplicationOpenUrlCallback(IntPtr sourceApplication);
		public enum Edge
		{
			Left,
			Top,
			Right,
			Bottom
		}

		/// <summary>
		/// Each event starts with an empty handler so invoking it needs no null check; Dispose
		/// replaces them all with null.
		/// </summary>
		public event Action UserNotificationSettingsChanged = () => { };
		public event Action<string> ApplicationDidReceiveLocalNotification = (s) => { };
		public event Action ApplicationDidEnterBackground = () => { };
		public event Action ApplicationDidBecomeActive = () => { };
		public event Action ApplicationWillTerminate = () => { };
		public event Action ApplicationOpenedFromDA = () => { };

		static IOSMyAppController instance;
		// Kept here, because native code calls them long after the constructor hands them over.
		static readonly UserNotificationSettingsCallback onUserNotificationSettingsChanged = OnUserNotificationSettingsChanged;
		static readonly ApplicationDidReceiveLocalNotificationCallbackNative onApplicationDidReceiveLocalNotification = OnApplicationDidReceiveLocalNotification;
		static readonly ApplicationDidEnterBackgroundCallback onApplicationDidEnterBackground = OnApplicationDidEnterBackground;
		static readonly ApplicationDidBecomeActiveCallback onApplicationDidBecomeActive = OnApplicationDidBecomeActive;
		static readonly ApplicationWillTerminateCallback onApplicationWillTerminate = OnApplicationWillTerminate;
		static readonly ApplicationOpenUrlCallback onApplicationOpenURL = OnApplicationOpenURLCallback;
		private Action<Action> beginInvokeOnMainThread;
		/// <summary>
		/// Managed id of the thread that built the controller; OnApplicationOpenURLCallback treats
		/// that thread as the main thread.
		/// </summary>
		int mainThreadId;

		public IOSMyAppController(Action<Action> beginInvokeOnMainThread)
		{
            instance = this;
			// Recorded before any callback is registered, so the thread check in
			// OnApplicationOpenURLCallback always has a value to compare against.
			mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            this.beginInvokeOnMainThread = beginInvokeOnMainThread;
			IOSSetUserNotificationSettingsCallback(onUserNotificationSettingsChanged);
			IOSSetApplicationDidReceiveLocalNotificationCallback(onApplicationDidReceiveLocalNotification);
			IOSSetApplicationDidEnterBackgroundCallback(onApplicationDidEnterBackground);
			IOSSetApplicationDidBecomeActiveCallback(onApplicationDidBecomeActive);
			IOSSetApplicationWillTerminateCallback(onApplicationWillTerminate);
			IOSSetApplicationOpenURLCallback(onApplicationOpenURL);
		}

		#region ios_api
		[DllImport("__Internal")]
        private static extern void IOSSetUserNotificationSettingsCallback(UserNotificationSettingsCallback cb);

		[DllImport("__Internal")]
		private static extern void IOSSetApplicationDidReceiveLocalNotificationCallback(ApplicationDidReceiveLocalNotificationCallbackNative cb);

		[DllImport("__Internal")]
		private static extern void IOSSetApplicationDidEnterBackgroundCallback(ApplicationDidEnterBackgroundCallback cb);

		[DllImport("__Internal")]
		private static extern void IOSSetApplicationDidBecomeActiveCallback(ApplicationDidBecomeActiveCallback cb);

		[DllImport("__Internal")]
		private static extern void IOSSetApplicationWillTerminateCallback(ApplicationWillTerminateCallback cb);

		[DllImport("__Internal")]
		private static extern IntPtr IOSGetLaunchLocalNotificationUserInfo();

		[DllImport("__Internal")]
		private static extern void IOSSetApplicationOpenURLCallback(ApplicationOpenUrlCallback cb);

		[DllImport("__Internal")]
		private static extern IntPtr IOSGetSourceApplication();

		[DllImport("__Internal")]
		private static extern int IOSGetSafeAreaInset(int sideIndex);

		#endregion // ios_api

		private static void Log(string message)
		{
			IOSLogger.Log(message);
		}
		#region my_app_callbacks
		[MonoPInvokeCallback(typeof(UserNotificationSettingsCallback))]
		private static void OnUserNotificationSettingsChanged()
		{
			instance.beginInvokeOnMainThread.Invoke(() => instance.UserNotificationSettingsChanged());
		}
		[MonoPInvokeCallback(typeof(ApplicationDidReceiveLocalNotificationCallbackNative))]
		private static void OnApplicationDidReceiveLocalNotification(IntPtr userInfoJson)
		{
			// A zero pointer becomes a null string instead of reaching the UTF-8 converter;
			// conversion happens before queuing so the queued action holds a managed copy.
			var userInfoJsonStr = userInfoJson != IntPtr.Zero ? StringUtils.GetStringFromNativeUtf8(userInfoJson) : null;

			instance.beginInvokeOnMainThread.Invoke(() => instance.ApplicationDidReceiveLocalNotification(userInfoJsonStr));
		}

		[MonoPInvokeCallback(typeof(ApplicationDidEnterBackgroundCallback))]
		private static void OnApplicationDidEnterBackground()
		{
			Log("IOSMyAppController.OnApplicationDidEnterBackground begin");
			// Invoked directly, not through beginInvokeOnMainThread, so handlers finish on the
			// native calling thread before this returns to native code; the active and terminate
			// callbacks follow the same path.
			instance.ApplicationDidEnterBackground();
			Log("IOSMyAppController.OnApplicationDidEnterBackground end");
		}

		[MonoPInvokeCallback(typeof(ApplicationDidBecomeActiveCallback))]
		private static void OnApplicationDidBecomeActive()
		{
			Log("IOSMyAppController.OnApplicationDidBecomeActive begin");
			instance.ApplicationDidBecomeActive();
			Log("IOSMyAppController.OnApplicationDidBecomeActive end");
		}

		[MonoPInvokeCallback(typeof(ApplicationWillTerminateCallback))]
		private static void OnApplicationWillTerminate()
		{
			Log("IOSMyAppController.OnApplicationWillTerminate begin");
			instance.ApplicationWillTerminate();
			Log("IOSMyAppController.OnApplicationWillTerminate end");
		}

		[MonoPInvokeCallback(typeof(ApplicationOpenUrlCallback))]
		private static bool OnApplicationOpenURLCallback(IntPtr sourceApplication)
		{
			// The check throws rather than queuing, so this callback must arrive on the thread
			// that constructed the controller.
			if (Thread.CurrentThread.ManagedThreadId != instance.mainThreadId)
			{
				throw new Exception("OnApplicationOpenURLCallback current thread is not main");
			}
			var sourceApplicationStr = sourceApplication != IntPtr.Zero ? StringUtils.GetStringFromNativeUtf8(sourceApplication) : null;
			// Compared against one fixed source application identifier with case-sensitive Equals;
			// a null source, from a zero pointer, never matches.
			if ("com.torralio.deadahead".Equals(sourceApplicationStr))
			{
				instance.ApplicationOpenedFromDA();
				return true;
			}
			return false;
		}

		#endregion // my_app_callbacks

		#region public_methods
		public void Dispose()
		{
			// Removes all subscribers; the static instance field and the native registrations are
			// left unchanged.
			UserNotificationSettingsChanged = null;
			ApplicationDidReceiveLocalNotification = null;
			ApplicationDidEnterBackground = null;
			ApplicationDidBecomeActive = null;
			ApplicationWillTerminate = null;
			ApplicationOpenedFromDA = null;
			Log("IOSMyAppController.Dispose done");
		}

		public void SubscribeToLocalNotifications()
		{
		}

		public string GetLaunchLocalNotificationUserInfo()
		{
			return null;
		}

		public string GetOpenUrlSourceApplication()
		{
			return null;
		}

		public int GetSafeAreaInset(Edge edge)
		{
			return 0;
		}
		#endregion // public_methods
    } // class IOSMyAppController
} // namespace
