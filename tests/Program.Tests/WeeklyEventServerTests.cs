/*
 * Tests for the weekly event client against a local event server that scripts players, failures
 * and the commands it receives. Start builds a game on a Wednesday, can sign the player in,
 * records the manager's events as strings in the order they fire, and builds the menu and its
 * bottom panel outside the map. Requests run asynchronously, so every action is followed by Wait,
 * which pumps frames until the manager has no commands left. Time is moved forward with long
 * single frames to finish events and reach the server's midnight. The assertions check event
 * strings, panel texts, alerts and the server's command list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Leaderboards;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J11: the weekly event against the event server stand-in: WeeklyEventMenu with its bottom panel
/// (built as host/WeeklyEventDemo builds it) on a Wednesday of the config's event 113, the player
/// signed in to Game Center.
/// </summary>
public class WeeklyEventServerTests : IDisposable
{
	/// <summary>
	/// Wednesday noon: 3 days 11 hours before the event ends, and 12 hours before the server's
	/// midnight.
	/// </summary>
	static readonly DateTime Wednesday = new DateTime(2026, 3, 4, 12, 0, 0);

	readonly Servers.WeeklyEventServer server = new Servers.WeeklyEventServer();
	WeeklyEventManager manager;
	WeeklyEventMenu menu;
	Component panel;
	readonly List<string> events = new List<string>();

	public WeeklyEventServerTests()
	{
		// Sends the event API's host name to this local server.
		server.MapHosts("weekly-event-api.example");
	}

	public void Dispose()
	{
		// xUnit calls Dispose after each test, which shuts the server down.
		server.Dispose();
	}

	void Start(bool signIn = true)
	{
		NewStart.Run();
		// Dismisses every alert left from the start, until none is showing.
		while (IOSDevice.TapAlertButton(true))
		{
		}
		NewStart.StartGame(Wednesday);
		manager = WeeklyEventManager.Instance;
		if (signIn)
		{
			LeaderboardService.Instance.AuthenticateWithUI(delegate { });
		}
		Listen();
		// The menu stands outside the map here: a kept MapController leads a start to a battle
		// scene that only stands for it.
		var map = new GameObject("Map");
		// The map object and the menus survive scene loads, and the empty Battle builder lets a
		// start load a scene without a real battle.
		UnityEngine.Object.DontDestroyOnLoad(map);
		map.AddComponent<MapController>();
		SceneManager.RegisterBuilder("Battle", () => { });
		var holder = new GameObject("Menus");
		UnityEngine.Object.DontDestroyOnLoad(holder);
		menu = Host.WeeklyEventDemo.Menu(holder);
		panel = menu.transform.GetChild(0).GetComponent(Host.WeeklyEventDemo.PanelType);
	}

	void Listen()
	{
		// Each event is recorded as text, so a test can compare the order and the arguments.
		manager.StartEventBattleAuthorized += free => events.Add("authorized " + free);
		manager.StartEventBattleAuthorizeFail += () => events.Add("refused");
		manager.ResultsSuccessfullySent += () => events.Add("sent");
		manager.ResultsSendFail += () => events.Add("not sent");
		manager.GiveRewardForParticipationInEvent += (position, kills) => events.Add("reward " + position + " " + kills);
	}

	void Show()
	{
		menu.gameObject.SetActive(true);
		menu.Show();
		Wait();
	}

	void Wait()
	{
		// Pumps up to 2000 frames, sleeping 2 ms between them so server replies can arrive, and
		// fails if commands are still pending after that.
		for (var frame = 0; frame < 2000 && !manager.AllCommandsExecuted; frame++)
		{
			PlayerLoop.RunFrame(0f);
			Thread.Sleep(2);
		}
		Assert.True(manager.AllCommandsExecuted);
	}

	void TapStart()
	{
		((Button)Host.WeeklyEventDemo.Text(panel, "freeStartButton")).onClick.Invoke();
		Wait();
	}

	string Text(string field)
	{
		return ((Text)Host.WeeklyEventDemo.Text(panel, field)).text;
	}

	string Alert()
	{
		// Reads the current alert and taps its button, so the next alert can be read on its own.
		var message = IOSDevice.AlertMessage();
		IOSDevice.TapAlertButton(true);
		return message;
	}

	/// <summary>
	/// J11 on the map: WeeklyEventMenu presented through MenuManager, its start leads to the config's
	/// event mission, the zombies killed there are posted at the battle's end and the top list comes
	/// back; then the map loads with the menu again.
	/// </summary>
	[Fact]
	public void J11_TheEventsBattleFromTheMapPostsTheZombiesKilledAndTheTopListComesBack()
	{
		// A rival whose best and total are 40 kills.
		server.Players["G:2000000001"] = new Servers.WeeklyEventServer.Player { Nick = "Rival", Attempt = 1, Best = 40, Total = 40 };
		NewStart.Run();
		while (IOSDevice.TapAlertButton(true))
		{
		}
		NewStart.StartGame(Wednesday);
		Assert.True(PlayerLoop.RunUntil(() => SaveGame.SaveGameService.Instance.IsLoaded));
		manager = WeeklyEventManager.Instance;
		PrivacyManager.Instance.Accept();
		// Wins every mission of the active set so the map has no locked content in the way.
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		LeaderboardService.Instance.AuthenticateWithUI(delegate { });
		Listen();
		Host.MapScene.Register();
		Host.BattleScene.Register();
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		// Taps the first button of every menu showing until the map has finished showing its
		// unlockables.
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			foreach (var shown in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing))
			{
				shown.GetComponentInChildren<Button>().onClick.Invoke();
			}
			return MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished;
		}));
		menu = MenuManager.Instance.Present<WeeklyEventMenu>();
		panel = menu.transform.GetChild(0).GetComponent(Host.WeeklyEventDemo.PanelType);
		Wait();
		PlayerLoop.RunFrame(1f);
		// Only the prefix is checked, because the countdown after it depends on the time of day.
		Assert.StartsWith("Free tries: 3/3 ", Text("freeStartButtonPlaceHolder"));

		TapStart();
		Assert.True(PlayerLoop.RunUntil(() => GameController.Instance != null && GameController.Instance.BattleState == GameController.BattleStateEnum.Battle));
		var controller = GameController.Instance;
		// The start leads to the event's mission, 195.
		Assert.Equal(195, GameController.Settings.Mission.Id);
		// The start wave's three zombies fall; then the bus.
		foreach (var zombie in controller.UnitRegister.Units.OfType<CommonUnitBehaviour>().Where(u => u.Team == UnitTeam.Right).ToList())
		{
			// Kills the three zombies of the opening wave. Once the counter reads 3, destroying
			// the bus ends the battle and the kills are posted.
			zombie.Attacked(null, 100000, DamageType.Range, 1, new AttackOptions());
		}
		Assert.True(PlayerLoop.RunUntil(() => controller.MenuManager.ZombiesCounter.ZombiesKilled == 3));
		controller.HumanBase.Attacked(null, 100000, DamageType.Range, 1, new AttackOptions());
		PlayerLoop.RunFrames(1);
		Wait();
		Assert.Equal(new[] { "authorized True", "sent" }, events);
		// The rival's 40 puts it first and the player's 3 second. Global kills add up to 40 + 3 =
		// 43.
		Assert.Equal(new[] { "Rival 40", "StubPlayer1 3" }, manager.Top.Select(p => p.Nick + " " + p.Score));
		Assert.Equal(2, manager.CurrentPlayerTopPosition);
		Assert.Equal(43, manager.GlobalKills);
		Assert.Equal(new[] { "start", "post" }, server.Commands.Skip(server.Commands.Count - 2));
		Assert.Null(IOSDevice.AlertMessage());
		// The post answered, the game goes back to the map, which shows the event's menu by itself.
		Assert.True(PlayerLoop.RunUntil(() => MapLoader.Instance != null && MenuManager.Instance.GetMenu<WeeklyEventMenu>().IsShowing));
		Assert.Null(GameController.Instance);
	}

	[Fact]
	public void ThePanelShowsTheEventAndAFinishedEventsRewardReachesThePlayerOnce()
	{
		server.Players["G:2000000001"] = new Servers.WeeklyEventServer.Player { Nick = "Rival", Attempt = 1, Best = 40, Total = 40 };
		Start();
		Show();
		PlayerLoop.RunFrame(1f);
		// One second after opening, the free-tries countdown shows 11:59:59 until the server's
		// midnight.
		Assert.Equal("Time left: 3d 11h", Text("eventTimerText"));
		Assert.Equal("Free tries: 3/3 (11:59:59)", Text("freeStartButtonPlaceHolder"));
		Assert.Equal("1", Text("totalSurvivorsNumber"));
		Assert.False(Host.WeeklyEventDemo.Text(panel, "inactivePanel").gameObject.activeSelf);
		Assert.Equal(0, manager.Me.Attempt);

		TapStart();
		// Posting 50 kills uses one free try, leaving 2 of 3.
		manager.SendEventBattleResults(50);
		Wait();
		Assert.Equal(new[] { "authorized True", "sent" }, events);
		PlayerLoop.RunFrame(1f);
		Assert.Equal("Free tries: 2/3 (11:59:58)", Text("freeStartButtonPlaceHolder"));

		menu.Hide();
		// 86 hours carry the event past its end, so a reward is pending.
		PlayerLoop.RunFrame(86 * 3600f);
		Assert.True(manager.NeedShowRewardMenu);
		Show();
		Show2();
		// 50 kills beat the rival's 40 for first place, and global kills reach 40 + 50 = 90.
		Assert.Equal(new[] { "authorized True", "sent", "reward 1 90" }, events);
		Assert.False(manager.NeedShowRewardMenu);
		Assert.True(Host.WeeklyEventDemo.Text(panel, "inactivePanel").gameObject.activeSelf);
		// The first two requests, me and top, may arrive in either order.
		Assert.Equal(new[] { "me", "top" }, server.Commands.Take(2).OrderBy(c => c));
		Assert.Equal(new[] { "start", "post", "top", "reward", "top" }, server.Commands.Skip(2));
		Assert.Null(IOSDevice.AlertMessage());
	}

	/// <summary>
	/// Once the free tries are used, the paid retry costs the config's price (coins 200) when the
	/// server authorizes it, nothing when the server refuses it, and is refused, with nothing sent,
	/// while the coins fall short. The reward follows the position (weeklyEventReward_: 2 to 3 get
	/// coins 500 and a medkit); past every range there is none.
	/// </summary>
	[Fact]
	public void ThePaidRetryCostsItsPriceAndTheRewardFollowsThePosition()
	{
		server.Players["G:2000000001"] = new Servers.WeeklyEventServer.Player { Nick = "Rival", Attempt = 1, Best = 40, Total = 40 };
		Start();
		Show();
		Assert.Equal("200", Host.WeeklyEventDemo.Text(panel, "paidStartButtonCostNameplate").GetComponent<TextV2>().text);
		// Uses the three free tries.
		for (var i = 0; i < 3; i++)
		{
			TapStart();
		}
		MoneyManager.Instance.AddCurrency(InGameCurrencies.Coins, 399);
		// The server refuses the next start with a 400.
		server.Failures["start"] = 400;
		// Per press: the refused start costs nothing (399 left), the next paid start costs 200
		// (199 left), and the third press, short of coins, sends nothing and raises no event.
		foreach (var coins in new[] { 399, 199, 199 })
		{
			((Button)Host.WeeklyEventDemo.Text(panel, "paidStartButton")).onClick.Invoke();
			Wait();
			Assert.Equal(coins, MoneyManager.Instance.Coins);
		}
		// Five starts reach the server: three free and two paid.
		Assert.Equal(5, server.Commands.Count(c => c == "start"));
		Assert.Equal(new[] { "refused", "authorized False" }, events.Skip(3));
		// The player's kills sent, the event ends; the menu shown again gives the position's reward.
		Func<int, float, string> endEvent = (kills, hours) =>
		{
			manager.SendEventBattleResults(kills);
			Wait();
			PlayerLoop.RunFrame(hours * 3600f);
			Show2();
			return events.Last();
		};
		// 10 kills trail the rival's 40, so the player is second, with 40 + 10 = 50 global kills.
		// Second place pays coins 500 and a medkit, bringing the coins to 699.
		Assert.Equal("reward 2 50", endEvent(10, 86));
		Assert.Equal(699, MoneyManager.Instance.Coins);
		Assert.Equal(new[] { "medkit" }, ItemStorage.Instance.AvailableInventory.Select(i => i.Item.Id));

		// Event 114: ten players ahead.
		for (var i = 0; i < 10; i++)
		{
			server.Players["G:" + i] = new Servers.WeeklyEventServer.Player { Attempt = 1, Total = 100 };
		}
		// 22 hours later the next event, 114, is running. The ten players at 100 and the rival are
		// ahead, so the player is twelfth, past every reward range, and the coins stay at 699.
		PlayerLoop.RunFrame(22 * 3600f);
		Show2();
		TapStart();
		Assert.Equal("reward 12 1051", endEvent(1, 146));
		Assert.Equal(699, MoneyManager.Instance.Coins);
	}

	[Fact]
	public void AStartNeedsASignedInPlayerAndA400AsksForMeAgainWhileA403DropsTheCacheAndTheReward()
	{
		Start(signIn: false);
		Show();
		TapStart();
		// Without a signed-in player, no start reaches the server.
		Assert.DoesNotContain("start", server.Commands);
		server.Commands.Clear();

		LeaderboardService.Instance.AuthenticateWithUI(delegate { });
		TapStart();
		manager.SendEventBattleResults(10);
		Wait();
		// A wrong local attempt count makes the server refuse the start. The client then asks for
		// me and takes the attempt count of 1 from the server.
		manager.Me.Attempt = 5;
		TapStart();
		Assert.Equal(new[] { "start", "post", "start", "me" }, server.Commands);
		Assert.Equal(new[] { "authorized True", "sent", "refused" }, events);
		Assert.Equal(1, manager.Me.Attempt);
		Assert.Null(IOSDevice.AlertMessage());

		// A 403 raises an alert and drops the cached player and top list, and no reward is pending
		// after the event ends.
		server.Failures["start"] = 403;
		TapStart();
		Assert.Equal("Access denied", Alert());
		Assert.Equal("refused", events.Last());
		Assert.Null(manager.Me);
		Assert.Null(manager.Top);
		PlayerLoop.RunFrame(86 * 3600f);
		Assert.False(manager.NeedShowRewardMenu);
	}

	[Fact]
	public void FreeTriesRunOutIntoAPaidRetryAndComeBackAtTheServersMidnight()
	{
		Start();
		Show();
		for (var i = 0; i < 4; i++)
		{
			TapStart();
		}
		// The fourth start is paid and is authorized with free set to false. The attempt count
		// reaches 4.
		Assert.Equal(new[] { "authorized True", "authorized True", "authorized True", "authorized False" }, events);
		Assert.Equal(4, manager.Me.Attempt);

		menu.Hide();
		Show();
		Assert.Equal(1, ((SectionSelector)Host.WeeklyEventDemo.Text(panel, "startButtonSwitcher")).ActiveSectionIndex);
		// The switcher shows the paid section, and the free count reads -1/3.
		Assert.Equal("Free tries: -1/3 (12:00:00)", Text("freeStartButtonPlaceHolder"));

		// At the server's midnight the free tries return, and the countdown resets to 24 hours.
		PlayerLoop.RunFrame(12 * 3600f);
		Assert.Equal(0, ((SectionSelector)Host.WeeklyEventDemo.Text(panel, "startButtonSwitcher")).ActiveSectionIndex);
		Assert.Equal("Free tries: 3/3 (24:00:00)", Text("freeStartButtonPlaceHolder"));
	}

	[Fact]
	public void ARewardIsPendingOnlyAfterKillsAndOnlyOnceTheEventFinished()
	{
		Start();
		Show();
		TapStart();
		// A battle with no kills leaves nothing to reward once the event ends.
		manager.SendEventBattleResults(0);
		Wait();
		PlayerLoop.RunFrame(86 * 3600f);
		Assert.Equal(WeeklyEventData.EventStates.Inactive, manager.EventData.EventState);
		Assert.False(manager.NeedShowRewardMenu);

		// Event 114.
		PlayerLoop.RunFrame(22 * 3600f);
		TapStart();
		manager.SendEventBattleResults(7);
		Wait();
		Assert.False(manager.NeedShowRewardMenu);
		// After 144 hours event 114 is waiting for its reward but has no reward menu yet. Two
		// hours more bring the menu.
		PlayerLoop.RunFrame(144 * 3600f);
		Assert.Equal(WeeklyEventData.EventStates.RewardWaiting, manager.EventData.EventState);
		Assert.False(manager.NeedShowRewardMenu);
		PlayerLoop.RunFrame(2 * 3600f);
		Assert.True(manager.NeedShowRewardMenu);
	}

	[Fact]
	public void FailedRequestsAlertByTheirCodeAndRaiseTheirFailEventsAndADuplicateIsDropped()
	{
		Start();
		Show();
		// Results sent without a start are refused with an access-denied alert and the not-sent
		// event.
		manager.SendEventBattleResults(10);
		Wait();
		Assert.Equal("Access denied", Alert());
		Assert.Equal(new[] { "not sent" }, events);

		// A second start request while the first is pending is dropped, so only one start reaches
		// the server.
		manager.RequestStartEventBattle();
		manager.RequestStartEventBattle();
		Wait();
		Assert.Equal(1, server.Commands.Count(c => c == "start"));
		Assert.Equal("authorized True", events.Last());
		manager.SendEventBattleResults(10);
		Wait();

		menu.MenuClosed += (m, options) => events.Add("closed");
		// A 500 on the reward gives the server-error alert and closes the menu. The reward stays
		// pending.
		server.Failures["reward"] = 500;
		PlayerLoop.RunFrame(86 * 3600f);
		manager.RequestReward();
		Wait();
		Assert.Equal("Server error, try again later", Alert());
		Assert.Equal(new[] { "not sent", "authorized True", "sent", "closed" }, events);
		Assert.True(manager.NeedShowRewardMenu);
	}

	void Show2()
	{
		menu.Hide();
		// Two minutes pass between hiding the menu and showing it again.
		PlayerLoop.RunFrame(120f);
		Show();
	}
}
