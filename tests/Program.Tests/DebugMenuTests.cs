/*
 * Drives the debug menu end to end. Each test boots a new game, accepts privacy, wins every
 * mission of the active set, loads the map through the scene switcher, and builds the menu on the
 * map's debug canvas. It then taps the menu's buttons by field name through Host.DebugDemo.
 * Finally it checks the effect on the stamina, mission, rank, buff and settings managers and on
 * the active scene.
 */
using System;
using System.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J17 (debug menu): the menu under the map's debug canvas, its commands on the real managers, and
/// the rules they rest on.
/// </summary>
public class DebugMenuTests
{
	/// <summary>
	/// Every mission of the active set is won before the map loads. The polling loop taps the first
	/// button of each showing menu so queued menus close, and it stops once MapLoader reports its
	/// unlockables finished.
	/// </summary>
	static DebugMenu ShowMenu()
	{
		NewStart.Run();
		NewStart.StartGame();
		PrivacyManager.Instance.Accept();
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		// Battle gets an empty builder so a switch to it has a scene to load.
		Host.MapScene.Register();
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			foreach (var m in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing))
			{
				m.GetComponentInChildren<Button>().onClick.Invoke();
			}
			return MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished;
		}));
		// The menu is built under the map controller's debug canvas and only then activated. One
		// 0.1 s frame runs before any tap.
		var menu = Host.DebugDemo.Build(MapController.Instance.CanvasDebug);
		menu.gameObject.SetActive(true);
		PlayerLoop.RunFrames(1, 0.1f);
		return menu;
	}

	[Fact]
	public void CheatsActOnTheManagers()
	{
		var menu = ShowMenu();
		int stars = MissionsStorage.Instance.GetTotalEarnedStars();
		int xp = RankStorage.Instance.XP;
		Host.DebugDemo.Tap(menu, "getStaminaButton");
		Host.DebugDemo.Tap(menu, "buttonAddStars");
		Host.DebugDemo.Tap(menu, "getExpButton");
		Host.DebugDemo.Tap(menu, "buttonAddBuff");
		// Stamina is checked as exactly 10, while stars and XP are checked as offsets of 100 and
		// 1000 from the values read before the taps.
		Assert.Equal(10, StaminaManager.Instance.Stamina);
		Assert.Equal(stars + 100, MissionsStorage.Instance.GetTotalEarnedStars());
		Assert.Equal(xp + 1000, RankStorage.Instance.XP);
		Assert.Equal(10, BuffManager.Instance.GetBuffCount(BuffManager.Type.EnhancedTeam));
		Assert.Contains("Stamina: 10", Host.DebugDemo.Field<TextV2>(menu, "cheatsInfoText").text);
		Host.DebugDemo.Tap(menu, "debugUpgradeUnitsButton");
		Assert.Single(MapController.Instance.CanvasHUD.GetComponentsInChildren<Assets.Scripts.UI.Common.UnitsUpgradePopup.Debug.DebugMenuUpgradeUnits>(true));
		// Takes back the ten EnhancedTeam buffs the tap added.
		BuffManager.Instance.AddBuffToStorage(BuffManager.Type.EnhancedTeam, -10);
	}

	[Fact]
	public void RemovalsStopAtZeroAndTogglesPersist()
	{
		var menu = ShowMenu();
		// Removals clamp at zero: stamina ends at 0, and a single tap leaves none of the four
		// EnergyDrink buffs.
		Host.DebugDemo.Tap(menu, "buttonRemoveStamina");
		Assert.Equal(0, StaminaManager.Instance.Stamina);
		BuffManager.Instance.AddBuffToStorage(BuffManager.Type.EnergyDrink, 4);
		Host.DebugDemo.Tap(menu, "buttonRemoveBuff");
		Assert.Equal(0, BuffManager.Instance.GetBuffCount(BuffManager.Type.EnergyDrink));

		// The toggle writes straight into the local save's DebugSimulation. It is set back to
		// false at once.
		Host.DebugDemo.Field<Toggle>(menu, "simulationToggle").isOn = true;
		Assert.True(Settings.Instance.LocalSave.DebugSimulation);
		Host.DebugDemo.Field<Toggle>(menu, "simulationToggle").isOn = false;

		// With "1.5" entered, the time scale read after the tap is still 1.
		Host.DebugDemo.Field<InputField>(menu, "timeScaleInput").text = "1.5";
		Host.DebugDemo.Tap(menu, "setTimeScaleButton");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void UnknownMissionIdStartsNothingAndTheExceptionButtonThrows()
	{
		var menu = ShowMenu();
		// An id with no mission behind it leaves the Map scene active. The exception button's
		// UnityException reaches the caller of Tap.
		Host.DebugDemo.Field<InputField>(menu, "startMissionInput").text = "999999";
		Host.DebugDemo.Tap(menu, "startMissionButton");
		Assert.Equal("Map", SceneManager.GetActiveScene().name);
		Assert.Throws<UnityException>(() => Host.DebugDemo.Tap(menu, "buttonException"));
	}
}
