/*
 * Runs the map scene through the game's boot, save and scene switching. Each test boots NewStart,
 * possibly on an existing folder, loads Map through SceneSwitcher, and checks logs, menus, tiles
 * and the active scene. The helpers reboot on the same folder to act as an app restart, tap every
 * queued menu until MapLoader finishes its unlockables, and edit the saved JSON directly. A
 * disposable log hook collects messages only while its using block runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
	[Fact]
	public void J1_AFreshStartAsksForPrivacyThenLoadsTheFirstBattle()
	{
		Boot();
		var battles = new List<string>();
		// Battle loads are seen through log lines starting with MapController.LoadBattle,
		// collected only inside this using block.
		using (Logged(m => { if (m.StartsWith("MapController.LoadBattle")) battles.Add(m); }))
		{
			LoadMap();
			// With privacy undefined the map stops at PrivacyAcceptMenu, and sixty more frames
			// pass without a battle.
			Assert.True(PlayerLoop.RunUntil(() => Showing<PrivacyAcceptMenu>()));
			Assert.Contains(UnityEngine.Object.FindObjectOfType<AudioSource>().PlayedClips, c => c.name == "MenuMusic");

			PlayerLoop.RunFrames(60);
			Assert.Empty(battles);
			Assert.Equal(PrivacyManager.State.Undefined, PrivacyManager.Instance.PrivacyState);

			var closed = 0;
			// Accepting closes the only menu, so AllMenusClosed fires once. The first run then
			// loads mission 1's battle.
			MenuManager.Instance.AllMenusClosed += () => closed++;
			Tap<PrivacyAcceptMenu>();
			Assert.Equal(PrivacyManager.State.Accepted, PrivacyManager.Instance.PrivacyState);
			Assert.Equal(1, closed);
			Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Battle"));
			Assert.Equal(new[] { "MapController.LoadBattle: mission 1" }, battles);
		}
	}

	[Fact]
	public void J1_APlayedSaveShowsTheMapWithItsQueuedMenusInOrder()
	{
		var folder = Boot();
		PrivacyManager.Instance.Accept();
		foreach (var id in new[] { 1, 2, 3 })
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		// Xp for level 3 (rank_levelsXp: 100 200 ...), as the battles' rewards would have given it.
		SetSaved(folder, "RankStorage.xp", 350);

		// Rebooting on the same folder reads the edited save, as a restart would.
		Boot(folder);
		var menus = LoadMapAndTapMenus();
		// Three wins open PVP: its menu tells the player to collect units for it.
		Assert.Equal(new[] { "RankGainedMenu", "RankGainedMenu", "SetCompletedMenu", "PVPAvailableMenu" }, menus);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
		Assert.False(RankStorage.Instance.NeedTakeReward);

		// Another restart on the same save presents no menus, so each queued menu was shown only
		// once.
		Boot(folder);
		Assert.Empty(LoadMapAndTapMenus());
	}

	[Fact]
	public void J4_AClickableTileLoadsItsMissionsBattleAfterARestartAndOthersAndStarLockedOnesDoNothing()
	{
		var folder = Boot();
		PrivacyManager.Instance.Accept();
		MissionsStorage.Instance.AddMissionWin(1, 1, 100);

		Boot(folder);
		var battles = new List<string>();
		using (Logged(m => { if (m.StartsWith("MapController.LoadBattle")) battles.Add(m); }))
		{
			// Mission 2 needs 2 stars (unlock_stars): with 1 earned its tile is locked.
			LoadMapAndTapMenus();
			// Tiles are the Map's buttons in mission order; only mission 1's tile is interactable.
			var tiles = UnityEngine.Object.FindObjectOfType<Map>().Tiles.GetComponentsInChildren<Button>();
			Assert.Equal(new[] { "1", "2", "3" }, tiles.Select(t => t.GetComponentInChildren<TextV2>().text));
			Assert.Equal(new[] { true, false, false }, tiles.Select(t => t.interactable));
			// Tapping the locked tiles for missions 3 and 2 logs no LoadBattle within two frames.
			tiles[2].onClick.Invoke();
			tiles[1].onClick.Invoke();
			PlayerLoop.RunFrames(2);
			Assert.Empty(battles);

			// A 2-star win of mission 1 meets mission 2's need, and the restart makes the map read
			// it.
			MissionsStorage.Instance.AddMissionWin(1, 2, 100);
			Boot(folder);
			LoadMapAndTapMenus();
			tiles = UnityEngine.Object.FindObjectOfType<Map>().Tiles.GetComponentsInChildren<Button>();
			Assert.True(tiles[1].interactable);
			tiles[1].onClick.Invoke();
			Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Battle"));
		}
		Assert.Equal(new[] { "MapController.LoadBattle: mission 2" }, battles);
	}

	[Fact]
	public void J21_WithSoundOffTheMapAndItsWarningsPlayNoSound()
	{
		// Runs the same map twice, with sound on and then off. Sound is set after boot and before
		// the map loads.
		foreach (var soundOn in new[] { true, false })
		{
			Boot();
			PrivacyManager.Instance.Accept();
			MissionsStorage.Instance.AddMissionWin(1, 1, 100);
			Settings.Instance.LocalSave.IsSoundOn = soundOn;
			LoadMapAndTapMenus();
			WarningMessageManager.Instance.ShowMessage("warning");
			var played = UnityEngine.Object.FindObjectOfType<SoundsCommon>().GetComponents<AudioSource>().SelectMany(a => a.PlayedClips).Select(c => c.name);
			// With sound on, SoundsCommon's sources played exactly the enter-map sound and then
			// the warning sound. With sound off they played nothing.
			Assert.Equal(soundOn ? new[] { "soundEnterMap", "soundWarningMessage" } : new string[0], played);
		}
	}

	[Fact]
	public void MapLoaderStartThrowsUnlessTheConfigIsLoaded()
	{
		NewStart.Run();
		// Only a Game object is added, without StartGame. MapLoader's start logs the config
		// exception and never finishes its unlockables.
		new GameObject("Game").AddComponent<Game>();
		Host.MapScene.Register();
		SceneManager.LoadNow("Map");
		// One zero-length frame is enough for the exception to be logged.
		PlayerLoop.RunFrame(0f);
		Assert.Contains(PlayerLoop.LoggedExceptions, e => e is UnityException && e.Message == "config is not loaded");
		Assert.False(MapLoader.Instance.IsShowUnlockablesFinished);
	}

	[Fact]
	public void OutsideProductionTheDebugMissionIsLoadedInsteadOfTheFirst()
	{
		Boot();
		PrivacyManager.Instance.Accept();
		// LastDebugMissionToStartId replaces mission 1 as the first battle outside production.
		Settings.Instance.LocalSave.LastDebugMissionToStartId = 2;
		var battles = new List<string>();
		using (Logged(m => { if (m.StartsWith("MapController.LoadBattle")) battles.Add(m); }))
		{
			LoadMap();
			Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Battle"));
		}
		Assert.Equal(new[] { "MapController.LoadBattle: mission 2" }, battles);
	}

	[Fact]
	public void OnlyTheFirstMapOfARunLoadsABattle()
	{
		Boot();
		PrivacyManager.Instance.Accept();
		LoadMap();
		Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Battle"));

		// Returning to the map in the same run starts no battle, and IsFirstStart is false.
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		Assert.True(PlayerLoop.RunUntil(() => MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished));
		Assert.False(MapController.Instance.IsFirstStart);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheAcceptedPrivacyStateIsKeptOnTheDevice()
	{
		var folder = NewStart.Run();
		var accepted = 0;
		PrivacyManager.Instance.Accepted += () => accepted++;
		PrivacyManager.Instance.Accept();
		Assert.Equal(1, accepted);

		// The choice survives a restart on the same folder but not a new start with a fresh
		// folder.
		NewStart.Run(folder);
		Assert.Equal(PrivacyManager.State.Accepted, PrivacyManager.Instance.PrivacyState);
		NewStart.Run();
		Assert.Equal(PrivacyManager.State.Undefined, PrivacyManager.Instance.PrivacyState);
	}

	[Fact]
	public void TheSceneSwitcherKeepsTheShownSceneUnlessAReloadIsAllowed()
	{
		Boot();
		PrivacyManager.Instance.Accept();
		MissionsStorage.Instance.AddMissionWin(1, 1, 100);
		var loaded = 0;
		// The callback counts the scene switches that completed.
		LoadMap(() => loaded++);
		PlayerLoop.RunFrames(2);
		var controller = MapController.Instance;

		// Asking for the shown scene without reload does nothing: the callback isn't called and
		// the same MapController stays.
		SceneSwitcher.Instance.LoadScene("Map", () => loaded++, false);
		PlayerLoop.RunFrames(2);
		Assert.Equal(1, loaded);
		Assert.Same(controller, MapController.Instance);

		// With reload allowed the scene is rebuilt, giving a new MapController and a second
		// callback.
		SceneSwitcher.Instance.LoadScene("Map", () => loaded++, true);
		PlayerLoop.RunFrames(2);
		Assert.Equal(2, loaded);
		Assert.NotSame(controller, MapController.Instance);
	}

	/// <summary>
	/// A new start that has booted and loaded its save.
	/// </summary>
	static string Boot(string folder = null)
	{
		folder = NewStart.Run(folder);
		NewStart.StartGame();
		Assert.True(SaveGameService.Instance.LoadUserData());
		return folder;
	}

	/// <summary>
	/// The boot scene's next scene, through the game's scene switching; the battle scene's builder
	/// only stands for it.
	/// </summary>
	static void LoadMap(Action onLoaded = null)
	{
		Host.MapScene.Register();
		// Battle gets an empty builder, so switching to it changes the active scene's name without
		// building a battle.
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", onLoaded, false);
	}

	/// <summary>
	/// Loads the map and taps each menu it presents until the map is shown; the menus' names in the
	/// order they came.
	/// </summary>
	static List<string> LoadMapAndTapMenus()
	{
		LoadMap();
		var menus = new List<string>();
		// Each frame, taps the first button of every showing CommonMenu and records its type name.
		// The loop ends once MapLoader exists and has finished showing unlockables.
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			foreach (var menu in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing))
			{
				menus.Add(menu.GetType().Name);
				menu.GetComponentInChildren<Button>().onClick.Invoke();
			}
			return MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished;
		}));
		return menus;
	}

	static bool Showing<T>() where T : CommonMenu
	{
		// False until a MenuManager exists, so it can be polled while the scene loads.
		return MenuManager.Instance != null && MenuManager.Instance.GetMenu<T>().IsShowing;
	}

	static void Tap<T>() where T : CommonMenu
	{
		MenuManager.Instance.GetMenu<T>().GetComponentInChildren<Button>().onClick.Invoke();
	}

	static void SetSaved(string folder, string key, int value)
	{
		var path = Path.Combine(folder, "SaveServer.json");
		var save = JObject.Parse(File.ReadAllText(path));
		// Sets the key at the JSON root and rewrites the whole file.
		save[key] = value;
		File.WriteAllText(path, save.ToString());
	}

	static IDisposable Logged(Action<string> onMessage)
	{
		// Only the message text reaches the handler; the stack trace and log type are dropped.
		Application.LogCallback callback = (condition, stackTrace, type) => onMessage(condition);
		Application.logMessageReceived += callback;
		return new Unsubscribe(() => Application.logMessageReceived -= callback);
	}

	/// <summary>
	/// Runs its action on Dispose, so a using block removes the log callback when it ends.
	/// </summary>
	sealed class Unsubscribe : IDisposable
	{
		readonly Action action;

		public Unsubscribe(Action action) { this.action = action; }

		public void Dispose() { action(); }
	}
}
