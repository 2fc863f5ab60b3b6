/*
 * End-to-end tests of PVP from the map against a PVP server object: the deck editor, the room,
 * user and room fights, the end menu and the league rewards. ShowMap writes a save claiming four
 * units and sets up a room of two rivals. It boots the game, wins every mission of the active set,
 * signs in unless told not to, and loads the Map scene, pressing through any shown menu until the
 * unlockables are shown. Tests then open PVPMenu, press buttons read through Get, wait with Until,
 * and compare the commands in server.Requests. Tests that fight register the battle scene first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J10 (PVP): PVPMenu against the PVP server stand-in, the fights and their end, and the rules the
/// league's commands rest on.
/// </summary>
public class PvpTests
{
	const CreatureTemplate.CreatureType Farmer = CreatureTemplate.CreatureType.h_farmer;
	const CreatureTemplate.CreatureType Builder = CreatureTemplate.CreatureType.h_builder;

	/// <summary>A rival's deck as the server keeps it: type, rank, health, attack, luck, position.</summary>
	static readonly byte[] RivalDeck = { (byte)Farmer, 3, 1, 2, 0, 5, (byte)Builder, 2, 0, 0, 1, 9 };

	/// <summary>
	/// A played save with four PVP units, signed in to Game Center (unless not asked), on the map; the PVP server
	/// stand-in holds a room of two rivals.
	/// </summary>
	static Servers.PvpServer ShowMap(bool signIn = true)
	{
		var folder = NewStart.Run();
		// The save claims four units, so the deck editor has units to hire.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"UnitsManager.ClaimedUnits\": \"h_farmer h_charlotte h_builder h_carlos\"}");
		var server = new Servers.PvpServer();
		server.MapHosts("pvp-api.example");
		// r1's trailing byte 2 comes back in J10 as its bus paint, yellow + 2. Its 4 against r2's
		// 1 puts Rival One first in the standings, which are ordered by medals.
		server.AddRival("r1", "Rival One", 4, RivalDeck, new byte[] { 2 });
		server.AddRival("r2", "Rival Two", 1, RivalDeck);
		NewStart.StartGame();
		PrivacyManager.Instance.Accept();
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			// Every mission of the active set is won with full stars, and J10 then finds a fight
			// available.
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		if (signIn)
		{
			Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => { });
		}
		Host.MapScene.Register();
		// This scene builder does nothing; tests that fight call Host.BattleScene.Register first.
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		Assert.True(PlayerLoop.RunUntil(() =>
		{
			// Each frame, every shown menu gets its first button pressed, clearing popups until
			// the map has shown its unlockables.
			foreach (var menu in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing))
			{
				menu.GetComponentInChildren<Button>().onClick.Invoke();
			}
			return MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished;
		}));
		return server;
	}

	static PVPMenu OpenPvp()
	{
		var menu = MenuManager.Instance.Present<PVPMenu>(m => m.Init());
		Wait(menu);
		return menu;
	}

	/// <summary>
	/// Runs frames until the condition holds, giving the server's replies time to come.
	/// </summary>
	static bool Until(Func<bool> condition)
	{
		return PlayerLoop.RunUntil(() =>
		{
			System.Threading.Thread.Sleep(1);
			return condition();
		});
	}

	static void Wait(CommonMenu menu)
	{
		// The menu unlocks once the server's reply is handled; the two extra frames let the views
		// switch.
		Assert.True(Until(() => !menu.Locked));
		PlayerLoop.RunFrames(2);
	}

	static T View<T>(PVPMenu menu) where T : Component
	{
		// Inactive views are included, so tests can assert that a hidden view is hidden.
		return menu.GetComponentInChildren<T>(true);
	}

	/// <summary>
	/// The battle's end menu, shown.
	/// </summary>
	static EndPVPBattleMenu EndMenu()
	{
		var menu = Host.PvpScene.EndBattleMenu(new GameObject("BattleMenus"));
		menu.gameObject.SetActive(true);
		return menu;
	}

	static List<string> Commands(Servers.PvpServer server)
	{
		return server.Requests.Select(r => (string)r["Cmd"]).ToList();
	}

	[Fact]
	public void J10_ANewPlayerMakesADeckFightsARivalOfTheRoomAndIsRewarded()
	{
		using (var server = ShowMap())
		{
			Host.BattleScene.Register();
			Assert.Equal(PVPManager.PVPAvailability.FightAvailable, PVPManager.Instance.PVPAvailabilityState);
			var menu = OpenPvp();
			// No deck on the server: status 0 opens the deck editor; the reply's password is kept.
			Assert.True(View<EditDeckView>(menu).gameObject.activeSelf);
			Assert.False(View<RoomView>(menu).gameObject.activeSelf);
			// The password comes from the first reply and is kept by the handler, and the first
			// request sends the signed-in player's nick.
			Assert.Equal("pvp-pass-1", PVPServerPasswordHandler.Instance.Password);
			Assert.Equal("StubPlayer1", (string)server.Requests.First().SelectToken("Auth.Nick"));

			// The first two hire buttons that hold a creature add a farmer and Charlotte, saved as
			// type and position pairs at positions 0 and 1.
			foreach (var button in View<EditDeckView>(menu).GetComponentsInChildren<PVPHireButton>(true).Where(b => b.CreatureType != CreatureTemplate.CreatureType.None).Take(2))
			{
				button.GetComponentInChildren<Button>(true).onClick.Invoke();
			}
			Get<Button>(View<EditDeckView>(menu), "saveButton").onClick.Invoke();
			Wait(menu);
			Assert.Equal(new[] { (byte)Farmer, (byte)0, (byte)CreatureTemplate.CreatureType.h_charlotte, (byte)1 }, server.PlayerDeck);
			Assert.False(View<EditDeckView>(menu).gameObject.activeSelf);

			// The room: the player's row and a row for each rival.
			var rows = View<RoomView>(menu).UserPanels.ToList();
			Assert.Equal(new[] { "Rival One", "Rival Two" }, rows.Select(r => Get<TextV2>(r, "userName").text));

			// The combat button of the first row fights r1.
			Get<Button>(rows[0], "combatButton").onClick.Invoke();
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Battle"));
			var pvp = GameController.Settings.PVPSettings;
			Assert.Equal(GameController.Mode.PvP, GameController.Settings.Mode);
			Assert.Equal("r1", pvp.CurrentEnemy.UserId);
			Assert.Equal(new[] { Farmer, Builder }, pvp.CurrentEnemy.Deck.Select(u => u.CreatureType));
			Assert.Equal(new[] { 3, 2 }, pvp.CurrentEnemy.Deck.Select(u => u.UnitLevel));
			Assert.Equal(PaintManager.Paint.yellow + 2, pvp.CurrentEnemy.BusPaint);
			Assert.Contains("soundPVPStartGong", UnityEngine.Object.FindObjectOfType<SoundsCommon>().GetComponents<AudioSource>().SelectMany(a => a.PlayedClips).Select(c => c.name));

			// Both decks stand on their cells and fight; the player's wins: the end menu gives league 1's
			// end battle reward and tells the server.
			var controller = GameController.Instance;
			// The register lists the player's two units, then the rival's two.
			Assert.Equal(new[] { Farmer, CreatureTemplate.CreatureType.h_charlotte, Farmer, Builder }, controller.UnitRegister.Units.Where(u => u.Type != UnitType.Base).Select(u => u.CreatureType));
			var coins = MoneyManager.Instance.Coins;
			Assert.True(Until(() => controller.BattleState != GameController.BattleStateEnum.Battle));
			Assert.Equal(GameController.BattleStateEnum.LeftTeamWon, controller.BattleState);
			Assert.True(UnityEngine.Object.FindObjectsOfType<EndPVPBattleMenu>().Single().IsShowing);
			// The win pays league 1's end battle reward, 10 coins, and the server credits one
			// medal.
			Assert.Equal(coins + 10, MoneyManager.Instance.Coins);
			Assert.True(Until(() => server.PlayerMedals == 1));
			Assert.Equal(new[] { "GetStatus", "GetStatus", "BeginFightUser", "EndFightUser" }, Commands(server));
			Assert.True(server.Rivals[0].Beaten);
			// No exception was logged during the whole flow.
			Assert.Empty(PlayerLoop.LoggedExceptions);
		}
	}

	/// <summary>
	/// A player the server knows (its password and deck) opens PVPMenu in league 2 of 10.
	/// </summary>
	static PVPMenu OpenKnownPlayer(Servers.PvpServer server, int status)
	{
		// With a known password and a deck on the server, the menu skips the deck editor and shows
		// what the status calls for.
		PVPServerPasswordHandler.Instance.Password = server.Password;
		server.PlayerDeck = new byte[] { (byte)Farmer, 0 };
		server.League = 2;
		server.Status = status;
		return OpenPvp();
	}

	/// <summary>
	/// Statuses 1 and 3 show the reward of league 1, the league left, at 20 prem. Status 4 shows
	/// the current league 2's reward at 40.
	/// </summary>
	[Theory]
	[InlineData(1, 1, "20")]
	[InlineData(3, 1, "20")]
	[InlineData(4, 2, "40")]
	public void StatusesOneThreeAndFourShowTheCoolRewardOfTheLeagueLeftOrOfTheCurrentOne(int status, int rewardLeague, string prem)
	{
		using (var server = ShowMap())
		{
			var menu = OpenKnownPlayer(server, status);
			// Status 3 waits a second after the reply.
			PlayerLoop.RunFrames(40);
			var view = View<RewardView>(menu);
			Assert.True(view.gameObject.activeSelf);
			Assert.False(View<RoomView>(menu).gameObject.activeSelf);
			// The text reads league of the reward, current league, and league count: "1 / 2 / 10".
			Assert.Equal(rewardLeague + " / 2 / 10", Get<TextV2>(view, "leagueText").text);
			Assert.Equal(prem, Get<TextV2>(view.GetComponentInChildren<RewardPanel>(true), "textPrem").text);

			var before = MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem);
			Get<Button>(view, "claimButton").onClick.Invoke();
			// Claiming adds exactly the shown prem and returns to the room.
			Assert.Equal(before + int.Parse(prem), MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem));
			Assert.True(View<RoomView>(menu).gameObject.activeSelf);
		}
	}

	[Fact]
	public void StatusTwoPresentsTheLeagueEndedMenuWhoseOkGivesTheSimpleReward()
	{
		using (var server = ShowMap())
		{
			var coins = MoneyManager.Instance.Coins;
			OpenKnownPlayer(server, 2);
			var ended = UnityEngine.Object.FindObjectsOfType<PVPLeagueEndedMenu>().Single(m => m.IsShowing);
			// The standings: the rivals first by medals, the player's row marked.
			var rows = ended.GetComponentsInChildren<PVPPanelFake>().Where(p => p != Get<PVPPanelFake>(ended, "fakePanelProt")).ToList();
			Assert.Equal(new[] { "Rival One", "Rival Two", "Player" }, rows.Select(r => Get<TextV2>(r, "userName").text));
			Get<Button>(ended, "buttonOk").onClick.Invoke();
			// League 2's simple reward: coins 1000, a gasmask.
			Assert.Equal(coins + 1000, MoneyManager.Instance.Coins);
			Assert.Contains(ItemStorage.Instance.AvailableInventory, i => i.Item.Id == "gasmask");
		}
	}

	[Fact]
	public void ANullReplyLeavesTheRoomEmptyAndTheMenuUnlocked()
	{
		using (var server = ShowMap())
		{
			var logged = new List<string>();
			Application.logMessageReceived += (text, stack, type) => logged.Add(text);
			PVPServerPasswordHandler.Instance.Password = server.Password;
			// With the server failing, GetStatus answers a null room and code −1. The room starts
			// non-null so Until can see the change.
			server.Failing = true;
			Room room = new Room();
			int code = 0;
			PVPManager.Instance.GetStatus(true, new PVPManager.CancellationToken(), (r, deck, c, data) => { room = r; code = c; });
			Assert.True(Until(() => room == null));
			Assert.Equal(-1, code);

			var menu = OpenPvp();
			Assert.Empty(View<RoomView>(menu).UserPanels);
			Assert.False(menu.Locked);
			((IViewMediator)menu).BeginFightUser("r1", "Rival One");
			Wait(menu);
			Assert.Contains("Empty response.", logged);
			Assert.Equal("Map", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void WithoutAPasswordOnlyASignedInPlayersGetStatusReachesTheServer()
	{
		using (var server = ShowMap(false))
		{
			var answered = new List<Room>();
			PVPManager.Instance.GetStatus(true, new PVPManager.CancellationToken(), (r, deck, c, data) => answered.Add(r));
			PVPServer.Instance.EndFightUser("r1", r => answered.Add(r));
			PlayerLoop.RunFrames(5);
			// With neither a password nor a sign-in, both calls are answered null and no request
			// reaches the server.
			Assert.Equal(new Room[] { null, null }, answered);
			Assert.Empty(server.Requests);
		}
	}

	[Fact]
	public void ARepeatedPendingCommandThrowsButARepeatedGetStatusIsAnsweredNull()
	{
		using (var server = ShowMap())
		{
			PVPServerPasswordHandler.Instance.Password = server.Password;
			int rooms = 0;
			PVPServer.Instance.BeginFightRoom((ids, nicks, decks, buses, defeated, wins) => rooms++);
			// A second BeginFightRoom while the first is pending throws.
			Assert.Throws<Exception>(() => PVPServer.Instance.BeginFightRoom((ids, nicks, decks, buses, defeated, wins) => { }));
			Assert.True(Until(() => rooms == 1));

			var statuses = new List<int>();
			PVPServer.Instance.GetStatus((r, deck, c, data) => statuses.Add(r == null ? -2 : c));
			PVPServer.Instance.GetStatus((r, deck, c, data) => statuses.Add(r == null ? -2 : c));
			// A second GetStatus while one is pending is answered null at once, marked −2. The
			// first is answered later with status 0.
			Assert.Equal(new[] { -2 }, statuses);
			Assert.True(Until(() => statuses.Count == 2));
			// The player without a deck on the server: status 0.
			Assert.Equal(0, statuses[1]);
		}
	}

	/// <summary>The player's melee units: a farmer and a builder.</summary>
	static readonly byte[] MeleeDeck = { (byte)Farmer, 0, (byte)Builder, 14 };

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ARoomFightMeetsTheRivalsNotYetDefeatedInTurnUntilALossOrTheLast(bool lastWon)
	{
		using (var server = ShowMap())
		{
			Host.BattleScene.Register();
			PVPServerPasswordHandler.Instance.Password = server.Password;
			server.PlayerDeck = MeleeDeck;
			// r1 was beaten before; r2 holds a farmer, r3 the same or six units.
			var one = new byte[] { (byte)Farmer, 0, 0, 0, 0, 5 };
			// r1 is already beaten, so the room fight starts with r2.
			server.Rivals[0].Beaten = true;
			server.Rivals[1].Deck = one;
			// With lastWon, r3 gets one farmer; otherwise it gets the rival deck three times, 36
			// bytes or six units, and the player loses.
			server.AddRival("r3", "Rival Three", 0, lastWon ? one : RivalDeck.Concat(RivalDeck).Concat(RivalDeck).ToArray());
			((IViewMediator)OpenPvp()).BeginFightRoom();
			Assert.True(Until(() => GameController.Instance != null));
			var first = GameController.Instance;
			var pvp = GameController.Settings.PVPSettings;
			Assert.Equal("r2", pvp.CurrentEnemy.UserId);
			Assert.True(Until(() => first.BattleState != GameController.BattleStateEnum.Battle));
			Assert.Equal(GameController.BattleStateEnum.LeftTeamWon, first.BattleState);

			// The battle scene again, against the next rival's deck.
			Assert.True(Until(() => GameController.Instance != null && GameController.Instance != first));
			var second = GameController.Instance;
			Assert.Equal("r3", pvp.CurrentEnemy.UserId);
			Assert.Equal(lastWon ? 1 : 6, second.UnitRegister.Units.Count(u => u.Team == UnitTeam.Right && u.Type != UnitType.Base));
			Assert.True(Until(() => second.BattleState != GameController.BattleStateEnum.Battle));
			Assert.Equal(lastWon ? GameController.BattleStateEnum.LeftTeamWon : GameController.BattleStateEnum.RightTeamWon, second.BattleState);

			// The end menu and the server get the rivals beaten in the fight.
			var beaten = lastWon ? new[] { "r2", "r3" } : new[] { "r2" };
			Assert.True(UnityEngine.Object.FindObjectsOfType<EndPVPBattleMenu>().Single().IsShowing);
			// Only rivals beaten in this fight are reported, and the server credits one medal
			// each.
			Assert.Equal(beaten, pvp.WonBattles.Select(e => e.UserId));
			Assert.Equal(beaten, pvp.NewDefeatedUserIds);
			Assert.True(Until(() => server.PlayerMedals == beaten.Length));
			Assert.Equal(beaten, server.Rivals.Skip(1).Where(r => r.Beaten).Select(r => r.Id));
			Assert.Equal(new[] { "GetStatus", "BeginFightRoom", "EndFightRoom" }, Commands(server));

			// The whole room beaten, the server promotes the player to league 2: back on the map, PVP
			// opened shows the reward of the league left.
			Get<Button>(UnityEngine.Object.FindObjectsOfType<EndPVPBattleMenu>().Single(), "buttonOk").onClick.Invoke();
			Assert.True(Until(() => MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished));
			var view = View<RewardView>(OpenPvp());
			PlayerLoop.RunFrames(40);
			// Only a whole room beaten promotes the player; after a loss the reward view stays
			// hidden and its league text empty.
			Assert.Equal(lastWon, view.gameObject.activeSelf);
			Assert.Equal(lastWon ? "1 / 2 / 10" : "", Get<TextV2>(view, "leagueText").text);
		}
	}

	[Fact]
	public void AFightOfMeleeUnitsOnlyGoesOnUntilOneSideHasNoUnits()
	{
		using (var server = ShowMap())
		{
			Host.BattleScene.Register();
			PVPServerPasswordHandler.Instance.Password = server.Password;
			server.PlayerDeck = MeleeDeck;
			((IViewMediator)OpenPvp()).BeginFightUser("r1", "Rival One");
			Assert.True(Until(() => GameController.Instance != null));
			var controller = GameController.Instance;
			Assert.True(Until(() => controller.BattleState != GameController.BattleStateEnum.Battle));
			var loser = controller.BattleState == GameController.BattleStateEnum.LeftTeamWon ? UnitTeam.Right : UnitTeam.Left;
			// The fight ends only when the losing side has no units left besides its base.
			Assert.DoesNotContain(controller.UnitRegister.Units, u => u.Team == loser && u.Type != UnitType.Base);
		}
	}

	[Fact]
	public void TheEndMenuTellsTheServerOnlyOfAUserFightWonOrOfRivalsDefeatedInARoom()
	{
		using (var server = ShowMap())
		{
			var logged = new List<string>();
			Application.logMessageReceived += (text, stack, type) => logged.Add(text);
			// Status −1 opens the room without a reward or editor.
			var menu = OpenKnownPlayer(server, -1);
			((IViewMediator)menu).BeginFightRoom();
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Battle"));
			// Two wins are needed for insta promotion.
			Assert.Equal(2, GameController.Settings.PVPSettings.InstaPromoteWins);
			var coins = MoneyManager.Instance.Coins;

			// A lost user fight and a room fight with no rivals defeated send nothing to the
			// server.
			EndMenu().UserFightInit(GameController.BattleStateEnum.RightTeamWon, 2);
			EndMenu().RoomFightInit(new List<string>(), new List<string>(), false, 2);
			EndMenu().RoomFightInit(new List<string>(), new List<string> { "r1", "r2" }, true, 2);
			// Two dog tags: league 2's end battle reward twice.
			Assert.Equal(coins + 40, MoneyManager.Instance.Coins);
			Assert.True(Until(() => logged.Contains("PVPManager.EndFightRoom finished")));
			Assert.Equal(2, server.PlayerMedals);
			// Only EndFightRoom follows BeginFightRoom; no EndFightUser was sent.
			Assert.Equal(new[] { "GetStatus", "BeginFightRoom", "EndFightRoom" }, Commands(server));

			// Both rivals beaten: the next status is the insta promotion's (3), kept from EndFightRoom.
			int code = 0;
			PVPManager.Instance.GetStatus(true, new PVPManager.CancellationToken(), (r, deck, c, data) => code = c);
			Assert.True(Until(() => code != 0));
			Assert.Equal(3, code);
		}
	}

	[Fact]
	public void ThePositionsOnlyFormPacksAndUnpacksADeckToTheSameUnits()
	{
		var deck = new List<PVPUnit> { new PVPUnit(Farmer, 0), new PVPUnit(Builder, 15) };
		var packed = PVPUnitsSerializer.Serialize(deck, PVPUnitsSerializer.PVPUnitsSerializerOptions.OnlyPositions);
		// With positions only, each unit packs to two bytes, type then position, and unpacks to
		// the same units.
		Assert.Equal(new[] { (byte)Farmer, (byte)0, (byte)Builder, (byte)15 }, packed.ToObject<byte[]>());
		var unpacked = PVPUnitsSerializer.Deserialize(packed.ToObject<byte[]>(), PVPUnitsSerializer.PVPUnitsSerializerOptions.OnlyPositions);
		Assert.Equal(deck.Select(u => (u.CreatureType, u.Position)), unpacked.Select(u => (u.CreatureType, u.Position)));
	}

	static T Get<T>(object target, string field)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			// DeclaredOnly with NonPublic finds the private fields of one class at a time, so the
			// loop walks up the base types. Public fields are never found, and a field found
			// nowhere throws MissingFieldException.
			var f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return (T)f.GetValue(target);
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}
}
