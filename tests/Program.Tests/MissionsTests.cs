/*
 * Tests for mission config loading, mission rewards, star counts and saved mission results. Start
 * resets the process through NewStart, boots the Game object, asserts that the save loaded and
 * returns the MissionsStorage singleton. Calling Start again with the same folder reloads what the
 * last run wrote, which is how results are shown to survive a new start. StartBattle builds a
 * disabled GameController with a left-team base; the tests call it before AddMissionLoss and
 * AddMissionExit. The config tests copy the bundled config dictionary from NewStart.Config and
 * remove one key or field at a time, so each rejection comes from that single removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;
using UnityEngine;
using Xunit;

public class MissionsTests
{
	/// <summary>
	/// With a null folder, NewStart.Run makes a new empty one, so the save starts fresh; passing a
	/// folder from an earlier run reloads that run's save.
	/// </summary>
	static MissionsStorage Start(string folder = null)
	{
		// Run returns the folder it actually used, so a null argument becomes the new temp folder
		// from here on.
		folder = NewStart.Run(folder);
		NewStart.StartGame();
		// A rejected config or a failed save load stops the test here rather than failing later on
		// a missing mission.
		Assert.True(SaveGameService.Instance.LoadUserData());
		return MissionsStorage.Instance;
	}

	static void StartBattle()
	{
		// The controller holds the battle's register and teams; no mission is fought.
		var controller = new GameObject("Battle").AddComponent<GameController>();
		// A disabled component gets no per-frame calls from the engine, so the controller only
		// holds state and does not run a battle.
		controller.enabled = false;
		var playerBase = new GameObject("Base").AddComponent<BaseBehaviour>();
		playerBase.Init(UnitTeam.Left, 100);
		controller.LeftTeam.Base = playerBase;
	}

	[Fact]
	public void J4_ConfigMissionsGiveRewardsAndResultsSurviveANewStart()
	{
		var folder = NewStart.Run();
		var missions = Start(folder);
		// Keys come in config order; the PVP mission id and mission 195 sit among the ordinary
		// missions.
		Assert.Equal(new[] { 1, 2, 3, PVPManager.PVPMissionId, 195 }, missions.Missions.Keys);
		var mission = missions.GetMission(2);
		Assert.Equal(2, mission.MissionComplexity);
		// A win pays 150 coins for mission 2 and a loss pays 30, from the same mission entry.
		Assert.Equal(150, mission.GetReward(true).Currencies[InGameCurrencies.Coins]);
		Assert.Equal(30, mission.GetReward(false).Currencies[InGameCurrencies.Coins]);
		Assert.Equal(new[] { 15, 3 }, new[] { mission.FirstXP, mission.NextXP });
		var items = missions.CalcPossibleMissionReward(mission).Items;
		Assert.Equal(new[] { "fuel", "medkit" }, items.Select(i => i.Item.Id));
		Assert.Equal(new[] { 50, 20 }, items.Select(i => i.RealChance));

		missions.AddMissionWin(1, 3, 100);
		missions.AddMissionWin(2, 2, 60);
		StartBattle();
		missions.AddMissionLoss(3, 0);
		missions.AddMissionExit(3, 0);

		missions = Start(folder);
		Assert.Equal(new[] { 3, 2, 0 }, new[] { 1, 2, 3 }.Select(missions.GetStarCount));
		Assert.Equal(new[] { 1, 1, 0 }, new[] { 1, 2, 3 }.Select(id => missions.GetMissionData(id).Wins));
		Assert.Equal(new[] { 1, 1, 2 }, new[] { 1, 2, 3 }.Select(id => missions.GetMissionData(id).Attempts));
		Assert.Equal(5, missions.GetTotalEarnedStars());
		Assert.Equal(2, missions.LastWonMissionId);
		Assert.Equal(1, missions.LastMaxStarsMissionId);
		Assert.Equal(0, missions.MissionIdToGiveReward);
		// After the reload the same items are offered at 60 and 30 instead of 50 and 20: each
		// chance is 10 points higher.
		Assert.Equal(new[] { 60, 30 }, missions.CalcPossibleMissionReward(mission).Items.Select(i => i.RealChance));
	}

	[Fact]
	public void AMissingRequiredKeyRejectsTheConfig()
	{
		NewStart.Run();
		var config = NewStart.Config();
		BattleParams.Instance.ClearLoadedItems();
		// The full config loads first, so every later throw can only come from the key taken out.
		Assert.True(BattleParams.Instance.LoadItems(config));
		Assert.Equal(new Vector3(1, 1, 1), BattleParams.Instance.InsectJumpColliderSize);
		// Keys with these prefixes are optional and are left out of the loop, because removing
		// them must not throw.
		var optional = new[] { "battleparam_onDeadConvertion_", "battleparam_sandWave_" };
		foreach (var key in config.Keys.Where(k => k.StartsWith("battleparam_") && !optional.Any(k.StartsWith)))
		{
			// Each pass works on a fresh copy, so only one key is missing at a time and the config
			// stays whole for the next pass.
			var without = new Dictionary<string, object>(config);
			without.Remove(key);
			Assert.Throws<KeyNotFoundException>(() => BattleParams.Instance.LoadItems(without));
		}

		var noParallax = new Dictionary<string, object>(config);
		noParallax.Remove("MissionsParallax_List");
		// Clearing first means items loaded earlier cannot hide the missing parallax list.
		MissionsStorage.Instance.ClearLoadedItems();
		Assert.Throws<KeyNotFoundException>(() => MissionsStorage.Instance.LoadItems(noParallax));

		var fields = new[] { "isAdditional", "backgroundName", "foregroundName", "withBarricade", "zombieBaseHp", "isEvent", "inBattleReward", "water", "coins", "xp", "missionTime", "set", "zombieSpawnDensity", "noiseLevel", "noiseWave" };
		foreach (var field in fields)
		{
			var mission = new Dictionary<string, object>((Dictionary<string, object>)config["mission_1"]);
			mission.Remove(field);
			MissionsStorage.Instance.ClearLoadedItems();
			Assert.False(MissionsStorage.Instance.LoadItem("mission_1", mission));
			Assert.Null(MissionsStorage.Instance.GetMission(1));
		}
		// Coins given as a long, the form the config uses for integers, are rejected as well, so
		// the coins field must keep its configured form.
		var numberCoins = new Dictionary<string, object>((Dictionary<string, object>)config["mission_1"]) { ["coins"] = 100L };
		Assert.False(MissionsStorage.Instance.LoadItem("mission_1", numberCoins));

		var noMission1 = NewStart.Config();
		noMission1.Remove("mission_1");
		// The game boots with the bundled config. Only then is the trimmed config applied, and
		// loading the save without mission 1 throws.
		NewStart.Run();
		NewStart.StartGame();
		NewStart.ApplyConfig(noMission1);
		Assert.Throws<UnityException>(() => SaveGameService.Instance.LoadUserData());
	}

	[Fact]
	public void OptionalMissionFieldsDefaultAndParallaxFallsBack()
	{
		var missions = Start();
		var first = missions.GetMission(1);
		var second = missions.GetMission(2);
		// Mission 1 has no overlay colour in the config, so the property stays null instead of
		// taking a default colour.
		Assert.Null(first.CameraOverlayColor);
		Assert.Equal(new Color(1, 0.9f, 0.7f, 0.2f), second.CameraOverlayColor);
		// Missing sand cooldowns default to 0; mission 2 sets 20 and 40.
		Assert.Equal(new[] { 0, 0, 20, 40 }, new[] { first.SandEffecMinCooldown, first.SandEffecMaxCooldown, second.SandEffecMinCooldown, second.SandEffecMaxCooldown });
		Assert.Equal(new[] { 1 }, second.SandWavesVariants);
		Assert.Equal(new[] { 5, 2 }, new[] { first.WaterDropInterval, first.WaterPerDrop });
		Assert.False(first.MainWaveHasBandits);
		Assert.True(second.MainWaveHasBandits);
		// Mission 1 has no parallax of its own and falls back to "part0". Mission 2 names its sky,
		// but its far forest layer still falls back to "part1".
		Assert.Equal("part0", missions.GetMissionParallax(1, MissionsStorage.ParallaxLayer.Sky));
		Assert.Equal("desert_sky", missions.GetMissionParallax(2, MissionsStorage.ParallaxLayer.Sky));
		Assert.Equal("part1", missions.GetMissionParallax(2, MissionsStorage.ParallaxLayer.FarForest));

		var config = NewStart.Config();
		config["MissionsParallax_List"] = "2 2";
		missions.ClearLoadedItems();
		// xunit's Assert.Throws matches the exact type, so the malformed "2 2" list must throw a
		// plain Exception and not a subclass.
		Assert.Throws<Exception>(() => missions.LoadItems(config));
	}

	[Fact]
	public void StarsFollowTheBusHpAndBossesComeFromTheListOrTheStartWave()
	{
		var missions = Start();
		var normal = missions.GetMission(1);
		var guaranteedDamage = missions.GetMission(2);
		int Stars(MissionInfo mission, int hp)
		{
			// The bar starts full at 1000 and loses 1000 − hp, so Stars(m, 300) leaves 300 of
			// 1000.
			var busHp = new HealthPoints(1000, 0);
			busHp.Subtract(1000 - hp);
			return missions.GetStarCountForBusHP(busHp, mission);
		}
		// Full health gives 3 stars, and any damage drops to 2: 999 gives 2. Then 300 still gives
		// 2, but 299 gives 1.
		Assert.Equal(new[] { 3, 2, 2, 1 }, new[] { 1000, 999, 300, 299 }.Select(hp => Stars(normal, hp)));
		// Mission 2 keeps 3 stars down to 10 hp and drops straight to 1 at 9 hp, never giving 2.
		Assert.Equal(new[] { 3, 3, 1 }, new[] { 1000, 10, 9 }.Select(hp => Stars(guaranteedDamage, hp)));
		// Missions 2 and 3 count as boss missions and mission 1 does not.
		Assert.Equal(new[] { false, true, true }, new[] { 1, 2, 3 }.Select(id => missions.IsBossMission(missions.GetMission(id))));
	}

	[Fact]
	public void StarsOnlyRiseAndEventsTellTheChange()
	{
		var missions = Start();
		Assert.True(missions.IsMissionLockedByStars(missions.GetMission(3)));
		var won = new List<string>();
		var totals = new List<string>();
		missions.MissionWon += (id, stars, oldRecord, newRecord) => won.Add(id + ":" + stars + ":" + oldRecord + ":" + newRecord);
		missions.TotalEarnedStarsChanged += (oldTotal, newTotal) => totals.Add(oldTotal + ">" + newTotal);
		missions.AddMissionWin(1, 2, 50);
		// A worse second win on mission 1 still raises MissionWon, but the record stays at 2. The
		// total does not change, so no second total event follows: "1:1:2:2" and only "0>2",
		// "2>5".
		missions.AddMissionWin(1, 1, 10);
		missions.AddMissionWin(2, 3, 100);
		Assert.Equal(new[] { "1:2:0:2", "1:1:2:2", "2:3:0:3" }, won);
		Assert.Equal(new[] { "0>2", "2>5" }, totals);
		// Mission 2 is the last mission won for the first time, and its reward is the one waiting
		// to be given.
		Assert.Equal(2, missions.LastFirstWonMissionId);
		Assert.Equal(2, missions.MissionIdToGiveReward);
		Assert.Equal(MissionsStorage.MissionResult.Win, missions.LastMissionResult);
		Assert.False(missions.IsMissionLockedByStars(missions.GetMission(3)));
		// Two distinct missions are won, so at least 2 holds and at least 3 does not.
		Assert.True(missions.WonAtLeastNMissions(2));
		Assert.False(missions.WonAtLeastNMissions(3));
	}

	[Fact]
	public void GivenRewardItemsAreNotRolledAgain()
	{
		var folder = NewStart.Run();
		var missions = Start(folder);
		var mission = missions.GetMission(3);
		// The actual roll for mission 3 gives one medkit, the item at config index 0.
		var reward = missions.CalcActualMissionReward(mission);
		Assert.Equal(1, reward.Reward.Items.Single(i => i.Key.Id == "medkit").Value);
		// The index of each rolled item is stored in the mission data; here it is index 0.
		reward.SaveItemIndicesToGiveAfterMission(missions.GetMissionData(3));
		Assert.Equal(new[] { 0 }, missions.ItemIndicesToGiveAfterMission);
		reward.RegisterRewardItemsGiven(missions.GetMissionData(3));
		// Registering the same reward as given a second time throws, so items cannot be given
		// twice.
		Assert.Throws<InvalidOperationException>(() => reward.RegisterRewardItemsGiven(missions.GetMissionData(3)));
		StartBattle();
		// Ending the mission writes the save that the next Start reloads.
		missions.AddMissionExit(3, 0);

		missions = Start(folder);
		Assert.Equal(new[] { 0 }, missions.ItemIndicesToGiveAfterMission);
		// The given item's slot becomes null instead of being removed, so the other items keep
		// their indices.
		Assert.Equal(new MissionsStorage.PossibleMissionReward.PossibleRewardItem[] { null }, missions.CalcPossibleMissionReward(missions.GetMission(3)).Items);
		// With its only item already given, mission 3 rolls no items.
		Assert.Empty(missions.CalcActualMissionReward(missions.GetMission(3)).Reward.Items);

		// An unknown item keeps its place, so fuel stays at its config index.
		missions.GetMission(3).RewardItems = "medkit 100;nothing 50;fuel 100";
		var items = missions.CalcPossibleMissionReward(missions.GetMission(3)).Items;
		Assert.Equal(2, items.FindIndex(i => i != null && i.Item.Id == "fuel"));
	}
}
