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
	/// A played save with four PVP units, signed in to Game Center, on the map; the PVP server
	/// stand-in holds a room of two rivals.
	/// </summary>
	static Servers.PvpServer ShowMap()
	{
		var folder = NewStart.Run();
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"UnitsManager.ClaimedUnits\": \"h_farmer h_charlotte h_builder h_carlos\"}");
		var server = new Servers.PvpServer();
		server.MapHosts("pvp-api.example");
		server.AddRival("r1", "Rival One", 4, RivalDeck, new byte[] { 2 });
		server.AddRival("r2", "Rival Two", 1, RivalDeck);
		NewStart.StartGame();
		PrivacyManager.Instance.Accept();
		foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
		{
			MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
		}
		Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => { });
		Host.MapScene.Register();
		SceneManager.RegisterBuilder("Battle", () => { });
		SceneSwitcher.Instance.LoadScene("Map", null, false);
		Assert.True(PlayerLoop.RunUntil(() =>
		{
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

	static void Wait(CommonMenu menu)
	{
		Assert.True(PlayerLoop.RunUntil(() => !menu.Locked, 600));
		PlayerLoop.RunFrames(2);
	}

	static T View<T>(PVPMenu menu) where T : Component
	{
		return menu.GetComponentInChildren<T>(true);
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
			Assert.Equal(PVPManager.PVPAvailability.FightAvailable, PVPManager.Instance.PVPAvailabilityState);
			var menu = OpenPvp();
			// No deck on the server: status 0 opens the deck editor; the reply's password is kept.
			Assert.True(View<EditDeckView>(menu).gameObject.activeSelf);
			Assert.False(View<RoomView>(menu).gameObject.activeSelf);
			Assert.Equal("pvp-pass-1", PVPServerPasswordHandler.Instance.Password);
			Assert.Equal("StubPlayer1", (string)server.Requests.First().SelectToken("Auth.Nick"));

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

			Get<Button>(rows[0], "combatButton").onClick.Invoke();
			Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Battle", 600));
			var pvp = GameController.Settings.PVPSettings;
			Assert.Equal(GameController.Mode.PvP, GameController.Settings.Mode);
			Assert.Equal("r1", pvp.CurrentEnemy.UserId);
			Assert.Equal(new[] { Farmer, Builder }, pvp.CurrentEnemy.Deck.Select(u => u.CreatureType));
			Assert.Equal(new[] { 3, 2 }, pvp.CurrentEnemy.Deck.Select(u => u.UnitLevel));
			Assert.Equal(PaintManager.Paint.yellow + 2, pvp.CurrentEnemy.BusPaint);

			// The fight is won: the end menu gives league 1's end battle reward and tells the server.
			var coins = MoneyManager.Instance.Coins;
			var end = Host.PvpScene.EndBattleMenu(new GameObject("Battle"));
			end.gameObject.SetActive(true);
			end.UserFightInit(GameController.BattleStateEnum.LeftTeamWon, pvp.CurrentLeague);
			Assert.Equal(coins + 10, MoneyManager.Instance.Coins);
			Assert.True(PlayerLoop.RunUntil(() => server.PlayerMedals == 1, 600));
			Assert.Equal(new[] { "GetStatus", "GetStatus", "BeginFightUser", "EndFightUser" }, Commands(server));
			Assert.True(server.Rivals[0].Beaten);
			Assert.Empty(PlayerLoop.LoggedExceptions);
		}
	}

	static T Get<T>(object target, string field)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			var f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return (T)f.GetValue(target);
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}
}
