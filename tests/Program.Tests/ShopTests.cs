using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using Xunit;

public class ShopTests
{
	[Fact]
	public void PVPRewardsParseEachLeaguesRewards()
	{
		var config = Config();
		Apply(config, ItemStorage.Instance, PVPRewards.Instance);

		var cool = PVPRewards.Instance.GetReward(PVPRewards.RewardType.CoolReward, 2);
		Assert.Equal(40, cool.Currencies[InGameCurrencies.Prem]);
		Assert.Equal(3, cool.RandomItems.Single().Count);
		var simple = PVPRewards.Instance.GetReward(PVPRewards.RewardType.SimpleReward, 2);
		Assert.Equal(1000, simple.Currencies[InGameCurrencies.Coins]);
		Assert.Equal(new[] { "gasmask" }, simple.ItemsList.Select(i => i.Id));
		Assert.Equal(30, PVPRewards.Instance.GetChance(3));
		Assert.Equal(2, PVPRewards.Instance.GetMaxItemsNumber(1));
	}

	[Fact]
	public void PVPRewardsPastTheLastLeagueOrUnloadedAreEmpty()
	{
		PVPRewards.Instance.ClearLoadedItems();
		Assert.Equal(-1, PVPRewards.Instance.GetChance(1));
		Assert.Equal(-1, PVPRewards.Instance.GetMaxItemsNumber(1));

		var config = Config();
		config.Remove("PVPLeague_2");
		Apply(config, ItemStorage.Instance, PVPRewards.Instance);
		Assert.Equal(-1, PVPRewards.Instance.GetChance(2));
		var reward = PVPRewards.Instance.GetReward(PVPRewards.RewardType.EndBattleReward, 3);
		Assert.Equal("", QuestRewardSaveToString.SaveToString(reward));
	}

	[Fact]
	public void ARewardStringReadsBackAsWritten()
	{
		Apply(Config(), ItemStorage.Instance);
		var reward = QuestReward.Parse("coins 10, item toolbox 2, prem 3, random item 1, coins 5, item toolbox 1");
		var text = QuestRewardSaveToString.SaveToString(reward);
		Assert.Equal("coins 15, prem 3, item toolbox 3, random item 1", text);
		Assert.Equal(text, QuestRewardSaveToString.SaveToString(QuestReward.Parse(text)));

		var sum = reward + QuestReward.Parse("prem 1, item bandage 1");
		Assert.Equal("coins 15, prem 4, item toolbox 3, item bandage 1, random item 1", QuestRewardSaveToString.SaveToString(sum));
	}

	[Fact]
	public void ABadRewardEntryThrowsNamingWhereItCameFrom()
	{
		var config = Config();
		config["PVPLeague_1"] = new Dictionary<string, object>((Dictionary<string, object>)config["PVPLeague_1"]) { ["SimpleReward"] = "coins 5, item rope 1" };
		Apply(config, ItemStorage.Instance, PVPRewards.Instance);
		var e = Assert.Throws<FormatException>(() => PVPRewards.Instance.GetReward(PVPRewards.RewardType.SimpleReward, 1));
		Assert.Contains("item rope 1", e.Message);
		e = Assert.Throws<FormatException>(() => QuestReward.Parse("gold 5", "somewhere"));
		Assert.Contains("somewhere", e.Message);
	}

	[Fact]
	public void SellerCapsFollowThePlayersRankFromTheSave()
	{
		var folder = NewStart.Run();
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"RankStorage.xp\": 150}");
		NewStart.StartGame();
		var config = Config();
		config["rank_levelsXp"] = "100 200 300 400";
		Apply(config, RankStorage.Instance, SellerLimits.Instance);
		Assert.True(SaveGameService.Instance.LoadUserData());
		Assert.Equal(2, RankStorage.Instance.PlayerLevel);
		Assert.Equal(600, SellerLimits.Instance.GetCurrentRankLimit().CoinsForBuy);
		Assert.Equal(2, SellerLimits.Instance.GetCurrentRankLimit().CountItemsForSell);

		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"RankStorage.xp\": 950}");
		Assert.True(SaveGameService.Instance.LoadUserData());
		Assert.Equal(4, RankStorage.Instance.PlayerLevel);
		Assert.Equal(8, SellerLimits.Instance.GetCurrentRankLimit().CountItemsForBuy);
	}

	[Fact]
	public void SellerLimitsRequireTheFirstRank()
	{
		var config = Config();
		config.Remove("sellerLimit_1");
		SellerLimits.Instance.ClearLoadedItems();
		Assert.Throws<KeyNotFoundException>(() => SellerLimits.Instance.LoadItems(config));
	}

	/// <summary>
	/// This helper's config fragment as WebConfigLoader hands it on: integers as long, objects as
	/// dictionaries, arrays as lists.
	/// </summary>
	internal static Dictionary<string, object> Config()
	{
		var path = Path.Combine(AppContext.BaseDirectory, "Resources", "config-parts", "b.json");
		return (Dictionary<string, object>)Flat(JObject.Parse(File.ReadAllText(path)));
	}

	private static object Flat(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Flat(p.Value));
			case JTokenType.Array:
				return token.Select(Flat).ToList();
			case JTokenType.Integer:
				return token.Value<long>();
			default:
				return ((JValue)token).Value;
		}
	}

	/// <summary>
	/// What WebConfigLoader does with each reader.
	/// </summary>
	internal static void Apply(Dictionary<string, object> config, params CommonReader[] readers)
	{
		foreach (var reader in readers)
		{
			reader.ClearLoadedItems();
		}
		foreach (var reader in readers.Where(r => !r.LoadItems(config)).ToList())
		{
			foreach (var pair in config.Where(p => p.Key.StartsWith(reader.ItemPrefix)))
			{
				Assert.True(reader.LoadItem(pair.Key, pair.Value));
			}
		}
	}
}
