// The weekly event (-- event): the config's event on a Wednesday of its Active days, the event
// server stand-in, the player signed in to Game Center, and WeeklyEventMenu with its bottom panel.
// The host taps the panel's start buttons and plays each event battle by taps as the campaign's.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Leaderboards;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class WeeklyEventDemo
	{
		/// <summary>Wednesday of event 153 (from Monday 2026-12-07), 84 h before it finishes.</summary>
		/// <summary>The panel's class is internal to the game's assembly.</summary>
		public static readonly Type PanelType = typeof(WeeklyEventMenu).Assembly.GetType("WeeklyEventBottomPanel");

		public static readonly DateTime Wednesday = new DateTime(2026, 12, 9, 12, 0, 0);

		public static int Run(Servers.ConfigServer configServer)
		{
			Console.WriteLine("== weekly event ==");
			// The config's date is set before Game is created, so the first load already sees the
			// Wednesday.
			configServer.Date = Wednesday;
			using (var server = new Servers.WeeklyEventServer())
			{
				server.MapHosts("weekly-event-api.example");
				var loaded = false;
				// Subscribed before Game is created, so a Loaded raised in its first frames is not
				// missed.
				ConfigAndDateLoader.Instance.Loaded += () => loaded = true;
				new GameObject("Game").AddComponent<Game>();
				Frames(() => loaded);
				var manager = WeeklyEventManager.Instance;
				Console.WriteLine("event " + manager.EventData.CurrentEventId + ": " + manager.EventData.EventState + " at " + ConfigAndDateLoader.Instance.NTPBasedDate.ToString("u"));
				// Another player's result is on the server already.
				server.Players["G:2000000001"] = new Servers.WeeklyEventServer.Player { Nick = "Rival", Attempt = 1, Best = 40, Total = 40 };

				Frames(() => SaveGame.SaveGameService.Instance.IsLoaded);
				PrivacyManager.Instance.Accept();
				foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
				{
					MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
				}
				LeaderboardService.Instance.AuthenticateWithUI(delegate { });
				MapScene.Register();
				BattleScene.Register();
				// The handlers are added before the first start, so every start, refusal and post
				// is printed.
				manager.StartEventBattleAuthorized += free => Console.WriteLine("start authorized, free: " + free);
				manager.StartEventBattleAuthorizeFail += () => Console.WriteLine("start refused");
				manager.ResultsSuccessfullySent += () => Console.WriteLine("results sent");
				manager.ResultsSendFail += () => Console.WriteLine("results not sent");
				manager.GiveRewardForParticipationInEvent += (position, kills) => Console.WriteLine("reward: position " + position + " of " + kills + " kills");
				var menu = OpenOnMap();
				Play(menu, "freeStartButton");
				menu = MenuOnMap();

				Console.WriteLine("-- the player started a try on another device: the server's attempt number is ahead, a start is refused (400: me again)");
				server.Players[LeaderboardService.Instance.PlayerId].Attempt++;
				Play(menu, "freeStartButton");
				Console.WriteLine("me: attempt " + manager.Me.Attempt + ", total " + manager.Me.Total);

				Console.WriteLine("-- the free tries (the second one's post failed by the server: 500), then the paid retry (" + Text(Panel(menu), "paidStartButtonCostNameplate").GetComponent<TextV2>().text + " coins): refused by the server once (a try from another device again), then until the coins are short");
				var buttons = new[] { "freeStartButton", "freeStartButton", "paidStartButton", "paidStartButton", "paidStartButton" };
				for (var i = 0; i < buttons.Length; i++)
				{
					var button = buttons[i];
					// Set before the second free try, so the post at the end of that battle meets
					// the 500.
					if (i == 1) server.Failures["post"] = 500;
					// Raising the server's attempt before the first paid try makes that start be
					// refused.
					if (i == 2) server.Players[LeaderboardService.Instance.PlayerId].Attempt++;
					var coins = MoneyManager.Instance.Coins;
					var played = Play(menu, button);
					Console.WriteLine("  " + button + " with coins " + coins + ": " + (played ? "played" : "not started") + ", coins now " + MoneyManager.Instance.Coins + ", starts sent " + server.Commands.Count(c => c == "start"));
					// Only a played battle leads back through the map, so only then is the menu
					// looked up again.
					if (played)
					{
						menu = MenuOnMap();
					}
				}

				Console.WriteLine("-- the event finishes; the menu shows again");
				// Hidden first, because MenuOnMap keeps a WeeklyEventMenu that is still showing,
				// and the old one would then pass as shown by the map.
				menu.Hide();
				// One frame adds 86 h (309600 s) at once, more than the 84 h the Wednesday leaves,
				// so the event finishes.
				PlayerLoop.RunFrame(86 * 3600f);
				Console.WriteLine("event " + manager.EventData.CurrentEventId + ": " + manager.EventData.EventState + ", reward pending: " + manager.NeedShowRewardMenu);
				menu = OpenOnMap();
				Console.WriteLine("reward pending: " + manager.NeedShowRewardMenu + "; server's commands: " + string.Join(" ", server.Commands));
				Console.WriteLine("player's " + Program.Wallet());

				Console.WriteLine("-- the server fails the top list (500)");
				server.Failures["top"] = 500;
				PlayerLoop.RunFrame(120f);
				manager.RequestLeaderBoardInfo();
				Frames(() => manager.AllCommandsExecuted);
				var alert = IOSDevice.AlertMessage();
				Console.WriteLine("alert: " + alert);
				IOSDevice.TapAlertButton(true);
			}
			PlayerLoop.SendApplicationQuit();
			return 0;
		}

		/// <summary>
		/// The panel's start button tapped: the event battle loads and is played by taps as the
		/// campaign's; its end posts the kills, and the game goes back to the map, which shows the menu.
		/// </summary>
		static bool Play(WeeklyEventMenu menu, string button)
		{
			Text(Panel(menu), button).GetComponent<Button>().onClick.Invoke();
			Frames(() => WeeklyEventManager.Instance.AllCommandsExecuted);
			// Waits up to 300 frames. Only a missing GameController counts as not started; one not
			// yet in Battle by then is played anyway.
			Frames(() => GameController.Instance != null && GameController.Instance.BattleState == GameController.BattleStateEnum.Battle, 300);
			var controller = GameController.Instance;
			if (controller == null)
			{
				return false;
			}
			Console.WriteLine("battle: mission " + GameController.Settings.Mission.Id + ", event " + GameController.Settings.Mission.IsEvent);
			Program.Battle(true);
			Console.WriteLine("zombies killed: " + controller.MenuManager.ZombiesCounter.ZombiesKilled);
			Frames(() => WeeklyEventManager.Instance.AllCommandsExecuted);
			foreach (var player in WeeklyEventManager.Instance.Top) Console.WriteLine("  top: " + player.Nick + " " + player.Score + " (best " + player.Best + ")");
			Func<bool> menuShown = () => MapLoader.Instance != null && MenuManager.Instance.GetMenu<WeeklyEventMenu>().IsShowing;
			Frames(menuShown);
			Program.TapAlert();
			Console.WriteLine("back on the map: " + (MapLoader.Instance != null) + ", WeeklyEventMenu shown by the map " + menuShown());
			return true;
		}

		static Component Panel(WeeklyEventMenu menu)
		{
			// The panel is the menu's first child, as Menu builds it.
			return menu.transform.GetChild(0).GetComponent(PanelType);
		}

		/// <summary>
		/// The map loaded, then WeeklyEventMenu presented through MenuManager.
		/// </summary>
		static WeeklyEventMenu OpenOnMap()
		{
			SceneSwitcher.Instance.LoadScene(MapScene.Name, null, false);
			return MenuOnMap();
		}

		/// <summary>
		/// The map shows (its other menus tapped away) with WeeklyEventMenu: the one it shows, else
		/// one presented through MenuManager.
		/// </summary>
		static WeeklyEventMenu MenuOnMap()
		{
			Frames(() =>
			{
				// Each frame taps the first Button of every other menu that shows, until
				// Program.MapShows holds.
				foreach (var shown in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing && !(m is WeeklyEventMenu)))
				{
					shown.GetComponentInChildren<Button>().onClick.Invoke();
				}
				return Program.MapShows;
			});
			var menu = MenuManager.Instance.GetMenu<WeeklyEventMenu>().IsShowing ? MenuManager.Instance.GetMenu<WeeklyEventMenu>() : MenuManager.Instance.Present<WeeklyEventMenu>();
			Frames(() => WeeklyEventManager.Instance.AllCommandsExecuted);
			PlayerLoop.RunFrame(1f);
			Print(Panel(menu));
			return menu;
		}

		static void Frames(Func<bool> done, int frames = 3000)
		{
			// At 1/30 s a frame, the 3000-frame default is 100 s of game time, and the 2 ms sleeps
			// make it at least 6 s of real time. At the limit it returns without notice.
			for (var frame = 0; frame < frames && !done(); frame++)
			{
				PlayerLoop.RunFrame(1f / 30f);
				Thread.Sleep(2);
			}
		}

		static void Print(Component panel)
		{
			Console.WriteLine("panel: " + Text(panel, "eventTimerText").GetComponent<Text>().text + " | " + Text(panel, "freeStartButtonPlaceHolder").GetComponent<Text>().text + " | " + Text(panel, "totalSurvivorsText").GetComponent<Text>().text + " " + Text(panel, "totalSurvivorsNumber").GetComponent<Text>().text + " | start section " + Text(panel, "startButtonSwitcher").GetComponent<SectionSelector>().ActiveSectionIndex + ", inactive " + Text(panel, "inactivePanel").gameObject.activeSelf);
		}

		/// <summary>The component a serialized field of the panel refers to.</summary>
		public static Component Text(Component panel, string field)
		{
			// A field name the panel lacks gives null from GetField, and then a
			// NullReferenceException.
			return (Component)PanelType.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
		}

		/// <summary>
		/// The menu as its prefab holds it (inactive): the bottom panel with an object a serialized
		/// field, each switch with two sections.
		/// </summary>
		public static WeeklyEventMenu Menu(GameObject holder)
		{
			var menuObject = new GameObject("WeeklyEventMenu");
			// Inactive from the start, so Awake of the components added below waits until the menu
			// is activated, by which time every field is filled.
			menuObject.SetActive(false);
			menuObject.transform.SetParent(holder.transform, false);
			var panelObject = new GameObject("WeeklyEventBottomPanel");
			panelObject.SetActive(false);
			panelObject.transform.SetParent(menuObject.transform, false);
			var panel = panelObject.AddComponent(PanelType);
			foreach (var field in PanelType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (!typeof(Component).IsAssignableFrom(field.FieldType))
				{
					continue;
				}
				var child = new GameObject(field.Name);
				child.transform.SetParent(panelObject.transform, false);
				if (field.FieldType == typeof(SectionSelector))
				{
					new GameObject("Section0").transform.SetParent(child.transform, false);
					new GameObject("Section1").transform.SetParent(child.transform, false);
				}
				if (field.FieldType == typeof(CostNameplate))
				{
					// The TextV2 that the cost is read from sits on the nameplate's own object.
					child.AddComponent<TextV2>();
				}
				field.SetValue(panel, field.FieldType == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.AddComponent(field.FieldType));
			}
			// Only the panel's own flag is set; the menu object stays inactive, so nothing awakes
			// yet.
			panelObject.SetActive(true);
			var menu = menuObject.AddComponent<WeeklyEventMenu>();
			// bottomPanel is private, so it is set by reflection before the menu's Awake can run.
			typeof(WeeklyEventMenu).GetField("bottomPanel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, panel);
			return menu;
		}
	}
}
