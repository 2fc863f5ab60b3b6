/*
 * Drives the save service end to end against a fresh save folder from NewStart.Run. Each test
 * keeps that folder's path so it can read or plant SaveServer.json and SaveLocal.json directly. A
 * test boots with NewStart.StartGame, loads, changes singletons and saves. Many then restart on
 * the same folder to see what survives. The player name goes to the server file, while music,
 * debug, saving and password values go to the local one. PVPPasswordTests drives the password
 * handler's command signing after the same boot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Leaderboards;
using Newtonsoft.Json.Linq;
using SaveGame;
using Xunit;

public class SaveTests
{
	[Fact]
	public void J2_SettingsAndPasswordRoundTripThroughANewStart()
	{
		// Run creates the folder and StartGame boots on it. A fresh folder still loads, with the
		// default name and, in the development build, debug simulation on.
		var folder = NewStart.Run();
		NewStart.StartGame();
		Assert.True(SaveGameService.Instance.LoadUserData());
		Assert.Equal("Survivor", Settings.Instance.PlayerName);
		Assert.True(Settings.Instance.LocalSave.DebugSimulation);

		var names = new List<string>();
		// The handler is attached after the load, so only the two assignments below are recorded.
		// Assigning the same name twice raises the event both times.
		Settings.Instance.PlayerNameChanged += names.Add;
		Settings.Instance.PlayerName = "Bob";
		Settings.Instance.PlayerName = "Bob";
		Settings.Instance.LocalSave.IsMusicOn = false;
		PVPServerPasswordHandler.Instance.Password = "secret";
		SaveGameService.Instance.SaveUserData("test");
		Assert.Equal(new[] { "Bob", "Bob" }, names);

		// The server file holds the name but not the music flag, which, like the password, is
		// written only to the local file.
		var server = JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveServer.json")));
		var local = JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveLocal.json")));
		Assert.Equal("Bob", (string)server["Settings.PlayerName"]);
		Assert.Null(server["Settings.IsMusicOn"]);
		Assert.False((bool)local["Settings.IsMusicOn"]);
		Assert.Equal("secret", (string)local["PVPServerPasswordHandler.password"]);

		// Restarts on the same folder. The handlers are attached before this load so the test can
		// see that loading raises LoadedMultiple once and PlayerNameChanged not at all.
		NewStart.Run(folder);
		NewStart.StartGame();
		var loadedNames = new List<string>();
		Settings.Instance.PlayerNameChanged += loadedNames.Add;
		var loaded = 0;
		SaveGameService.Instance.LoadedMultiple += () => loaded++;
		Assert.True(SaveGameService.Instance.LoadUserData());
		Assert.Equal(1, loaded);
		Assert.Empty(loadedNames);
		Assert.Equal("Bob", Settings.Instance.PlayerName);
		Assert.False(Settings.Instance.LocalSave.IsMusicOn);
		Assert.Equal("secret", PVPServerPasswordHandler.Instance.Password);
	}

	[Fact]
	public void AnUnreadableSaveIsNotLoadedAndNotOverwritten()
	{
		var folder = NewStart.Run();
		// Written before StartGame so the boot finds a save that cannot be parsed as JSON.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{ broken");
		NewStart.StartGame();
		var loaded = 0;
		SaveGameService.Instance.LoadedMultiple += () => loaded++;
		Assert.False(SaveGameService.Instance.LoadUserData());
		// A save after the failed load must leave the broken file exactly as it was, so the failed
		// read does not get replaced with defaults; LoadedMultiple is not raised.
		SaveGameService.Instance.SaveUserData("after a failed load");
		Assert.Equal(0, loaded);
		Assert.Equal("{ broken", File.ReadAllText(Path.Combine(folder, "SaveServer.json")));
	}

	[Fact]
	public void TheDeviceGoingToTheBackgroundSavesAndBackTheDateRunsAgain()
	{
		var folder = NewStart.Run();
		NewStart.StartGame();
		// Waits for the boot's own load. No save file exists yet, which makes the write on
		// entering the background observable.
		Assert.True(UnityEngine.PlayerLoop.RunUntil(() => SaveGameService.Instance.IsLoaded));
		Assert.False(File.Exists(Path.Combine(folder, "SaveServer.json")));
		// Entering the background saves at once and pauses the date. Becoming active unpauses it
		// later, so the loop sleeps a millisecond per frame until it does.
		IOSDevice.EnterBackground();
		Assert.True(File.Exists(Path.Combine(folder, "SaveServer.json")));
		Assert.True(ConfigAndDateLoader.Instance.IsDatePaused);

		IOSDevice.BecomeActive();
		Assert.True(UnityEngine.PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return !ConfigAndDateLoader.Instance.IsDatePaused; }));
	}

	[Fact]
	public void SavingDisabledWritesOnlyWhenForced()
	{
		var folder = NewStart.Run();
		NewStart.StartGame();
		SaveGameService.Instance.LoadUserData();
		// With saving disabled a plain save writes nothing. The force flag on the three-argument
		// overload writes anyway, and the local file records the disabled flag itself.
		Settings.Instance.LocalSave.IsSavingDisabled = true;
		SaveGameService.Instance.SaveUserData("disabled");
		Assert.False(File.Exists(Path.Combine(folder, "SaveLocal.json")));
		SaveGameService.Instance.SaveUserData("forced", SaveGameService.SaveMode.LocalAndServer, true);
		Assert.True((bool)JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveLocal.json")))["Settings.IsSavingDisabled"]);
	}

	[Fact]
	public void WipeWithSyncOffClearsTheSaveAndTurnsSyncOffOnce()
	{
		var folder = NewStart.Run();
		NewStart.StartGame();
		SaveGameService.Instance.LoadUserData();
		Settings.Instance.PlayerName = "Bob";
		SaveGameService.Instance.SaveUserData("test");
		// Wipe(true) resets the settings at once, so the name falls back to the default.
		SaveGameService.Instance.Wipe(true);
		Assert.Equal("Survivor", Settings.Instance.PlayerName);

		NewStart.Run(folder);
		NewStart.StartGame();
		// After the restart sync is off and no SyncOff key is left in PlayerPrefs; the test
		// requires both.
		Assert.False(Settings.Instance.LocalSave.IsSyncOn);
		Assert.False(UnityEngine.PlayerPrefs.HasKey("SyncOff"));
	}

	[Fact]
	public void ProductionPinsDebugValues()
	{
		var folder = NewStart.Run();
		File.WriteAllText(Path.Combine(folder, "SaveLocal.json"), "{\"Settings.DebugSimulation\":true,\"Settings.LastDebugTabIndex\":3}");
		// Turned off before StartGame so the boot runs as a production build, which replaces the
		// saved debug values. The finally block restores the flag for later tests.
		UnityEngine.StandInSettings.DevelopmentBuild = false;
		try
		{
			NewStart.StartGame();
			Assert.False(Settings.Instance.LocalSave.DebugSimulation);
			Assert.Equal(-1, Settings.Instance.LocalSave.LastDebugTabIndex);
		}
		finally
		{
			UnityEngine.StandInSettings.DevelopmentBuild = true;
		}
	}

	[Fact]
	public void SaveDataSummarisesASaveWithOrWithoutItsUnits()
	{
		NewStart.Run();
		// Coins are 120. Three mission entries count as 3 missions, including the zero-star one,
		// and give 3 + 2 + 0 = 5 stars. "a  b " counts 2 units, so empty pieces between spaces are
		// not counted. An xp of 0 is level 1.
		var save = JObject.Parse("{\"MoneyManager.coins_acc\":120,\"Missions.Stars.1\":3,\"Missions.Stars.2\":2,\"Missions.Stars.3\":0,\"UnitsManager.ClaimedUnits\":\"a  b \",\"RankStorage.xp\":0}");
		var data = new SaveData(save);
		Assert.Equal(120, data.Coins);
		Assert.Equal(3, data.Missions);
		Assert.Equal(5, data.Stars);
		Assert.Equal(2, data.Units);
		Assert.Equal(1, data.PlayerLevel);

		// A save from a player who never claimed a unit has no entry: no units.
		save.Remove("UnitsManager.ClaimedUnits");
		Assert.Equal(0, new SaveData(save).Units);
	}
}

public class PVPPasswordTests
{
	/// <summary>
	/// Sends one command through the handler and returns the callback's success together with the
	/// Auth object it added to the body, or null. A null cmd sends a body with no Cmd. result.Value
	/// requires the callback to run before HandleCommand returns.
	/// </summary>
	static (bool, JObject) Handle(string cmd)
	{
		var body = cmd == null ? new JObject() : new JObject { { "Cmd", cmd } };
		bool? result = null;
		PVPServerPasswordHandler.Instance.HandleCommand(body, success => result = success);
		return (result.Value, (JObject)body["Auth"]);
	}

	[Fact]
	public void WithAPasswordEndCommandsSendThePasswordOfTheirBegin()
	{
		NewStart.Run();
		NewStart.StartGame();
		PVPServerPasswordHandler.Instance.Password = "first";
		Assert.Equal("first", (string)Handle("GetStatus").Item2["Pass"]);
		// An end command uses the password that was current at its begin, even after the password
		// changes. Other commands use the current one, and a body without a command fails.
		Handle("BeginFightUser");
		PVPServerPasswordHandler.Instance.Password = "second";
		Assert.Equal("first", (string)Handle("EndFightUser").Item2["Pass"]);
		Assert.Equal("second", (string)Handle("GetStatus").Item2["Pass"]);
		Assert.False(Handle(null).Item1);
	}

	[Fact]
	public void WithoutAPasswordOnlyASignedInGetStatusGoesThrough()
	{
		NewStart.Run();
		NewStart.StartGame();
		// Without a password and before sign-in both commands fail. After sign-in, GetStatus
		// succeeds with the player's id and a non-empty signature.
		Assert.False(Handle("BeginFightRoom").Item1);
		Assert.False(Handle("GetStatus").Item1);

		LeaderboardService.Instance.AuthenticateWithUI(() => { });
		var (success, auth) = Handle("GetStatus");
		Assert.True(success);
		Assert.Equal(LeaderboardService.Instance.PlayerId, (string)auth["Id"]);
		Assert.False(string.IsNullOrEmpty((string)auth["Sig"]));
	}

	[Fact]
	public void SigningInAsAnotherPlayerDropsThePassword()
	{
		NewStart.Run();
		NewStart.StartGame();
		LeaderboardService.Instance.AuthenticateWithUI(() => { });
		PVPServerPasswordHandler.Instance.Password = "mine";
		// Signing in again as the same player keeps the password. Setting StubPlayerIndex to 1
		// signs in as another player and clears it to empty.
		LeaderboardService.Instance.AuthenticateWithUI(() => { });
		Assert.Equal("mine", PVPServerPasswordHandler.Instance.Password);

		((GameCenterStub)LeaderboardService.Instance.Leaderboard).StubPlayerIndex = 1;
		LeaderboardService.Instance.AuthenticateWithUI(() => { });
		Assert.Equal(string.Empty, PVPServerPasswordHandler.Instance.Password);
	}
}
