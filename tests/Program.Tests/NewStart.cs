using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A new start of the app in the same process: the engine's objects and the game's singletons are
/// dropped, and the data folder is the given one (a new empty one when none is given).
/// </summary>
static class NewStart
{
	public static string Run(string dataFolder = null)
	{
		PlayerLoop.Reset();
		dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		StandInSettings.DataPath = dataFolder;
		Directory.CreateDirectory(dataFolder);
		foreach (var type in new[] { typeof(SaveGame.SaveGameService), typeof(Leaderboards.LeaderboardService), typeof(LocalizationManager) })
		{
			type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		typeof(Game).GetProperty("Instance").SetValue(null, null);
		foreach (var name in new[] { "localSave", "playerName" })
		{
			typeof(Settings).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Settings.Instance, null);
		}
		var passwordHandler = typeof(PVPServerPasswordHandler).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
		passwordHandler.SetValue(null, Activator.CreateInstance(typeof(PVPServerPasswordHandler), true));
		var missions = typeof(MissionsStorage).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
		missions.SetValue(null, Activator.CreateInstance(typeof(MissionsStorage), true));
		foreach (var type in new[] { typeof(Shop), typeof(SellerManager), typeof(ConfigAndDateLoader) })
		{
			type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(type, true));
		}
		return dataFolder;
	}

	/// <summary>
	/// The boot scene's part that exists so far: the persistent Game object, and the config and
	/// server date as ConfigAndDateLoader's loading leaves them before the save loads (serverDate,
	/// or now).
	/// </summary>
	public static Game StartGame(DateTime? serverDate = null)
	{
		ApplyConfig(Config());
		var game = new GameObject("Game").AddComponent<Game>();
		PlayerLoop.RunFrame(1f / 30f);
		typeof(ConfigAndDateLoader).GetProperty("IsConfigLoaded").SetValue(ConfigAndDateLoader.Instance, true);
		typeof(ConfigAndDateLoader).GetProperty("NTPBasedDate").SetValue(ConfigAndDateLoader.Instance, serverDate ?? DateTime.UtcNow);
		return game;
	}

	/// <summary>
	/// The bundled config (the fragments in Resources/config-parts) as WebConfigLoader hands it to
	/// the readers: one flat dictionary, integers as long, objects as Dictionary, arrays as List.
	/// </summary>
	public static Dictionary<string, object> Config()
	{
		var config = new Dictionary<string, object>();
		foreach (var file in Directory.GetFiles(Path.Combine(Resources.Folder, "config-parts"), "*.json"))
		{
			foreach (var property in JObject.Parse(File.ReadAllText(file)).Properties())
			{
				config[property.Name] = Flat(property.Value);
			}
		}
		return config;
	}

	static object Flat(JToken token)
	{
		if (token is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Flat(p.Value));
		if (token is JArray a) return a.Select(Flat).ToList();
		return ((JValue)token).Value;
	}

	/// <summary>
	/// The config readers built so far read the config as WebConfigLoader.ApplyRetrievedConfig has
	/// them do it; a rejected key throws.
	/// </summary>
	public static void ApplyConfig(Dictionary<string, object> config)
	{
		var readers = new CommonReader[] { MissionsStorage.Instance, UnitsManager.Instance, BattleParams.Instance, WebConfigParams.Instance, ItemStorage.Instance, SetManager.Instance, TilesStorage.Instance };
		foreach (var reader in readers) reader.ClearLoadedItems();
		var byKey = readers.Where(r => !r.LoadItems(config)).ToList();
		foreach (var item in config)
		{
			var reader = byKey.Find(r => item.Key.StartsWith(r.ItemPrefix, StringComparison.OrdinalIgnoreCase));
			if (reader != null && !reader.LoadItem(item.Key, item.Value)) throw new InvalidOperationException("config rejected at " + item.Key);
		}
	}
}
