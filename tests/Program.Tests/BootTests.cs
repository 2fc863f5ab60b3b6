/*
 * Boots the Game component against the local server from NewStart and checks what
 * ConfigAndDateLoader ends with: the config it used, the server date, the save, and the files
 * cached in the game folder. Boot resets the shared alerts and loaded fields and hooks Loaded. It
 * then pumps frames through WaitForTheLoad, which taps and counts every alert shown. ServerDown
 * and ServerUp move the two config hosts away from NewStart.Server and back. That mapping lives on
 * StandInSettings and outlives a test, so each test that calls ServerDown restores it in a finally
 * block.
 */
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// J1 (boot): the Game object boots the game through ConfigAndDateLoader: the config (the config
/// server, its backup, the bundled one) and the server date, then the save.
/// </summary>
public class BootTests
{
	/// <summary>
	/// Alerts tapped since the last Boot; a boot with the server down is expected to raise exactly
	/// one.
	/// </summary>
	int alerts;
	/// <summary>
	/// Set only by the Loaded handler, so it stays false when loading ends Failed.
	/// </summary>
	bool loaded;

	void Boot()
	{
		alerts = 0;
		loaded = false;
		// Subscribed before the Game component is created, so a Loaded raised during its first
		// frames is not missed.
		ConfigAndDateLoader.Instance.Loaded += () => loaded = true;
		new GameObject("Game").AddComponent<Game>();
		WaitForTheLoad();
	}

	void WaitForTheLoad()
	{
		// Ends on load, on a Failed status, or after 2000 rounds of a frame plus a 2 ms sleep,
		// which is at least about 4 s of sleeping.
		for (var i = 0; i < 2000 && !loaded && ConfigAndDateLoader.Instance.AllLoadStatus != ConfigAndDateLoader.LoadOperation.Failed; i++)
		{
			PlayerLoop.RunFrame(0f);
			// Answers any alert with its true button so the boot can carry on past it.
			if (IOSDevice.TapAlertButton(true))
			{
				alerts++;
			}
			Thread.Sleep(2);
		}
	}

	static void ServerDown()
	{
		StandInSettings.Hosts["testcfg.configserver.example"] = "127.0.0.1:9";
		StandInSettings.Hosts["config.configserver.example"] = "127.0.0.1:9";
	}

	static void ServerUp()
	{
		NewStart.Server.MapHosts("testcfg.configserver.example", "config.configserver.example");
	}

	static byte[] ConfigWithMission1Coins(int coins)
	{
		var config = JObject.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "primarydata.json")));
		// The coins value is a string with a second number after a space, and only the first is
		// read back as FirstCoins, e.g. 777 gives "777 20".
		config["mission_1"]["coins"] = coins + " 20";
		return System.Text.Encoding.UTF8.GetBytes(config.ToString());
	}

	[Fact]
	public void J1_BootsOnTheServersConfigAndDateThenLoadsTheSave()
	{
		var folder = NewStart.Run();
		var date = new DateTime(2026, 5, 1, 10, 0, 0, DateTimeKind.Utc);
		NewStart.Server.Date = date;
		NewStart.Server.Files["/dat"] = ConfigWithMission1Coins(777);
		Boot();

		Assert.True(loaded);
		Assert.Equal(0, alerts);
		Assert.Equal(777, MissionsStorage.Instance.Missions[1].FirstCoins);
		Assert.Equal(date, ConfigAndDateLoader.Instance.NTPBasedDate);
		Assert.True(SaveGame.SaveGameService.Instance.IsLoaded);
		// The loaded config is cached both as primarydata.1.0.json and as the encrypted 1.0.cfg
		// that the production test later serves.
		Assert.True(File.Exists(Path.Combine(folder, "primarydata.1.0.json")));
		Assert.True(File.Exists(Path.Combine(folder, "1.0.cfg")));
	}

	[Fact]
	public void AnUnreadableSaveFailsTheBootAndTheNextLoadingReadsItAgain()
	{
		var folder = NewStart.Run();
		var save = Path.Combine(folder, "SaveServer.json");
		// The closing brace is left off so the save cannot be parsed.
		File.WriteAllText(save, "{\"MoneyManager.coins_acc\": 5");
		Boot();
		Assert.False(loaded);
		Assert.Equal(ConfigAndDateLoader.LoadOperation.Failed, ConfigAndDateLoader.Instance.AllLoadStatus);

		File.AppendAllText(save, "}");
		// Loading can be started again after a failure; with the brace appended the save parses
		// and its 5 coins load.
		ConfigAndDateLoader.Instance.BeginLoading(null, null);
		WaitForTheLoad();
		Assert.True(loaded);
		Assert.Equal(5, MoneyManager.Instance.Coins);
	}

	[Fact]
	public void WithTheServerDownTheBackupThenTheBundledConfigIsUsedAfterOneAlert()
	{
		var folder = NewStart.Run();
		NewStart.Server.Files["/dat"] = ConfigWithMission1Coins(777);
		Boot();
		try
		{
			ServerDown();
			// Restarting on the same folder keeps the config cached by the first boot, so it is
			// there as the backup.
			NewStart.Run(folder);
			Boot();
			Assert.True(loaded);
			// Each boot with the server down shows exactly one alert, whichever fallback it ends
			// on, as the second boot below also checks.
			Assert.Equal(1, alerts);
			Assert.Equal(777, MissionsStorage.Instance.Missions[1].FirstCoins);

			File.Delete(Path.Combine(folder, "primarydata.1.0.json"));
			NewStart.Run(folder);
			Boot();
			Assert.True(loaded);
			Assert.Equal(1, alerts);
			// 100 is mission 1's coins in the bundled primarydata.json.
			Assert.Equal(100, MissionsStorage.Instance.Missions[1].FirstCoins);
		}
		finally
		{
			ServerUp();
		}
	}

	[Fact]
	public void AProductionBuildReadsTheEncryptedConfigAndBootsOnNothingElse()
	{
		var folder = NewStart.Run();
		NewStart.Server.Files["/dat"] = ConfigWithMission1Coins(777);
		Boot();
		var encrypted = File.ReadAllBytes(Path.Combine(folder, "1.0.cfg"));
		StandInSettings.DevelopmentBuild = false;
		try
		{
			NewStart.Run();
			NewStart.Server.Files["/DAZW/Android/1.0.cfg"] = encrypted;
			Boot();
			Assert.True(loaded);
			Assert.Equal(777, MissionsStorage.Instance.Missions[1].FirstCoins);

			NewStart.Run();
			NewStart.Server.Files.TryRemove("/DAZW/Android/1.0.cfg", out encrypted);
			// Store install mode, with no server and no encrypted file: the boot stops without a
			// config and, unlike the development build, shows no alert.
			StandInSettings.InstallMode = ApplicationInstallMode.Store;
			ServerDown();
			Boot();
			Assert.False(ConfigAndDateLoader.Instance.IsConfigLoaded);
			Assert.False(loaded);
			Assert.Equal(0, alerts);
		}
		finally
		{
			// Restores the development settings so later tests boot as before.
			StandInSettings.DevelopmentBuild = true;
			StandInSettings.InstallMode = ApplicationInstallMode.DeveloperBuild;
			ServerUp();
		}
	}
}
