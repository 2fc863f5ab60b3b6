// The start: does the engine's part and no more. It starts the config server and date source
// stand-in, builds the boot scene (the game's persistent Game object, which boots the game) and
// runs frames; it raises the device's events for the plug-ins and answers the device's alerts.
// Then it loads the map scene through the game's scene switching, taps through the menus the map
// presents and prints what happens.
//   dotnet run --project host [-- offline] [-- nodate] [-- name=NAME] [-- played] [-- cloud] [-- shop] [-- card] [-- pvp] [-- effects] [-- debug] [-- ktplay=N] [-- promo]
//   offline: the config server is down; nodate: the date source is down too; played: the first
//   set's missions are won (as the battles would record them) before the map; shop: once the map
//   shows, the player opens the shop (ShopDemo); ktplay=N: KTPlay's notification asks the map for
//   set N's discussion; promo: once the map shows, the cross promo (PromoDemo).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (var server = new Servers.ConfigServer())
			{
				server.Files["/dat"] = File.ReadAllBytes(Path.Combine(Resources.Folder, "primarydata.json"));
				server.MapHosts("testcfg.configserver.example", "config.configserver.example", "time.configserver.example");
				if (args.Contains("offline") || args.Contains("nodate"))
				{
					// Nothing listens on port 9 of this machine.
					StandInSettings.Hosts["testcfg.configserver.example"] = "127.0.0.1:9";
					StandInSettings.Hosts["config.configserver.example"] = "127.0.0.1:9";
				}
				if (args.Contains("nodate"))
				{
					StandInSettings.Hosts["time.configserver.example"] = "127.0.0.1:9";
				}
				if (args.Contains("event"))
					return WeeklyEventDemo.Run(server);
				Boot();
				if (!ConfigAndDateLoader.Instance.IsConfigLoaded || !SaveGameService.Instance.IsLoaded)
				{
					return 1;
				}

				Console.WriteLine("== plug-ins ==");
				PluginsDemo.Run();

				Console.WriteLine("== save ==");
				Console.WriteLine("data folder: " + Application.persistentDataPath);
				Console.WriteLine("player name: " + Settings.Instance.PlayerName);
				Console.WriteLine("debug simulation: " + Settings.Instance.LocalSave.DebugSimulation + ", sound: " + Settings.Instance.LocalSave.IsSoundOn);
				Console.WriteLine("player's " + Wallet() + ", xp " + RankStorage.Instance.XP);
				var name = args.FirstOrDefault(a => a.StartsWith("name="));
				if (name != null)
				{
					Settings.Instance.PlayerNameChanged += n => Console.WriteLine("player name changed to " + n);
					Settings.Instance.PlayerName = name.Substring("name=".Length);
					SaveGameService.Instance.SaveUserData("host");
				}
				if (args.Contains("played"))
				{
					foreach (var id in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
					{
						MissionsStorage.Instance.AddMissionWin(id, MissionsStorage.MaxStars, 100);
						Console.WriteLine("mission " + id + " won with " + MissionsStorage.MaxStars + " stars");
					}
				}
				if (args.Contains("cloud"))
				{
					CloudDemo.Run();
				}
				if (args.Contains("fuel")) SocialDemo.SignIn();
				if (args.Contains("van")) VanDemo.Prepare();
				var ktplay = args.FirstOrDefault(a => a.StartsWith("ktplay="));
				if (ktplay != null) MapLoader.KTPlaySetDiscussionRequested = int.Parse(ktplay.Substring("ktplay=".Length));
				if (Map())
				{
					if (args.Contains("effects")) EffectsDemo.Run();
					if (args.Contains("van")) VanDemo.Run();
					var battle = args.FirstOrDefault(a => a.StartsWith("battle="));
					if (battle == "battle=pause") BattleEndDemo.Pause();
					else Battle(battle == null || battle != "battle=loss");
					if (battle != "battle=pause") BattleEndDemo.AfterBattle();
					// The map loaded after the battle runs until it shows: a deeplink asked for before the
					// battle opens on it, the promo comes once it shows.
					if (ktplay != null || args.Contains("promo")) PlayerLoop.RunUntil(() => MapShows, 30 * 20);
					else if (MapController.Instance != null && GameController.Instance == null) Tiles();
				}
				else if (args.Contains("cloud") && MapShows)
				{
					CloudDemo.AfterMap();
				}
				else if (args.Contains("shop") && MapShows)
				{
					ShopDemo.Run();
				}
				else if (args.Contains("card") && MapShows)
					CardDemo.Run();
				else if (MapShows && ktplay == null && !new[] { "fuel", "pvp", "debug", "promo" }.Any(args.Contains))
				{
					// A returning player's start: the player taps a tile and plays its battle as the first one.
					Tiles();
					Battle(true);
					BattleEndDemo.AfterBattle();
				}
				if (args.Contains("fuel") && MapShows) SocialDemo.Fuel();
				if (args.Contains("analytics")) SocialDemo.Analytics();
				if (args.Contains("pvp") && MapShows)
					PvpDemo.Run();
				if (args.Contains("debug") && MapShows)
					DebugDemo.Run();
				if (args.Contains("promo") && MapShows)
					PromoDemo.Run();
				PlayerLoop.SendApplicationQuit();
			}
			return 0;
		}

		/// <summary>
		/// The boot scene's next scene, the map, loaded through the game's scene switching. The
		/// player taps the button of each menu the map presents; BattleScene builds the battle's scene.
		/// </summary>
		static bool Map()
		{
			Console.WriteLine("== map ==");
			MapScene.Register();
			BattleScene.Register();
			var battleLoaded = false;
			SceneManager.sceneLoaded += (scene, mode) => battleLoaded |= scene.name == BattleScene.Name;
			Console.WriteLine("privacy: " + PrivacyManager.Instance.PrivacyState);
			PrivacyManager.Instance.Accepted += () => Console.WriteLine("privacy accepted");
			SceneSwitcher.Instance.LoadScene(MapScene.Name, () =>
			{
				var music = UnityEngine.Object.FindObjectOfType<AudioSource>();
				Console.WriteLine("map scene loaded; music: " + music.clip.name + (music.isPlaying ? " playing" : " not playing"));
				MenuManager.Instance.AllMenusClosed += () => Console.WriteLine("all menus closed");
			}, false);
			for (var frame = 0; frame < 900 && !battleLoaded; frame++)
			{
				PlayerLoop.RunFrame(1f / 30f);
				if (MapShown())
				{
					break;
				}
			}
			return battleLoaded;
		}

		static readonly HashSet<CommonMenu> shown = new HashSet<CommonMenu>();

		/// <summary>
		/// The map is loaded and has shown its unlockables.
		/// </summary>
		internal static bool MapShows
		{
			get { return MapLoader.Instance != null && MapLoader.Instance.IsShowUnlockablesFinished; }
		}

		/// <summary>
		/// The player taps the button of each menu presented (in a conflict of saves, a choice).
		/// </summary>
		internal static void TapMenus()
		{
			shown.RemoveWhere(m => !m.IsShowing);
			foreach (var menu in UnityEngine.Object.FindObjectsOfType<CommonMenu>().Where(m => m.IsShowing && shown.Add(m)))
			{
				Console.WriteLine("menu presented: " + menu.GetType().Name + (menu is ConflictSaveMenu ? "" : " (button tapped)"));
				if (menu is ConflictSaveMenu) CloudDemo.Choose((ConflictSaveMenu)menu);
				else menu.GetComponentInChildren<Button>().onClick.Invoke();
			}
		}

		/// <summary>
		/// The player taps the menus the map presents; true once the map shows, with its bars and
		/// the sounds played.
		/// </summary>
		static bool MapShown()
		{
			TapMenus();
			if (MapShows && MenuManager.Instance.GetComponentsInChildren<CommonMenu>().All(m => !m.IsShowing))
			{
				Console.WriteLine("coins bar: " + UnityEngine.Object.FindObjectOfType<CurrencyBar>().GetComponentInChildren<TextV2>().text + ", fuel bar: " + UnityEngine.Object.FindObjectOfType<FuelBar>().GetComponentInChildren<TextV2>().text);
				Console.WriteLine("sounds played: " + string.Join(", ", Played(UnityEngine.Object.FindObjectOfType<SoundsCommon>())));
				Console.WriteLine("map shown: set " + SetManager.Instance.ActiveSet + ", " + MissionsStorage.Instance.GetEarnedStars(SetManager.Instance.ActiveSet) + " of " + MissionsStorage.Instance.GetMaxStars(SetManager.Instance.ActiveSet) + " stars");
				return true;
			}
			return false;
		}

		/// <summary>
		/// The map after the battle: once it shows, the player taps a tile that isn't clickable, then
		/// the last clickable one (the next mission), whichever they are on the save, until a battle loads.
		/// </summary>
		static void Tiles()
		{
			Console.WriteLine("== tiles ==");
			PlayerLoop.RunUntil(MapShown, 900);
			var tiles = UnityEngine.Object.FindObjectOfType<Map>().Tiles.GetComponentsInChildren<Button>();
			Console.WriteLine("tiles: " + string.Join(", ", tiles.Select(t => t.GetComponentInChildren<TextV2>().text + (t.interactable ? " (clickable)" : ""))));
			foreach (var tile in new[] { tiles.FirstOrDefault(t => !t.interactable), tiles.LastOrDefault(t => t.interactable) }.Where(t => t != null))
			{
				var number = tile.GetComponentInChildren<TextV2>().text;
				tile.onClick.Invoke();
				PlayerLoop.RunFrames(2);
				Console.WriteLine("tile " + number + " tapped: " + (GameController.Instance != null ? "mission " + GameController.Settings.Mission.Id + "'s battle loaded" : "nothing starts"));
				if (GameController.Instance != null) break;
			}
		}

		/// <summary>
		/// The battle the map asked for, played to its end. To win, the player taps the unit buttons
		/// whenever a unit can be paid, and taps the enemy for Bill's shots; to lose, taps nothing.
		/// </summary>
		internal static void Battle(bool sendUnits)
		{
			Console.WriteLine("== battle ==");
			var controller = GameController.Instance;
			var ended = false;
			controller.BattleEnded += () =>
			{
				ended = true;
				Console.WriteLine("BattleEnded: " + controller.BattleState + " at " + Time.time.ToString("0.0") + " s; player's base " + controller.HumanBase.HealthPoints.Current + " hp, enemy's base " + controller.ZombieBase.HealthPoints.Current + " hp");
			};
			var seen = new HashSet<ICommonBehaviour>();
			var water = controller.LeftTeam.WaterManager;
			var rage = -1;
			for (var frame = 0; frame < 30 * 600 && !ended; frame++)
			{
				PlayerLoop.RunFrame(1f / 30f);
				if (frame == 0)
				{
					Console.WriteLine("mission " + GameController.Settings.Mission.Id + " (" + GameController.Settings.Mode + "): " + controller.BattleState + "; waves: start '" + GameController.Settings.Mission.ZombieStartWave + "', main '" + GameController.Settings.Mission.ZombieMainWave + "', final '" + GameController.Settings.Mission.ZombieFinalWave + "'");
					Console.WriteLine("unit buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<UnitButton>().Select(b => b.CreatureType + " " + UnitsManager.Instance.GetUnitCost(b.CreatureType).Amount)));
				}
				foreach (var unit in controller.UnitRegister.Units.Where(seen.Add).OfType<CommonUnitBehaviour>())
				{
					Console.WriteLine(Time.time.ToString("0.0") + " s: " + unit.name + " (" + unit.Team + ") out at x " + unit.XYZ.x.ToString("0"));
					unit.Died += u => Console.WriteLine(Time.time.ToString("0.0") + " s: " + u.name + " died");
				}
				if (sendUnits)
				{
					foreach (var button in UnityEngine.Object.FindObjectsOfType<UnitButton>())
					{
						var before = water.Water.Resource;
						button.GetComponent<Button>().onClick.Invoke();
						if (water.Water.Resource < before)
						{
							Console.WriteLine(Time.time.ToString("0.0") + " s: " + button.CreatureType + " sent, courage " + before + " -> " + water.Water.Resource);
						}
					}
					// The player taps the enemy nearest the bus for Bill while there is Rage for a shot.
					var enemy = controller.UnitRegister.Units.Where(u => u.Team == UnitTeam.Right && u.Type != UnitType.Base && !u.IsDead).OrderBy(u => u.XYZ.x).FirstOrDefault();
					if (enemy != null && water.Rage.Resource >= UnitsManager.Instance.GetUnitCost(CreatureTemplate.CreatureType.h_bill).Rage)
					{
						UnityEngine.Object.FindObjectOfType<BillBehaviour>().DoManualShoot(enemy.XYZ);
					}
				}
				if (water.Rage.Resource != rage)
				{
					Console.WriteLine(Time.time.ToString("0.0") + " s: rage " + water.Rage.Resource);
					rage = water.Rage.Resource;
				}
			}
			Console.WriteLine("battle state: " + controller.BattleState);
		}

		/// <summary>
		/// The player's currencies and items.
		/// </summary>
		internal static string Wallet()
		{
			return "coins " + MoneyManager.Instance.Coins + ", prem " + MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem) + ", items " + string.Join(" ", ItemStorage.Instance.AvailableInventory.Select(i => i.Item.Id));
		}

		/// <summary>
		/// The names of the clips that the sources of a sounds object played, in order.
		/// </summary>
		internal static IEnumerable<string> Played(Component sounds)
		{
			return sounds.GetComponents<AudioSource>().SelectMany(a => a.PlayedClips).Select(c => c.name);
		}

		/// <summary>
		/// The device's user taps OK on the alert shown, if any.
		/// </summary>
		internal static void TapAlert()
		{
			if (IOSDevice.AlertMessage() != null)
			{
				Console.WriteLine("alert: " + IOSDevice.AlertMessage() + " (OK tapped)");
				IOSDevice.TapAlertButton(true);
			}
		}

		/// <summary>
		/// The boot scene: the Game object boots the game; frames run until the loading ends. The
		/// device's user taps OK on an alert.
		/// </summary>
		static void Boot()
		{
			Console.WriteLine("== boot ==");
			var loaded = false;
			ConfigAndDateLoader.Instance.Loaded += () => loaded = true;
			new GameObject("Game").AddComponent<Game>();
			for (var frame = 0; frame < 3000 && !loaded && ConfigAndDateLoader.Instance.AllLoadStatus != ConfigAndDateLoader.LoadOperation.Failed; frame++)
			{
				PlayerLoop.RunFrame(1f / 30f);
				TapAlert();
				Thread.Sleep(5);
			}
			var loader = ConfigAndDateLoader.Instance;
			Console.WriteLine("config loaded: " + loader.IsConfigLoaded + ", date: " + loader.DateLoadStatus + ", Loaded raised: " + loaded);
			if (!loaded)
			{
				return;
			}
			Console.WriteLine("server date: " + loader.NTPBasedDate.ToString("u"));
			foreach (var mission in MissionsStorage.Instance.Missions.Values)
			{
				Console.WriteLine("mission " + mission.Id + ": complexity " + mission.MissionComplexity + ", coins " + mission.FirstCoins + "/" + mission.NextCoins + ", xp " + mission.FirstXP + "/" + mission.NextXP + ", items " + mission.RewardItems);
			}
			Console.WriteLine("battle deck: " + string.Join(" ", UnitsManager.Instance.UnitsSelectedForBattle));
			Console.WriteLine("car parts owned: " + CarPartsManager.Instance.OwnedPartsCount);
			Console.WriteLine("weekly event: " + WeeklyEventManager.Instance.EventData.EventState + " (event " + WeeklyEventManager.Instance.EventData.CurrentEventId + ")");
			Console.WriteLine("seller: unlocked " + SellerManager.Instance.IsSellerUnlocked);
		}
	}
}
