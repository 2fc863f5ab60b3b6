// PVP, opened by the player (the host) once the map shows: the PVP server stand-in holds a room of
// two rivals; the player signs in to Game Center, opens PVPMenu (a new player: the deck editor),
// puts units on the deck and saves it as the league ends (status 2: the league ended menu and its
// reward), sees the room and fights the first rival in the battle scene: both decks stand on their
// cells and fight; EndPVPBattleMenu shows the result.
using System;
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
				var deck = new byte[] { (byte)CreatureTemplate.CreatureType.h_farmer, 3, 1, 2, 0, 5, (byte)CreatureTemplate.CreatureType.h_builder, 2, 0, 0, 1, 9 };
				server.AddRival("r1", "Rival One", 4, deck, new byte[] { 2 });
				server.AddRival("r2", "Rival Two", 1, deck);
				Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => { });

				var menu = Open();
				var editor = menu.GetComponentInChildren<EditDeckView>(true);
				Console.WriteLine("password kept: " + PVPServerPasswordHandler.Instance.Password + ", deck editor shown: " + editor.gameObject.activeSelf);
				foreach (var button in editor.GetComponentsInChildren<PVPHireButton>(true).Where(b => b.CreatureType != CreatureTemplate.CreatureType.None).Take(3))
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
				var rows = menu.GetComponentInChildren<RoomView>(true).UserPanels.ToList();
				foreach (var row in rows)
				{
					Console.WriteLine("rival: " + string.Join(" ", row.GetComponentsInChildren<TextV2>().Take(4).Select(t => t.text)));
				}

				coins = MoneyManager.Instance.Coins;
				Tap(rows[0], "combatButton");
				PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return GameController.Instance != null; });
				var controller = GameController.Instance;
				var pvp = GameController.Settings.PVPSettings;
				Console.WriteLine("battle: " + pvp.CurrentMode + " against " + pvp.CurrentEnemy.Nick + ", bus " + pvp.CurrentEnemy.BusPaint + ", deck " + string.Join(" ", pvp.CurrentEnemy.Deck.Select(u => u.CreatureType + " rank " + u.UnitLevel + "@" + u.Position)));
				Console.WriteLine("on the field: " + string.Join(" ", controller.UnitRegister.Units.Where(u => u.Type != UnitType.Base).Select(u => u.Team + " " + u.CreatureType + " at " + u.XZ.x.ToString("0") + "," + u.XZ.y.ToString("0"))));
				PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return controller.BattleState != GameController.BattleStateEnum.Battle; });
				PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return controller.BattleState != GameController.BattleStateEnum.LeftTeamWon || server.PlayerMedals == 1; });
				PlayerLoop.RunFrames(60);
				var end = UnityEngine.Object.FindObjectsOfType<EndPVPBattleMenu>().FirstOrDefault(m => m.IsShowing);
				Console.WriteLine("battle ended at " + Time.time.ToString("0.0") + " s: " + controller.BattleState + "; EndPVPBattleMenu shown: " + (end != null) + "; coins +" + (MoneyManager.Instance.Coins - coins) + ", medals on the server " + server.PlayerMedals);
				Console.WriteLine("commands: " + string.Join(" ", server.Requests.Select(r => (string)r["Cmd"])));
			}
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
