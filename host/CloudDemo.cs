// `-- played cloud`: the cloud save. The host signs the player in to Game Center before the map loads
// and plays the other device: once the map's first sync has put the save in the Cognito service
// stand-in, another device saves more coins. The map's next sync finds both saves changed and its
// ConflictSaveMenu asks the player, who keeps the other device's save.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class CloudDemo
	{
		static bool anotherDeviceSaved;

		public static void Run()
		{
			Console.WriteLine("== cloud save ==");
			SyncManager.Instance.SyncStateChanged += OnSyncStateChanged;
			Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => Console.WriteLine("Game Center player: " + Leaderboards.LeaderboardService.Instance.PlayerId));
		}

		static void OnSyncStateChanged(SyncManager.SyncState state)
		{
			Console.WriteLine("sync state: " + state);
			if (state != SyncManager.SyncState.Ok || anotherDeviceSaved)
			{
				return;
			}
			anotherDeviceSaved = true;
			var save = JObject.Parse(Servers.CognitoService.Records(SyncManager.Instance.UserId, "daq")["json"]);
			Console.WriteLine("identity: " + SyncManager.Instance.UserId + ", coins in the cloud: " + save["MoneyManager.coins_acc"]);
			save["MoneyManager.coins_acc"] = (int)save["MoneyManager.coins_acc"] + 1000;
			Servers.CognitoService.Put(SyncManager.Instance.UserId, "daq", "json", save.ToString());
			Console.WriteLine("another device saved " + save["MoneyManager.coins_acc"] + " coins");
		}

		/// <summary>
		/// The player reads both saves, taps the other device's and confirms.
		/// </summary>
		public static void Choose(ConflictSaveMenu menu)
		{
			var views = menu.GetComponentsInChildren<SaveView>();
			foreach (var view in views)
			{
				Console.WriteLine("  save: " + string.Join(" | ", view.GetComponentsInChildren<TextV2>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t))));
			}
			views[1].GetComponentInChildren<Toggle>().isOn = true;
			menu.GetComponentsInChildren<Button>().First(b => b.name == "buttonConfirm").onClick.Invoke();
			Console.WriteLine("  the other device's save tapped, confirmed");
		}

		/// <summary>
		/// Once the map shows: its sync ends (the player choosing in its conflict menu) and the HUD shows
		/// the loaded coins.
		/// </summary>
		public static void AfterMap()
		{
			PlayerLoop.RunUntil(() =>
			{
				Program.TapMenus();
				return SyncManager.Instance.State == SyncManager.SyncState.Ok || SyncManager.Instance.State == SyncManager.SyncState.Failed;
			}, 900);
			Console.WriteLine("sync state: " + SyncManager.Instance.State + ", identity: '" + SyncManager.Instance.UserId + "', coins: " + MoneyManager.Instance.Coins + ", coins bar: " + MenuManager.Instance.CoinsBar.GetComponentInChildren<TextV2>().text);
		}
	}
}
