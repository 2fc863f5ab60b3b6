// `-- cloud`: the cloud save. The host signs the player in to Game Center; the save syncs through
// the Cognito service stand-in; then another device saves more coins and the next sync loads them.
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Host
{
	public static class CloudDemo
	{
		public static void Run()
		{
			Console.WriteLine("== cloud save ==");
			SyncManager.Instance.SyncStateChanged += s => Console.WriteLine("sync state: " + s);
			Leaderboards.LeaderboardService.Instance.AuthenticateWithUI(() => Console.WriteLine("Game Center player: " + Leaderboards.LeaderboardService.Instance.PlayerId));
			Sync();
			Console.WriteLine("identity: " + SyncManager.Instance.UserId + ", coins in the cloud: " + JObject.Parse(Servers.CognitoService.Records(SyncManager.Instance.UserId, "daq")["json"])["MoneyManager.coins_acc"]);

			var save = JObject.Parse(Servers.CognitoService.Records(SyncManager.Instance.UserId, "daq")["json"]);
			save["MoneyManager.coins_acc"] = MoneyManager.Instance.Coins + 1000;
			Servers.CognitoService.Put(SyncManager.Instance.UserId, "daq", "json", save.ToString());
			Console.WriteLine("another device saved " + save["MoneyManager.coins_acc"] + " coins");
			SyncManager.Instance.IsAllowedToWriteLocalOnSync = true;
			Sync();
			Console.WriteLine("coins: " + MoneyManager.Instance.Coins);
		}

		static void Sync()
		{
			SyncManager.Instance.Synchronize();
			PlayerLoop.RunUntil(() => !AWSCognito.Instance.IsSyncInProgress);
		}
	}
}
