/*
 * Tests cloud saving at two levels. The first tests boot a save, sign in through
 * LeaderboardService and run SyncManager.Synchronize. They read the states it reports, the save
 * record CognitoService holds under the dataset "daq", the coins applied locally, and the
 * ConflictSaveMenu choices. The later tests build their own AWSCognito, set its Values and call
 * Synchronize with their own callbacks for remote records, conflicts and identity switches. They
 * check the result state, the records the service keeps, and how queued service failures are
 * retried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.CognitoSync.SyncManager;
using Newtonsoft.Json.Linq;
using SaveGame;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J3 (cloud save): SyncManager syncs a signed-in player's save through AWSCognito and the Cognito
/// service stand-in; conflicts go to ConflictSaveMenu; SyncIndicator shows the state.
/// </summary>
public class CloudTests
{
	const string Dataset = "daq";

	static string Boot(int coins)
	{
		// Resets CognitoService so each test starts from its own records.
		CognitoService.Reset();
		var folder = NewStart.Run();
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"MoneyManager.coins_acc\": " + coins + ", \"Missions.Stars.1\": 3, \"UnitsManager.ClaimedUnits\": \"1 2\"}");
		NewStart.StartGame();
		Assert.True(PlayerLoop.RunUntil(() => SaveGameService.Instance.IsLoaded));
		return folder;
	}

	/// <summary>
	/// A played save with privacy accepted: the map shows without asking for a battle.
	/// </summary>
	internal static void ShowMap(int coins, Action beforeMap = null)
	{
		Boot(coins);
		(beforeMap ?? delegate { })();
		PrivacyManager.Instance.Accept();
		MissionsStorage.Instance.AddMissionWin(1, MissionsStorage.MaxStars, 100);
		Host.MapScene.Register();
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		// Allows up to 6000 frames for the map's unlockables step to finish.
		Assert.True(PlayerLoop.RunUntil(() => MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished, 6000));
	}

	static void SignInGameCenter()
	{
		Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => { });
	}

	static JObject CloudSave()
	{
		// The whole save is one record, "json", under the player's identity.
		return JObject.Parse(CognitoService.Records(SyncManager.Instance.UserId, Dataset)["json"]);
	}

	/// <summary>
	/// Another device's save: the cloud's with these coins.
	/// </summary>
	static void AnotherDeviceSaves(int coins)
	{
		var save = CloudSave();
		save["MoneyManager.coins_acc"] = coins;
		// The changed save goes straight to the service, as a write from another device would.
		CognitoService.Put(SyncManager.Instance.UserId, Dataset, "json", save.ToString());
	}

	static List<SyncManager.SyncState> Synchronize(bool full = false)
	{
		var states = new List<SyncManager.SyncState>();
		Action<SyncManager.SyncState> onChanged = s => states.Add(s);
		// The handler is removed after the run, so later syncs do not add to this list.
		SyncManager.Instance.SyncStateChanged += onChanged;
		SyncManager.Instance.Synchronize(full);
		// Waits on AWSCognito's own flag, because a sync that never starts reports no state.
		Assert.True(PlayerLoop.RunUntil(() => !AWSCognito.Instance.IsSyncInProgress));
		SyncManager.Instance.SyncStateChanged -= onChanged;
		return states;
	}

	[Fact]
	public void J3_ASignedInPlayersSaveGoesToTheCloudAndAnotherDevicesComesBack()
	{
		Boot(100);
		var indicator = new GameObject("SyncIndicator", typeof(Animator), typeof(SyncIndicator)).GetComponent<Animator>();
		Assert.True(indicator.GetCurrentAnimatorStateInfo(0).IsName("idle"));

		// Before sign-in a sync reports no state at all.
		Assert.Empty(Synchronize());
		SignInGameCenter();
		Assert.Equal(new[] { SyncManager.SyncState.Stage1, SyncManager.SyncState.Stage2, SyncManager.SyncState.Ok }, Synchronize());
		Assert.StartsWith("us-east-1:", SyncManager.Instance.UserId);
		Assert.Equal(100, (int)CloudSave()["MoneyManager.coins_acc"]);
		Assert.True(indicator.GetCurrentAnimatorStateInfo(0).IsName("ok"));

		AnotherDeviceSaves(250);
		// With local writes allowed, the full sync adds Stage3 and loads the other device's 250
		// coins.
		SyncManager.Instance.IsAllowedToWriteLocalOnSync = true;
		Assert.Equal(new[] { SyncManager.SyncState.Stage1, SyncManager.SyncState.Stage2, SyncManager.SyncState.Stage3, SyncManager.SyncState.Ok }, Synchronize(true));
		Assert.True(SyncManager.Instance.DidFullSyncAtLeastOnce);
		Assert.Equal(250, MoneyManager.Instance.Coins);
	}

	[Fact]
	public void WithSyncOffNothingReachesTheServiceUntilItIsOn()
	{
		Boot(100);
		SignInGameCenter();
		Settings.Instance.LocalSave.IsSyncOn = false;
		Assert.Empty(Synchronize());
		// With sync off no identity is fetched, so UserId stays empty.
		Assert.Equal(string.Empty, SyncManager.Instance.UserId);
		Settings.Instance.LocalSave.IsSyncOn = true;
		Assert.Equal(SyncManager.SyncState.Ok, Synchronize().Last());
	}

	[Fact]
	public void J3_TheHudsBarsShowASaveLoadedByASync()
	{
		ShowMap(100);
		SignInGameCenter();
		Synchronize();
		var save = CloudSave();
		save["MoneyManager.coins_acc"] = 4170;
		save["StaminaManager.stamina"] = 12;
		CognitoService.Put(SyncManager.Instance.UserId, Dataset, "json", save.ToString());
		Assert.Contains(SyncManager.SyncState.Stage3, Synchronize());
		// The HUD bars show the synced coins, formatted, and the stamina.
		Assert.Equal(new[] { FxMoneyFormatter.FormatMoney(4170), "12" }, new[] { MenuManager.Instance.CoinsBar, (Component)MenuManager.Instance.StaminaBar }.Select(b => b.GetComponentInChildren<TextV2>().text));
	}

	[Fact]
	public void J3_AConflictLetsThePlayerKeepEitherSaveOrNeither()
	{
		ShowMap(100);
		SignInGameCenter();
		Synchronize();

		var menu = MenuManager.Instance.GetMenu<ConflictSaveMenu>();
		foreach (var keepLocal in new[] { false, true })
		{
			AnotherDeviceSaves(500);
			// One extra local coin means both sides have changed, so the next sync raises the
			// conflict menu.
			MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, 1);
			var local = MoneyManager.Instance.Coins;
			SyncManager.Instance.Synchronize();
			Assert.True(PlayerLoop.RunUntil(() => menu.IsShowing));
			var views = menu.GetComponentsInChildren<SaveView>();
			// The coin texts are read through the private textCoinsVal field: the local save's
			// first, the cloud's second.
			Assert.Equal(new[] { FxMoneyFormatter.FormatMoney(local), FxMoneyFormatter.FormatMoney(500) }, views.Select(v => ((TextV2)typeof(SaveView).GetField("textCoinsVal", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(v)).text));

			// View 0 keeps the local save and view 1 the cloud's; either way the kept coins end up
			// in the cloud as well.
			views[keepLocal ? 0 : 1].IsOn = true;
			menu.GetComponentsInChildren<Button>().First(b => b.name == "buttonConfirm").onClick.Invoke();
			Assert.True(PlayerLoop.RunUntil(() => !AWSCognito.Instance.IsSyncInProgress));
			Assert.False(menu.IsShowing);
			Assert.Equal(SyncManager.SyncState.Ok, SyncManager.Instance.State);
			Assert.Equal(keepLocal ? local : 500, MoneyManager.Instance.Coins);
			Assert.Equal(MoneyManager.Instance.Coins, (int)CloudSave()["MoneyManager.coins_acc"]);
		}

		AnotherDeviceSaves(700);
		MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, 1);
		SyncManager.Instance.Synchronize();
		Assert.True(PlayerLoop.RunUntil(() => menu.IsShowing));
		// Quitting with the menu open chooses neither save: the sync ends Failed and the cloud
		// keeps 700.
		PlayerLoop.SendApplicationQuit();
		Assert.True(PlayerLoop.RunUntil(() => !AWSCognito.Instance.IsSyncInProgress));
		Assert.Equal(SyncManager.SyncState.Failed, SyncManager.Instance.State);
		Assert.Equal(700, (int)CloudSave()["MoneyManager.coins_acc"]);
	}

	/// <summary>
	/// An AWSCognito of its own, without the player's conflict prompt, on a booted game.
	/// </summary>
	static AWSCognito OwnCognito()
	{
		Boot(100);
		var cognito = new AWSCognito();
		// Init and then InitialOpenDataset must run before any Synchronize; no prompt is attached,
		// so conflicts reach the callback.
		cognito.Init("pool", Amazon.RegionEndpoint.USEast1, "provider", "backend");
		cognito.InitialOpenDataset(null);
		return cognito;
	}

	static AWSCognito.SyncResultObject Sync(AWSCognito cognito, string gameCenterId, AWSCognito.RemoteRecordsReceivedCallback remoteRecords = null, AWSCognito.ConflictCallback conflict = null, Action switching = null)
	{
		AWSCognito.SyncResultObject result = null;
		// The result callback is the last argument, and the wait below ends when it fires.
		cognito.Synchronize(new SyncRequestInfo { GameCenterPlayerId = gameCenterId }, () => (switching ?? delegate { })(), () => { },
			remoteRecords ?? (r => true), conflict ?? delegate { }, (r, acc) => result = r);
		Assert.True(PlayerLoop.RunUntil(() => result != null));
		return result;
	}

	[Fact]
	public void SynchronizeNeedsAPlayerIdAndNoSyncRunning()
	{
		var cognito = OwnCognito();
		// A request without a player id throws.
		Assert.Throws<InvalidOperationException>(() => Sync(cognito, null));
		// This sync is left running, so a second call throws while it is in progress.
		cognito.Synchronize(new SyncRequestInfo { FacebookUserId = "fb" }, () => { }, () => { }, r => true, delegate { }, delegate { });
		Assert.True(cognito.IsSyncInProgress);
		Assert.Throws<InvalidOperationException>(() => Sync(cognito, "G:1"));
	}

	[Fact]
	public void OnlyChangedKeysAreWrittenAndRemovedKeysRemoved()
	{
		var cognito = OwnCognito();
		var switches = 0;
		cognito.Values = new Dictionary<string, string> { { "a", "1" }, { "b", "2" } };
		Assert.Equal(AWSCognito.SyncResult.SuccessNoReloadNeeded, Sync(cognito, "G:1", switching: () => switches++).State);
		// The first sync with G:1 calls switching once, and the second sync with the same id does
		// not call it again.
		Assert.Equal(1, switches);

		cognito.Values = new Dictionary<string, string> { { "b", "3" }, { "c", "4" }, { "a", "1" } };
		// Only the last Values counts: a removed, b changed, c added, and the service ends with
		// exactly b and c.
		cognito.Values = new Dictionary<string, string> { { "b", "3" }, { "c", "4" } };
		Assert.Equal(AWSCognito.SyncResult.SuccessNoReloadNeeded, Sync(cognito, "G:1", switching: () => switches++).State);
		Assert.Equal(1, switches);
		Assert.Equal(new Dictionary<string, string> { { "b", "3" }, { "c", "4" } }, CognitoService.Records(cognito.IdentityId, Dataset));
	}

	[Fact]
	public void AnotherDevicesRecordsAreAppliedOnlyWhenTheCallbackAgrees()
	{
		var cognito = OwnCognito();
		cognito.Values = new Dictionary<string, string> { { "a", "1" } };
		Sync(cognito, "G:1");
		CognitoService.Put(cognito.IdentityId, Dataset, "a", "2");

		List<Amazon.CognitoSync.SyncManager.Record> received = null;
		// Returning false rejects the remote records, so the local value stays 1; the next sync,
		// whose default callback accepts them, applies 2 and asks for a reload.
		Assert.Equal(AWSCognito.SyncResult.SuccessNoReloadNeeded, Sync(cognito, "G:1", r => { received = r; return false; }).State);
		Assert.Equal("2", received.Single().Value);
		Assert.Equal("1", cognito.Values["a"]);
		Assert.Equal(AWSCognito.SyncResult.SuccessWithReloadNeeded, Sync(cognito, "G:1").State);
		Assert.Equal("2", cognito.Values["a"]);
	}

	[Fact]
	public void WithoutThePromptAConflictGoesToTheConflictCallback()
	{
		var cognito = OwnCognito();
		cognito.Values = new Dictionary<string, string> { { "a", "1" } };
		Sync(cognito, "G:1");
		CognitoService.Put(cognito.IdentityId, Dataset, "a", "2");
		// A local change after the remote one, with both made since the last sync, makes a
		// conflict on "a".
		cognito.Values = new Dictionary<string, string> { { "a", "3" } };

		List<SyncConflict> conflicts = null;
		var result = Sync(cognito, "G:1", conflict: (dataset, c) => { conflicts = c; dataset.Resolve(c.Select(x => x.ResolveWithLocalRecord()).ToList()); });
		Assert.Equal(AWSCognito.SyncResult.SuccessNoReloadNeeded, result.State);
		Assert.Equal(new[] { "3", "2" }, new[] { conflicts.Single().LocalRecord.Value, conflicts.Single().RemoteRecord.Value });
		Assert.Equal("3", CognitoService.Records(cognito.IdentityId, Dataset)["a"]);
	}

	[Fact]
	public void AResourceNotFoundIsRetriedOnceAndOtherFailuresFail()
	{
		var cognito = OwnCognito();
		Func<string, Exception> error = code => new Amazon.Runtime.AmazonServiceException(code, code);
		// A single ResourceNotFoundException is retried and the sync succeeds; two in a row fail.
		CognitoService.Failures.Enqueue(error("ResourceNotFoundException"));
		Assert.Equal(AWSCognito.SyncResult.SuccessNoReloadNeeded, Sync(cognito, "G:1").State);

		CognitoService.Failures.Enqueue(error("ResourceNotFoundException"));
		CognitoService.Failures.Enqueue(error("ResourceNotFoundException"));
		Assert.Equal(AWSCognito.SyncResult.Failed, Sync(cognito, "G:1").State);

		CognitoService.Failures.Enqueue(error("InternalErrorException"));
		// InternalErrorException fails without a retry, and the next sync, with no failure queued,
		// succeeds.
		Assert.Equal(AWSCognito.SyncResult.Failed, Sync(cognito, "G:1").State);
		Assert.Equal(AWSCognito.SyncResult.SuccessNoReloadNeeded, Sync(cognito, "G:1").State);
	}
}
