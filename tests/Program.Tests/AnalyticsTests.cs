using System;
using System.Collections.Generic;
using System.Linq;
using AppsFlyerSDK;
using Amazon.KinesisFirehose;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Analytics: events held while the privacy terms are unanswered and sent on acceptance to Kinesis
/// Firehose, AppsFlyer and Facebook's events; App Store purchases; its saved sessions; then its rules.
/// </summary>
public class AnalyticsTests
{
	static void ClearServices()
	{
		FB.Reset();
		AppsFlyer.Reset();
		lock (AmazonKinesisFirehoseClient.Streams) AmazonKinesisFirehoseClient.Streams.Clear();
	}

	/// <summary>The records Firehose received on the stream, as JSON.</summary>
	static List<JObject> Records(string stream)
	{
		lock (AmazonKinesisFirehoseClient.Streams)
		{
			List<string> records;
			return AmazonKinesisFirehoseClient.Streams.TryGetValue(stream, out records) ? records.Select(JObject.Parse).ToList() : new List<JObject>();
		}
	}

	static void Boot(string folder = null, DateTime? date = null)
	{
		NewStart.Run(folder);
		ClearServices();
		NewStart.StartGame(date);
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
	}

	[Fact]
	public void J15_AMissionsEventWaitsForThePrivacyTermsThenReachesFirehoseAppsFlyerAndFacebook()
	{
		Boot();
		Assert.Equal(PrivacyManager.State.Undefined, PrivacyManager.Instance.PrivacyState);
		Host.BattleScene.Register();
		GameController.Settings = new GameController.BattleSettings { Mission = MissionsStorage.Instance.GetMission(1), Mode = GameController.Mode.Campaign };
		SceneManager.LoadScene(Host.BattleScene.Name);
		PlayerLoop.RunFrames(1);
		var water = GameController.Instance.LeftTeam.WaterManager;
		Assert.True(PlayerLoop.RunUntil(() => water.Water.Resource >= 10, 600));
		UnityEngine.Object.FindObjectsOfType<UnitButton>().Single(b => b.CreatureType == CreatureTemplate.CreatureType.h_farmer).GetComponent<Button>().onClick.Invoke();
		// The player leaves the battle (the pause menu's exit).
		MissionsStorage.Instance.AddMissionExit(1, 0);
		Assert.Empty(Records("DAQTEST"));
		Assert.Empty(AppsFlyer.Events);
		Assert.Empty(FB.AppEvents);

		PrivacyManager.Instance.Accept();

		// The first attempt at mission 1 is forced out to Firehose at once, with the hired units.
		var records = Records("DAQTEST");
		Assert.Contains(records, r => (string)r["event"] == "install");
		var level = records.Last(r => (string)r["event"] == "level_achieved");
		Assert.Equal(1, (int)level["params"]["mission_id"]);
		Assert.Equal("Exit", (string)level["params"]["result"]);
		Assert.Equal(1, (int)level["params"]["attempts"]);
		Assert.Equal(1, (int)level["params"]["hired_h_farmer"]);
		Assert.Equal(MoneyManager.Instance.Coins, (int)level["globals"]["coins"]);
		Assert.Equal(Application.version, (string)level["globals"]["app_version"]);
		var flyer = AppsFlyer.Events.Last(e => e.Key == "level_achieved").Value;
		Assert.Equal("1", flyer["hired_h_farmer"]);
		Assert.Equal("Exit", flyer["result"]);
		// Facebook gets the mission's fields without the units, with the globals.
		var fb = FB.AppEvents.Last(e => e.Key == "fb_mobile_level_achieved").Value;
		Assert.Equal(1, fb["mission_id"]);
		Assert.False(fb.ContainsKey("hired_h_farmer"));
		Assert.True(fb.ContainsKey("session"));
	}

	static readonly byte[] Receipt = { 0x30, 0x82, 0x01 };

	[Fact]
	public void AnAppStorePurchaseIsReportedUnlessRestoredSandboxOrModified()
	{
		try
		{
			StandInSettings.InstallMode = ApplicationInstallMode.Store;
			Boot();
			PrivacyManager.Instance.Accept();
			Billing.StoreService.Instance.RequestPrices();
			PlayerLoop.RunFrames(2);
			ClearServices();

			Assert.True(IOSDevice.CompletePurchase("CoinPack1", "t1", Receipt));
			PlayerLoop.RunFrames(2);
			Assert.Equal(new[] { "CoinPack1", "t1" }, AppsFlyer.Purchases.Single().Where((s, i) => i == 0 || i == 3));
			var fb = FB.Purchases.Single();
			Assert.Equal("t1", fb.Value["transactionId"]);
			Assert.Equal(1, fb.Value["totalIapCount"]);
			Assert.True(fb.Key > 0);
			// Firehose gets it with the next batch: when the app goes to the background.
			Assert.DoesNotContain(Records("DAQ"), r => (string)r["event"] == "purchased");
			IOSDevice.EnterBackground();
			PlayerLoop.RunFrames(2);
			var purchased = Records("DAQ").Single(r => (string)r["event"] == "purchased");
			Assert.Equal("t1", (string)purchased["params"]["transactionId"]);
			Assert.Contains(Records("DAQ"), r => (string)r["event"] == "app_paused");

			// A restored purchase, and any purchase of a modified build, is not reported.
			ClearServices();
			Assert.True(IOSDevice.CompletePurchase("CoinPack2", "t2", Receipt, true));
			StandInSettings.Genuine = false;
			Assert.True(IOSDevice.CompletePurchase("CoinPack3", "t3", Receipt));
			PlayerLoop.RunFrames(2);
			StandInSettings.Genuine = true;
			Assert.Empty(AppsFlyer.Purchases);
			Assert.Empty(FB.Purchases);
		}
		finally
		{
			StandInSettings.Genuine = true;
			StandInSettings.InstallMode = ApplicationInstallMode.DeveloperBuild;
		}
	}

	[Fact]
	public void APurchaseOutsideAStoreBuildIsTheSandboxsAndNotReported()
	{
		Boot();
		PrivacyManager.Instance.Accept();
		Billing.StoreService.Instance.RequestPrices();
		PlayerLoop.RunFrames(2);
		ClearServices();
		Assert.True(IOSDevice.CompletePurchase("CoinPack1", "t1", Receipt));
		PlayerLoop.RunFrames(2);
		Assert.Empty(AppsFlyer.Purchases);
		Assert.Empty(FB.Purchases);
	}

	[Fact]
	public void TheSessionCountIsSavedAndALongGapStartsANewSession()
	{
		var start = new DateTime(2025, 6, 2, 10, 0, 0, DateTimeKind.Utc);
		Boot(null, start);
		PrivacyManager.Instance.Accept();
		Assert.Equal(1, Analytics.Instance.SessionCount);
		SaveGame.SaveGameService.Instance.SaveUserData("test");
		var folder = StandInSettings.DataPath;

		// The next start an hour later: the first session ends (its duration sent) and the second begins.
		Boot(folder, start.AddHours(1));
		Assert.Equal(2, Analytics.Instance.SessionCount);
		var end = AppsFlyer.Events.Single(e => e.Key == "session_end").Value;
		Assert.Equal("1", end["session"]);
		Assert.DoesNotContain(Records("DAQTEST"), r => (string)r["event"] == "install");
	}

	[Fact]
	public void InitNeedsAStore()
	{
		var platform = StandInSettings.Platform;
		try
		{
			NewStart.Run();
			StandInSettings.Platform = RuntimePlatform.WindowsPlayer;
			Assert.Null(Billing.StoreService.Instance.Store);
			Assert.Throws<InvalidOperationException>(() => new Analytics().Init());
		}
		finally
		{
			StandInSettings.Platform = platform;
			NewStart.Run();
		}
	}
}
