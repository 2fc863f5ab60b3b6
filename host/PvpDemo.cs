// PVP, opened by the player (the host) once the map shows: the PVP server stand-in holds a room of
// three rivals; the player signs in to Game Center, opens PVPMenu (a new player: the deck editor),
// puts its melee units on the deck and saves it as the league ends (status 2: the league ended menu
// and its reward), sees the room and fights the first rival, whose deck is melee only too: both
// decks stand on their cells and fight until one side has no units; EndPVPBattleMenu shows the
// result and its OK goes back to the map. PVP opened again, the player fights the room: the two
// rivals not yet defeated, in turn, until a loss or the last; the end menu shows the rivals beaten.
// The whole room beaten, the server promotes the player: PVP opened after it shows the reward.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class PvpDemo
	{
		public static void Run()
		{
			Console.WriteLine("== pvp ==");
			Console.WriteLine("availability: " + PVPManager.Instance.PVPAvailabilityState);
			if (PVPManager.Instance.PVPAvailabilityState != PVPManager.PVPAvailability.FightAvailable)
			{
				return;
			}
			using (var server = new Servers.PvpServer())
			{
				server.MapHosts("pvp-api.example");
				const byte farmer = (byte)CreatureTemplate.CreatureType.h_farmer, builder = (byte)CreatureTemplate.CreatureType.h_builder;
				server.AddRival("r1", "Rival One", 4, new byte[] { farmer, 0, 0, 0, 0, 5 }, new byte[] { 2 });
				server.AddRival("r2", "Rival Two", 2, new byte[] { builder, 0, 0, 0, 0, 9 });
				server.AddRival("r3", "Rival Three", 1, new byte[] { farmer, 3, 1, 2, 0, 5, builder, 2, 0, 0, 1, 9 }, new byte[] { 1 });
				Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => { });

				var menu = Open();
				var editor = menu.GetComponentInChildren<EditDeckView>(true);
				Console.WriteLine("password kept: " + PVPServerPasswordHandler.Instance.Password + ", deck editor shown: " + editor.gameObject.activeSelf);
				foreach (var button in editor.GetComponentsInChildren<PVPHireButton>(true).Where(b => b.CreatureType != CreatureTemplate.CreatureType.None && UnitsManager.Instance.GetCreature(b.CreatureType).IsMeleeUnit))
				{
					Console.WriteLine("unit tapped: " + button.CreatureType);
					button.GetComponentInChildren<Button>(true).onClick.Invoke();
				}
				// The league ends meanwhile: the next status is 2.
				server.Status = 2;
				var coins = MoneyManager.Instance.Coins;
				Tap(editor, "saveButton");
				Wait(menu);
				Console.WriteLine("deck saved: " + string.Join(" ", PVPManager.Instance.PVPDeck.Select(u => u.CreatureType + "@" + u.Position)));
				var ended = UnityEngine.Object.FindObjectsOfType<PVPLeagueEndedMenu>().FirstOrDefault(m => m.IsShowing);
				Console.WriteLine("league ended menu shown: " + (ended != null));
				if (ended != null)
				{
					Console.WriteLine("standings: " + string.Join(", ", ended.GetComponentsInChildren<PVPPanelFake>().Skip(1).Select(p => string.Join(" ", p.GetComponentsInChildren<TextV2>().Select(t => t.text)))));
					Tap(ended, "buttonOk");
					Console.WriteLine("league reward: coins +" + (MoneyManager.Instance.Coins - coins));
				}
				var rows = Rows(menu);

				Console.WriteLine("-- user fight --");
				coins = MoneyManager.Instance.Coins;
				Tap(rows[0], "combatButton");
				var end = Fight(server);
				Console.WriteLine("coins +" + (MoneyManager.Instance.Coins - coins) + ", medals on the server " + server.PlayerMedals);
				Tap(end, "buttonOk");
				PlayerLoop.RunUntil(() => Program.MapShows);
				Console.WriteLine("back on the map; PVP opened again");
				menu = Open();
				PlayerLoop.RunFrames(30);
				rows = Rows(menu);

				Console.WriteLine("-- room fight --");
				coins = MoneyManager.Instance.Coins;
				Tap(menu.GetComponentInChildren<RoomView>(true), "fightRoomButton");
				end = Fight(server);
				Console.WriteLine("rivals beaten in the fight: " + string.Join(" ", GameController.Settings.PVPSettings.WonBattles.Select(e => e.Nick)) + "; coins +" + (MoneyManager.Instance.Coins - coins) + ", medals on the server " + server.PlayerMedals + " (" + string.Join(" ", server.Rivals.Where(r => r.Beaten).Select(r => r.Id)) + ")");
				Console.WriteLine("commands: " + string.Join(" ", server.Requests.Select(r => (string)r["Cmd"])));
				Tap(end, "buttonOk");
				PlayerLoop.RunUntil(() => Program.MapShows);
				Console.WriteLine("back on the map, league " + server.League + " on the server; PVP opened again");
				menu = Open();
				// A promotion's reward shows a second after the status.
				PlayerLoop.RunFrames(40);
				var reward = menu.GetComponentInChildren<RewardView>(true);
				Console.WriteLine("reward shown: " + reward.gameObject.activeSelf + (reward.gameObject.activeSelf ? ": " + string.Join(", ", reward.GetComponentsInChildren<TextV2>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).Select(t => t.text)) : ""));
				if (reward.gameObject.activeSelf)
				{
					Tap(reward, "claimButton");
					Console.WriteLine("reward claimed: player's " + Program.Wallet());
				}
			}
		}

		/// <summary>
		/// The fight's battles, each in the battle scene, until EndPVPBattleMenu shows.
		/// </summary>
		static EndPVPBattleMenu Fight(Servers.PvpServer server)
		{
			GameController controller = null;
			EndPVPBattleMenu end = null;
			var told = server.Requests.Count;
			while (end == null)
			{
				PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return GameController.Instance != null && GameController.Instance != controller; });
				controller = GameController.Instance;
				var pvp = GameController.Settings.PVPSettings;
				Console.WriteLine("battle: " + pvp.CurrentMode + " against " + pvp.CurrentEnemy.Nick + " (rival " + (pvp.CurrentBattleNumber + 1) + " of " + pvp.Enemies.Count + (pvp.CurrentEnemy.Defeated ? ", defeated before" : "") + "), bus " + pvp.CurrentEnemy.BusPaint + ", deck " + string.Join(" ", pvp.CurrentEnemy.Deck.Select(u => u.CreatureType + " rank " + u.UnitLevel + "@" + u.Position)));
				Console.WriteLine("on the field: " + string.Join(" ", controller.UnitRegister.Units.Where(u => u.Type != UnitType.Base).Select(u => u.Team + " " + u.CreatureType + " at " + u.XZ.x.ToString("0") + "," + u.XZ.y.ToString("0"))));
				var start = Time.time;
				PlayerLoop.RunUntil(() => controller.BattleState != GameController.BattleStateEnum.Battle);
				Console.WriteLine("battle ended after " + (Time.time - start).ToString("0.0") + " s: " + controller.BattleState + "; units left: " + string.Join(" ", controller.UnitRegister.Units.Where(u => u.Type != UnitType.Base && !u.IsDead).Select(u => u.Team + " " + u.CreatureType)));
				PlayerLoop.RunFrames(2);
				end = UnityEngine.Object.FindObjectsOfType<EndPVPBattleMenu>().FirstOrDefault(m => m.IsShowing);
			}
			// The server is told of the rivals beaten (not of a fight lost), the menu gives the reward.
			PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return server.Requests.Count > told; }, 60);
			PlayerLoop.RunFrames(90);
			Console.WriteLine("EndPVPBattleMenu: " + string.Join(", ", end.GetComponentsInChildren<TextV2>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).Select(t => t.text)));
			Console.WriteLine("common sounds played: " + string.Join(", ", Program.Played(UnityEngine.Object.FindObjectOfType<SoundsCommon>())));
			return end;
		}

		static List<PVPUserPanel> Rows(PVPMenu menu)
		{
			var rows = menu.GetComponentInChildren<RoomView>(true).UserPanels.ToList();
			foreach (var row in rows)
			{
				Console.WriteLine("rival: " + string.Join(" ", row.GetComponentsInChildren<TextV2>().Take(4).Select(t => t.text)));
			}
			return rows;
		}

		static PVPMenu Open()
		{
			var menu = MenuManager.Instance.Present<PVPMenu>(m => m.Init());
			Wait(menu);
			return menu;
		}

		static void Wait(CommonMenu menu)
		{
			PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return !menu.Locked; });
			PlayerLoop.RunFrames(2);
		}

		static void Tap(object target, string field)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				var f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null)
				{
					((Button)f.GetValue(target)).onClick.Invoke();
					return;
				}
			}
		}
	}
}
