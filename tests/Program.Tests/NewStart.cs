using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A new start of the app in the same process: the engine's objects and the game's singletons are
/// dropped, and the data folder is the given one (a new empty one when none is given). The config
/// server and date source stand-in serves the bundled config and the date.
/// </summary>
static class NewStart
{
	public static readonly Servers.ConfigServer Server = CreateServer();

	static string BundledConfigPath { get { return Path.Combine(Resources.Folder, "primarydata.json"); } }

	static Servers.ConfigServer CreateServer()
	{
		var server = new Servers.ConfigServer();
		server.MapHosts("testcfg.configserver.example", "config.configserver.example", "time.configserver.example");
		return server;
	}

	public static string Run(string dataFolder = null)
	{
		PlayerLoop.Reset();
		dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		StandInSettings.DataPath = dataFolder;
		Directory.CreateDirectory(dataFolder);
		Server.Files["/dat"] = File.ReadAllBytes(BundledConfigPath);
		Server.Date = null;
		foreach (var type in new[] { typeof(SaveGame.SaveGameService), typeof(Leaderboards.LeaderboardService), typeof(LocalizationManager), typeof(Billing.StoreService), typeof(CommonUIPrefabs) })
		{
			type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		typeof(Game).GetProperty("Instance").SetValue(null, null);
		typeof(MapController).GetField("wasStarted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(NTP).GetField("isRequesting", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(NTP.Instance, false);
		typeof(TilesStorage).GetProperty("CellCollection").SetValue(TilesStorage.Instance, new CellCollection());
		foreach (var name in new[] { "localSave", "playerName" })
		{
			typeof(Settings).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Settings.Instance, null);
		}
		foreach (var type in new[] { typeof(PVPServerPasswordHandler), typeof(MissionsStorage), typeof(Shop), typeof(SellerManager), typeof(PVPScheduler), typeof(WeeklyEventManager), typeof(DiscountsManager), typeof(WebConfigLoader), typeof(ConfigAndDateLoader), typeof(AWSCognito), typeof(SyncManager), typeof(Analytics), typeof(PaintManager) })
		{
			type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(type, true));
		}
		return dataFolder;
	}

	/// <summary>
	/// The boot scene: the persistent Game object, which loads the config and the server date
	/// (serverDate, or the clock's), then the save. Returns when the loading has finished or failed.
	/// </summary>
	public static Game StartGame(DateTime? serverDate = null)
	{
		Server.Date = serverDate;
		var game = new GameObject("Game").AddComponent<Game>();
		for (var i = 0; i < 2000 && !ConfigAndDateLoader.Instance.IsConfigLoaded && ConfigAndDateLoader.Instance.AllLoadStatus != ConfigAndDateLoader.LoadOperation.Failed; i++)
		{
			PlayerLoop.RunFrame(0f);
			Thread.Sleep(2);
		}
		return game;
	}

	/// <summary>
	/// The bundled config as WebConfigLoader hands it to the readers: one flat dictionary, integers as
	/// long, objects as Dictionary, arrays as List.
	/// </summary>
	public static Dictionary<string, object> Config()
	{
		var retriever = WebConfig.ConfigRetriever.Create(WebConfig.Options.FromFilePath(BundledConfigPath, false));
		retriever.Retrieve(result => { });
		return retriever.Dictionary;
	}

	/// <summary>
	/// Applies a config as WebConfigLoader applies one it retrieved; false when a reader rejects it.
	/// </summary>
	public static bool ApplyConfig(Dictionary<string, object> config)
	{
		var path = Path.Combine(Application.persistentDataPath, "applied-config.json");
		File.WriteAllText(path, JsonConvert.SerializeObject(config));
		var retriever = WebConfig.ConfigRetriever.Create(WebConfig.Options.FromFilePath(path, false));
		retriever.Retrieve(result => { });
		var apply = typeof(WebConfigLoader).GetMethod("ApplyRetrievedConfig", BindingFlags.Instance | BindingFlags.NonPublic);
		return (bool)apply.Invoke(WebConfigLoader.Instance, new object[] { retriever });
	}
}
