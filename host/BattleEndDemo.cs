// The battle's end from the host: the victory menu of a won campaign battle (Continue back to the
// map), the pause menu opened by the back key (resume, the retry's cost, its fuel's or ad's retry, exit to the map), and an ad
// break, then one with no ad ready. The host taps as the player; on an Android device the back key pauses the battle.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class BattleEndDemo
	{
		/// <summary>
		/// After the battle: a won one's victory menu, read and continued; a lost one's record, and the
		/// map it went back to.
		/// </summary>
		public static void AfterBattle()
		{
			var mission = GameController.Settings.Mission;
			if (MissionsStorage.Instance.LastMissionResult != MissionsStorage.MissionResult.Win)
			{
				PlayerLoop.RunUntil(() => MapController.Instance != null, 30 * 10);
				Console.WriteLine("mission " + mission.Id + ": " + MissionsStorage.Instance.LastMissionResult + " recorded, attempts " + MissionsStorage.Instance.GetMissionData(mission.Id).Attempts + ", wins " + MissionsStorage.Instance.GetMissionData(mission.Id).Wins + "; map loaded: " + (MapController.Instance != null) + ", battle gone: " + (GameController.Instance == null));
				return;
			}
			Console.WriteLine("== victory ==");
			var menu = UnityEngine.Object.FindObjectOfType<VictoryMenu>();
			if (menu == null)
			{
				// The win's record threw (e.g. Android: the game's analytics has no store), so no menu came.
				var thrown = PlayerLoop.LoggedExceptions.Last();
				Console.WriteLine("no victory menu: " + thrown.TargetSite.DeclaringType.Name + "." + thrown.TargetSite.Name + " threw " + thrown.Message);
				return;
			}
			var ok = menu.GetComponentsInChildren<Button>(true).Single(b => b.name == "ButtonOk");
			PlayerLoop.RunUntil(() => ok.gameObject.activeInHierarchy, 30 * 10);
			var data = MissionsStorage.Instance.GetMissionData(mission.Id);
			Console.WriteLine("VictoryMenu: " + string.Join(" | ", menu.GetComponentsInChildren<TextV2>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text)));
			Console.WriteLine("stars shown: " + menu.GetComponentsInChildren<Transform>(true).Count(t => t.name.StartsWith("Star") && t.gameObject.activeSelf) + " (mission's stars " + data.Stars + ", wins " + data.Wins + ")");
			Console.WriteLine("mission reward (" + (data.Wins == 1 ? "first" : "later") + " win): " + mission.GetReward(data.Wins == 1).Currencies[InGameCurrencies.Coins] + " coins; item indices kept for the map: " + string.Join(" ", MissionsStorage.Instance.ItemIndicesToGiveAfterMission));
			Console.WriteLine("Continue tapped");
			var mapLoaded = false;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => mapLoaded |= scene.name == MapScene.Name;
			ok.onClick.Invoke();
			PlayerLoop.RunUntil(() => mapLoaded && MapController.Instance != null, 30 * 10);
			Console.WriteLine("map loaded: " + (MapController.Instance != null) + "; mission " + mission.Id + " wins " + MissionsStorage.Instance.GetMissionData(mission.Id).Wins + ", last result " + MissionsStorage.Instance.LastMissionResult);
			PlayerLoop.RunUntil(() => MissionsStorage.Instance.MissionIdToGiveReward == 0, 30 * 10);
			Console.WriteLine("the map gave the reward: " + Program.Wallet() + ", xp " + RankStorage.Instance.XP + ", rank " + RankStorage.Instance.PlayerLevel);
			AdBreak();
		}

		/// <summary>
		/// The battle paused by the back key a few seconds in: resumed, paused again, the retry's
		/// cost read, the fuel's retry tapped when the fuel pays it, else the ad's retry with no ad
		/// ready, then with an ad (the battle starts again), then exit to the map.
		/// </summary>
		public static void Pause()
		{
			Console.WriteLine("== pause ==");
			PlayerLoop.RunFrames(30 * 5, 1f / 30f);
			var controller = GameController.Instance;
			var mission = GameController.Settings.Mission;
			var menu = Back();
			var time = Time.time;
			PlayerLoop.RunFrames(30 * 2, 1f / 30f);
			Console.WriteLine("PauseMenu: " + string.Join(" | ", menu.GetComponentsInChildren<TextV2>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text)));
			Console.WriteLine("paused: " + controller.IsBattlePaused + ", fps " + Application.targetFrameRate + ", battle time " + time.ToString("0.0") + " s -> " + Time.time.ToString("0.0") + " s after 2 s");
			var retry = menu.GetComponentInChildren<RetryStaminaButton>(true);
			Console.WriteLine("retry: fuel " + StaminaManager.Instance.Stamina + ", cost " + retry.GetComponentInChildren<TextV2>().text + ", payable " + retry.Button.interactable + "; retry for an ad offered " + menu.GetComponentInChildren<RetryVideoButton>(true).gameObject.activeSelf);
			Tap(menu, "buttonResume");
			PlayerLoop.RunFrames(30, 1f / 30f);
			Console.WriteLine("resumed: paused " + controller.IsBattlePaused + ", menu showing " + menu.IsShowing + ", battle time " + Time.time.ToString("0.0") + " s");
			Console.WriteLine("common sounds played: " + string.Join(", ", Program.Played(UnityEngine.Object.FindObjectOfType<SoundsCommon>())));
			menu = Back();
			if (retry.Button.interactable)
			{
				// The fuel pays the retry: the player taps it.
				Console.WriteLine("fuel's retry tapped");
				retry.Button.onClick.Invoke();
				PlayerLoop.RunUntil(() => GameController.Instance != null && GameController.Instance != controller, 30 * 5);
				Console.WriteLine("battle started again " + (GameController.Instance != controller) + ", fuel " + StaminaManager.Instance.Stamina);
			}
			else
			{
				// The fuel is short for the retry: its ad's retry, first with no ad ready, then with an ad shown to its end.
				var placements = UnityAdsSdk.Placements;
				foreach (var adReady in new[] { false, true })
				{
					UnityAdsSdk.Placements = adReady ? placements : new string[0];
					Console.WriteLine("ad's retry tapped");
					menu.GetComponentInChildren<RetryVideoButton>().Button.onClick.Invoke();
					PlayerLoop.RunUntil(() => GameController.Instance != null && GameController.Instance != controller, 30 * 5);
					Console.WriteLine((adReady ? "ad shown to its end" : "no ad ready") + ": battle started again " + (GameController.Instance != controller) + ", pause menu showing " + (menu != null && menu.IsShowing) + ", fuel " + StaminaManager.Instance.Stamina);
				}
			}
			PlayerLoop.RunFrames(30, 1f / 30f);
			menu = Back();
			var mapLoaded = false;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => mapLoaded |= scene.name == MapScene.Name;
			Tap(menu, "buttonMenu");
			PlayerLoop.RunUntil(() => mapLoaded && MapController.Instance != null, 30 * 10);
			var data = MissionsStorage.Instance.GetMissionData(mission.Id);
			Console.WriteLine("exit: map loaded " + (MapController.Instance != null) + "; mission " + mission.Id + " " + MissionsStorage.Instance.LastMissionResult + " recorded, attempts " + data.Attempts + ", wins " + data.Wins);
		}

		/// <summary>
		/// An ad break: its menu, on its own object, shows the ad and closes when the ad ends.
		/// </summary>
		static void AdBreak()
		{
			Console.WriteLine("== ad break ==");
			var go = new GameObject("AdBreakMenu");
			go.SetActive(false);
			var text = go.AddComponent<TextV2>();
			typeof(AdBreakMenu).GetField("text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(go.AddComponent<AdBreakMenu>(), text);
			go.SetActive(true);
			var menu = go.GetComponent<AdBreakMenu>();
			var closed = false;
			menu.MenuClosed += () => closed = true;
			AdBreakManager.Instance.AdFinished += () => Console.WriteLine(Time.unscaledTime.ToString("0.0") + " s: ad finished");
			foreach (var adReady in new[] { true, false })
			{
				// The second time the ads SDK has no ad to show: the break closes without one.
				if (!adReady) UnityAdsSdk.Placements = new string[0];
				closed = false;
				var start = Time.unscaledTime;
				menu.ShowMenu();
				PlayerLoop.RunUntil(() => closed, 30 * 5);
				Console.WriteLine((adReady ? "ad break: '" + text.text + "', closed " : "no ad ready: ad break closed ") + closed + " after " + (Time.unscaledTime - start).ToString("0.0") + " s");
			}
			UnityEngine.Object.Destroy(go);
		}

		/// <summary>
		/// The back key, as an Android device has it.
		/// </summary>
		static PauseMenu Back()
		{
			var platform = StandInSettings.Platform;
			StandInSettings.Platform = RuntimePlatform.Android;
			Input.PressKey(KeyCode.Escape);
			PlayerLoop.RunFrames(2, 1f / 30f);
			StandInSettings.Platform = platform;
			var menu = UnityEngine.Object.FindObjectOfType<PauseMenu>();
			Console.WriteLine("back key: PauseMenu showing " + (menu != null && menu.IsShowing));
			return menu;
		}

		static void Tap(PauseMenu menu, string button)
		{
			Console.WriteLine(button + " tapped");
			menu.GetComponentsInChildren<Button>().Single(b => b.name == button).onClick.Invoke();
		}
	}
}
