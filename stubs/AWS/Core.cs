// Stands in for the AWS SDK for Unity's core: regions, logging settings, the clock correction, the
// main thread check and the queue of actions for the main thread (run by UnityMainThreadDispatcher).
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

		RegionEndpoint(string systemName) { SystemName = systemName; }

		public string SystemName { get; private set; }
	}

	public enum LoggingOptions { None, UnityLogger }

	public enum LogMetricsFormatOption { Standard, JSON }

	public enum ResponseLoggingOption { Never, OnError, Always }

	public static class AWSConfigs
	{
		public static readonly Util.LoggingConfig LoggingConfig = new Util.LoggingConfig();

		public static TimeSpan? ManualClockCorrection { get; set; }
	}

	public static class UnityInitializer
	{
		static Thread mainThread;

		/// <summary>
		/// Called on the main thread with the persistent object that runs the queued actions; what an
		/// earlier object left queued is dropped.
		/// </summary>
		public static void AttachToGameObject(GameObject gameObject)
		{
			mainThread = Thread.CurrentThread;
			while (Runtime.Internal.UnityRequestQueue.Instance.DequeueMainThreadAction() != null) { }
			if (gameObject.GetComponent<Runtime.Internal.UnityMainThreadDispatcher>() == null)
			{
				gameObject.AddComponent<Runtime.Internal.UnityMainThreadDispatcher>();
			}
		}

		public static bool IsMainThread()
		{
			return Thread.CurrentThread == mainThread;
		}
	}
}

namespace Amazon.Util
{
	public class LoggingConfig
	{
		public LoggingOptions LogTo { get; set; }
		public LogMetricsFormatOption LogMetricsFormat { get; set; }
		public bool LogMetrics { get; set; }
		public ResponseLoggingOption LogResponses { get; set; }
		public int LogResponsesSizeLimit { get; set; }
	}
}

namespace Amazon.Runtime
{
	public class AmazonServiceException : Exception
	{
		public AmazonServiceException(string errorCode, string message) : base(message) { ErrorCode = errorCode; }

		public string ErrorCode { get; private set; }
	}
}

namespace Amazon.Runtime.Internal
{
	/// <summary>
	/// Actions for the main thread, run by the dispatcher in the next frame, in order.
	/// </summary>
	public class UnityRequestQueue
	{
		public static readonly UnityRequestQueue Instance = new UnityRequestQueue();

		readonly Queue<Action> mainThreadActions = new Queue<Action>();

		public void ExecuteOnMainThread(Action action)
		{
			lock (mainThreadActions) mainThreadActions.Enqueue(action);
		}

		internal Action DequeueMainThreadAction()
		{
			lock (mainThreadActions) return mainThreadActions.Count > 0 ? mainThreadActions.Dequeue() : null;
		}
	}

	public class UnityMainThreadDispatcher : MonoBehaviour
	{
		void Update()
		{
			for (var action = UnityRequestQueue.Instance.DequeueMainThreadAction(); action != null; action = UnityRequestQueue.Instance.DequeueMainThreadAction())
			{
				action();
			}
		}
	}
}

namespace Amazon.Runtime.Internal.Util
{
	public class Logger
	{
		readonly string name;

		Logger(string name) { this.name = name; }

		public static Logger GetLogger(Type type) { return new Logger(type.Name); }

		public void InfoFormat(string format, params object[] args)
		{
			UnityEngine.Debug.Log(name + ": " + string.Format(format, args));
		}
	}
}
