// Stand-in for UnityEngine.Application: platform values come from StandInSettings.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, Unknown = 42 }

	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every message Debug logs.</summary>
		public static event LogCallback logMessageReceived = delegate { };

		internal static void RaiseLogMessageReceived(string condition, string stackTrace, LogType type) { logMessageReceived(condition, stackTrace, type); }

		public static ApplicationInstallMode installMode { get { return StandInSettings.InstallMode; } }

		public static RuntimePlatform platform { get { return StandInSettings.Platform; } }

		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }

		public static bool isMobilePlatform { get { return platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android; } }

		public static string version { get { return StandInSettings.Version; } }

		public static bool genuine { get { return StandInSettings.Genuine; } }

		public static SystemLanguage systemLanguage { get { return StandInSettings.Language; } }

		public static NetworkReachability internetReachability { get { return StandInSettings.Reachability; } }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(StandInSettings.DataPath);
				return StandInSettings.DataPath;
			}
		}

		public static string streamingAssetsPath { get { return Resources.Folder; } }

		/// <summary>
		/// This gives the system-wide temp folder, shared by every program, whereas Unity gives a
		/// cache folder of the application's own.
		/// </summary>
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }

		public static int targetFrameRate { get; set; }

		public static bool runInBackground { get; set; }

		/// <summary>
		/// The URLs the game opened, in order (the device would open them in its browser or store).
		/// </summary>
		public static readonly System.Collections.Generic.List<string> OpenedURLs = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Nothing is opened here: the URL is logged and added to OpenedURLs, where Unity hands it
		/// to the browser or store.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); OpenedURLs.Add(url); }

		/// <summary>
		/// This only logs and sets PlayerLoop.QuitRequested, where Unity's Quit ends the running
		/// player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); PlayerLoop.QuitRequested = true; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }
}
