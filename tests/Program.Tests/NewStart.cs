using System;
using System.IO;
using System.Reflection;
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
		return dataFolder;
	}

	/// <summary>The boot scene's part that exists so far: the persistent Game object.</summary>
	public static Game StartGame()
	{
		var game = new GameObject("Game").AddComponent<Game>();
		PlayerLoop.RunFrame(1f / 30f);
		return game;
	}
}
