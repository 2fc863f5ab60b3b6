// Stand-in for UnityEngine.Debug: writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>A development build (not a release); StandInSettings.DevelopmentBuild.</summary>
		public static bool isDebugBuild { get { return StandInSettings.DevelopmentBuild; } }

		public static void Log(object message) { Write(message, "", LogType.Log); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(message, "Warning: ", LogType.Warning); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(message, "Error: ", LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception)
		{
			PlayerLoop.LoggedExceptions.Add(exception);
			Write(exception, "Exception: ", LogType.Exception);
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		static void Write(object message, string prefix, LogType type)
		{
			Console.WriteLine(prefix + message);
			// Every message goes out with an empty stack trace, where Unity usually passes the
			// call stack as text.
			Application.RaiseLogMessageReceived(message == null ? "Null" : message.ToString(), "", type);
		}
	}
}
