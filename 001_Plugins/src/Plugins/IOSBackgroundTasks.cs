/*
 * Wraps native background tasks and routes each task's expiration to the callback its caller gave.
 * Every task is started with the same static native callback, and a per-instance map from native
 * task id to caller callback lets OnBackgroundTaskExpiring find the right one; the static instance
 * field points to the most recently constructed object. EndBackgroundTask drops the mapping before
 * ending the task natively.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;

namespace Plugins
{
	public class IOSBackgroundTasks
	{
		public delegate void BackgroundTaskExpiringCallback(uint taskId);

		private static IOSBackgroundTasks instance;
		// Kept here, because native code calls it when a task expires.
		private static readonly BackgroundTaskExpiringCallback onBackgroundTaskExpiring = OnBackgroundTaskExpiring;
		/// <summary>
		/// Every access takes a lock on this map, since the native expiration callback and both
		/// public methods touch it.
		/// </summary>
		private Dictionary<uint, BackgroundTaskExpiringCallback> backgroundTaskExpirationCallbacks = new Dictionary<uint, BackgroundTaskExpiringCallback>();

		public IOSBackgroundTasks ()
		{
			instance = this;
		}

		#region ios_api

		[DllImport("__Internal")]
        private static extern uint IOSBeginBackgroundTask(BackgroundTaskExpiringCallback cb);

		[DllImport("__Internal")]
        private static extern void IOSEndBackgroundTask(uint taskId);

		#endregion // ios_api

		private static void Log(string message)
		{
			IOSLogger.Log(message);
		}
		#region my_app_callbacks
		[MonoPInvokeCallback(typeof(BackgroundTaskExpiringCallback))]
		private static void OnBackgroundTaskExpiring(uint taskId)
		{
			Log("IOSBackgroundTasks.OnBackgroundTaskExpiring begin");
			BackgroundTaskExpiringCallback cb;
			lock (instance.backgroundTaskExpirationCallbacks) {
				instance.backgroundTaskExpirationCallbacks.TryGetValue(taskId, out cb);
			}
			// An id with no mapping, for example one already ended, leaves cb null and is only
			// logged.
			if (cb != null) {
				// The caller's callback runs after the lock is released, so it does not hold the
				// map while it works.
				cb(taskId);
			} else {
				Log(string.Format("background task with id {0} not found", taskId));
			}
			Log("IOSBackgroundTasks.OnBackgroundTaskExpiring end");
		} // method OnBackgroundTaskExpiring
		#endregion // my_app_callbacks

		#region public_methods
		public uint BeginBackgroundTask(BackgroundTaskExpiringCallback cb)
		{
			Log("IOSBackgroundTasks.BeginBackgroundTask begin");
			uint taskId = IOSBeginBackgroundTask(onBackgroundTaskExpiring);
			lock (backgroundTaskExpirationCallbacks) {
				// Add throws ArgumentException if this id is already mapped.
				backgroundTaskExpirationCallbacks.Add(taskId, cb);
			}
			Log("IOSBackgroundTasks.BeginBackgroundTask return taskId " + taskId);
			return taskId;
		} // method BeginBackgroundTask

		public void EndBackgroundTask(uint taskId)
		{
			Log("IOSBackgroundTasks.EndBackgroundTask begin task Id " + taskId);
			lock (backgroundTaskExpirationCallbacks) {
				backgroundTaskExpirationCallbacks.Remove(taskId);
			}
            IOSEndBackgroundTask(taskId);
			Log("IOSBackgroundTasks.EndBackgroundTask end");
		} // method EndBackgroundTask
		#endregion // public_methods
	}
}
