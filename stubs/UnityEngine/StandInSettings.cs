// The engine stand-in's own settings: what a device or the Unity player would tell the game
// (platform, version, data folder, screen) and where the code's fixed server hosts are reached
// on this machine. Read from environment variables; the host and tests may set them in code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class StandInSettings
	{
		/// <summary>UNITY_PLATFORM: a RuntimePlatform name; IPhonePlayer when unset.</summary>
		public static RuntimePlatform Platform = ReadEnum("UNITY_PLATFORM", RuntimePlatform.IPhonePlayer);

		/// <summary>UNITY_VERSION: the application version.</summary>
		public static string Version = Environment.GetEnvironmentVariable("UNITY_VERSION") ?? "1.0.0";

		/// <summary>UNITY_DEVELOPMENT_BUILD: "false" makes a release build (Debug.isDebugBuild false).</summary>
		/// <summary>Application.genuine: false for a build changed after it was made (a test sets it).</summary>
		public static bool Genuine = true;

		public static bool DevelopmentBuild = Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") != "false";

		/// <summary>UNITY_INSTALL_MODE: how the app was installed (Store for a store build); DeveloperBuild when unset.</summary>
		public static ApplicationInstallMode InstallMode = ReadEnum("UNITY_INSTALL_MODE", ApplicationInstallMode.DeveloperBuild);

		public static SystemLanguage Language = ReadEnum("UNITY_LANGUAGE", SystemLanguage.English);

		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>UNITY_DATA_PATH: Application.persistentDataPath; a folder under the temp folder when unset.</summary>
		public static string DataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "program-unity-data");

		public static int ScreenWidth = 1334;

		public static int ScreenHeight = 750;

		/// <summary>
		/// UNITY_HOSTS: "host=address;host=address", e.g. "config.example.com=127.0.0.1:8080".
		/// A request to a listed host goes to its address instead.
		/// </summary>
		public static readonly Dictionary<string, string> Hosts = ReadHosts(Environment.GetEnvironmentVariable("UNITY_HOSTS"));

		static T ReadEnum<T>(string variable, T fallback) where T : struct
		{
			T value;
			return Enum.TryParse(Environment.GetEnvironmentVariable(variable), out value) ? value : fallback;
		}

		static Dictionary<string, string> ReadHosts(string text)
		{
			var hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var pair in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = pair.Split('=');
				if (parts.Length == 2)
				{
					hosts[parts[0].Trim()] = parts[1].Trim();
				}
			}
			return hosts;
		}

		/// <summary>The URL with its host replaced by the mapped address, if the host is listed.</summary>
		public static string MapUrl(string url)
		{
			Uri uri;
			string address;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !Hosts.TryGetValue(uri.Host, out address))
			{
				return url;
			}
			var builder = new UriBuilder(uri) { Scheme = "http", Port = -1 };
			var hostAndPort = address.Split(':');
			builder.Host = hostAndPort[0];
			builder.Port = hostAndPort.Length > 1 ? int.Parse(hostAndPort[1]) : 80;
			return builder.Uri.ToString();
		}
	}
}
