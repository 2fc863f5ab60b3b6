/*
 * Tests for the shop, the seller, seller limits and PvP rewards, driven by the bundled config and
 * by save files written straight into the start folder. Most tests copy the config from Config(),
 * edit or drop keys, and feed it to the readers through Apply, which loads it in two passes. Tests
 * that use the save start a game, load the config and then call LoadUserData, in that order, so
 * the readers are ready when the save data arrives. Reward results are compared through the
 * strings QuestRewardSaveToString writes, which merge duplicate entries and fix their order.
 */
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
		// Both readers are cleared and loaded together, so the item ids used in the league
		// rewards, such as gasmask, are known when those rewards are read.
		Apply(config, ItemStorage.Instance, PVPRewards.Instance);

		// League 2's cool reward gives 40 prem and one random-item entry with a count of 3.
		var cool = PVPRewards.Instance.GetReward(PVPRewards.RewardType.CoolReward, 2);
		Assert.Equal(40, cool.Currencies[InGameCurrencies.Prem]);
		Assert.Equal(3, cool.RandomItems.Single().Count);
		var simple = PVPRewards.Instance.GetReward(PVPRewards.RewardType.SimpleReward, 2);
		Assert.Equal(1000, simple.Currencies[InGameCurrencies.Coins]);
		Assert.Equal(new[] { "gasmask" }, simple.ItemsList.Select(i => i.Id));
		// The chance and the item cap are looked up by league number, as rewards are.
		Assert.Equal(30, PVPRewards.Instance.GetChance(3));
		Assert.Equal(2, PVPRewards.Instance.GetMaxItemsNumber(1));
	}

	[Fact]
	public void PVPRewardsPastTheLastLeagueOrUnloadedAreEmpty()
	{
		// With nothing loaded, both lookups return -1 rather than throwing.
		PVPRewards.Instance.ClearLoadedItems();
		Assert.Equal(-1, PVPRewards.Instance.GetChance(1));
		Assert.Equal(-1, PVPRewards.Instance.GetMaxItemsNumber(1));

		var config = Config();
		// With league 2 gone, league 2 has no chance and league 3's reward writes as an empty
		// string.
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
		// The parser merges repeated entries: coins 10 and 5 become coins 15, and toolbox 2 and 1
		// become toolbox 3. The written string always lists coins, then prem, then items, then
		// random items, whatever the input order.
		var reward = QuestReward.Parse("coins 10, item toolbox 2, prem 3, random item 1, coins 5, item toolbox 1");
		var text = QuestRewardSaveToString.SaveToString(reward);
		Assert.Equal("coins 15, prem 3, item toolbox 3, random item 1", text);
		// Parsing the written string and writing it again gives the same text.
		Assert.Equal(text, QuestRewardSaveToString.SaveToString(QuestReward.Parse(text)));

		// The sum keeps toolbox in its place and appends bandage as a new item after it, and prem
		// 3 plus 1 becomes 4.
		var sum = reward + QuestReward.Parse("prem 1, item bandage 1");
		Assert.Equal("coins 15, prem 4, item toolbox 3, item bandage 1, random item 1", QuestRewardSaveToString.SaveToString(sum));
	}

	[Fact]
	public void ABadRewardEntryThrowsNamingWhereItCameFrom()
	{
		var config = Config();
		// The league entry is copied before it is edited, so the shared config dictionary
		// underneath is left as it was. "rope" is not a known item.
		config["PVPLeague_1"] = new Dictionary<string, object>((Dictionary<string, object>)config["PVPLeague_1"]) { ["SimpleReward"] = "coins 5, item rope 1" };
		Apply(config, ItemStorage.Instance, PVPRewards.Instance);
		// The bad entry is read without error; the FormatException, which quotes the entry, only
		// comes when the reward is requested.
		var e = Assert.Throws<FormatException>(() => PVPRewards.Instance.GetReward(PVPRewards.RewardType.SimpleReward, 1));
		Assert.Contains("item rope 1", e.Message);
		// The second Parse argument names the source, and the exception message includes it.
		e = Assert.Throws<FormatException>(() => QuestReward.Parse("gold 5", "somewhere"));
		Assert.Contains("somewhere", e.Message);
	}

	[Fact]
	public void SellerCapsFollowThePlayersRankFromTheSave()
	{
		var folder = NewStart.Run();
		// The save is written before the game starts. With levels at 100 200 300 400, 150 xp gives
		// level 2.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"RankStorage.xp\": 150}");
		NewStart.StartGame();
		var config = Config();
		config["rank_levelsXp"] = "100 200 300 400";
		// At level 2 the seller's limits are 600 coins for buying and 2 items for selling.
		Apply(config, RankStorage.Instance, SellerLimits.Instance);
		Assert.True(SaveGameService.Instance.LoadUserData());
		Assert.Equal(2, RankStorage.Instance.PlayerLevel);
		Assert.Equal(600, SellerLimits.Instance.GetCurrentRankLimit().CoinsForBuy);
		Assert.Equal(2, SellerLimits.Instance.GetCurrentRankLimit().CountItemsForSell);

		// Loading a new save again moves the rank to level 4 at 950 xp, and the limits move with
		// it.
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
		// Clearing first means the exception comes from this load and not from an earlier one.
		SellerLimits.Instance.ClearLoadedItems();
		Assert.Throws<KeyNotFoundException>(() => SellerLimits.Instance.LoadItems(config));
	}

	[Fact]
	public void SellerSlotsComeFromSellerDropSaveAndRenewAtMidnight()
	{
		// At 22:30 server time, the next midnight refresh is 90 minutes away.
		var folder = StartWithConfig(new DateTime(2026, 3, 10, 22, 30, 0));
		var seller = SellerManager.Instance;
		Assert.Equal(5, seller.SlotsToGenerate);
		Assert.True(seller.IsNew);
		Assert.Equal(TimeSpan.FromMinutes(90), seller.TimeRemainingUntilItemsRefresh);
		var slots = Slots();
		// Slots 3 and 4 hold fixed entries from seller_drop. The first three are drawn: two single
		// items and a pair, with no item repeated across them.
		Assert.Equal("item bandage 3", slots[3]);
		Assert.Equal("prem 5", slots[4]);
		var picked = Enumerable.Range(0, 3).Select(i => seller.GetSellSlotInfo(i).ItemsList.ToList()).ToList();
		Assert.Equal(new[] { 1, 1, 2 }, picked.Select(p => p.Count));
		Assert.Empty(picked[2].Intersect(picked[0].Concat(picked[1])));
		Assert.NotEqual(picked[0][0], picked[1][0]);

		// Records one sale in slot 0 and clears the new flag before saving, so both can be checked
		// after a reload.
		seller.AddSellCount(0);
		seller.SetIsNewState(false);
		SaveGameService.Instance.SaveUserData("test");
		var server = JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveServer.json")));
		// The save keeps every slot's reward string and a sale count for each slot.
		Assert.Equal(slots, server["Seller.SellSlotsV2"].ToObject<string[]>());
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, server["Seller.SellCounts"].ToObject<int[]>());

		// A restart on the same day keeps the saved slots, the cleared new flag and the used-up
		// sale.
		StartWithConfig(new DateTime(2026, 3, 10, 23, 59, 0), folder);
		seller = SellerManager.Instance;
		Assert.Equal(slots, Slots());
		Assert.False(seller.IsNew);
		Assert.True(seller.IsSellsLimitReached(0));
		// A check before midnight changes nothing. The first check after midnight draws the slots
		// again, raises ItemsChanged once, sets the new flag and resets the sale counts.
		Assert.False(seller.CheckDateForGenerateSlots(new DateTime(2026, 3, 10, 23, 59, 59)));

		var changed = 0;
		seller.ItemsChanged += () => changed++;
		Assert.True(seller.CheckDateForGenerateSlots(new DateTime(2026, 3, 11, 0, 0, 1)));
		Assert.Equal(1, changed);
		Assert.True(seller.IsNew);
		Assert.False(seller.IsSellsLimitReached(0));
	}

	[Fact]
	public void SavedSellerSlotsAreRegeneratedOnANewDayAnOldSaveOrAnotherSlotCount()
	{
		var today = new DateTime(2026, 3, 10, 12, 0, 0);
		var folder = StartWithConfig(today);
		// The one sale recorded in slot 0 fills it, so a slot 0 that is not at its limit after a
		// restart shows that the slots were drawn again.
		SellerManager.Instance.AddSellCount(0);
		SaveGameService.Instance.SaveUserData("test");
		var save = File.ReadAllText(Path.Combine(folder, "SaveServer.json"));

		// Eleven hours later is still the same day, so the slots are kept. Twelve hours later is
		// past midnight, so they are drawn again.
		Assert.False(SlotsRegenerated(folder, save, today.AddHours(11), null));
		Assert.True(SlotsRegenerated(folder, save, today.AddHours(12), null));
		var oldSave = JObject.Parse(save);
		// An older save version also forces the slots to be drawn again.
		oldSave["SyncManager.SaveGameVersion"] = 11000;
		Assert.True(SlotsRegenerated(folder, oldSave.ToString(), today, null));
		// A seller_drop of a different length forces new slots, and the slot count follows the new
		// list (2).
		Assert.True(SlotsRegenerated(folder, save, today, new List<object> { "coins 10", "prem 1" }));
		Assert.Equal(2, SellerManager.Instance.SlotsToGenerate);
	}

	[Fact]
	public void SellerStaysLockedBelowItsStars()
	{
		var folder = NewStart.Run();
		// The seller needs its configured stars across the unlocked missions. With 3 + 2 it stays
		// locked, and with 3 + 3 it opens.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"Missions.IsUnlocked_lst\": \"1,2\", \"Missions.Stars.1\": 3, \"Missions.Stars.2\": 2}");
		StartWithConfig(new DateTime(2026, 3, 10), folder);
		Assert.False(SellerManager.Instance.IsSellerUnlocked);
		Assert.False(SellerManager.Instance.PlayerCanBuyCurrencyFromSeller(InGameCurrencies.Prem));

		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"Missions.IsUnlocked_lst\": \"1,2\", \"Missions.Stars.1\": 3, \"Missions.Stars.2\": 3}");
		StartWithConfig(new DateTime(2026, 3, 10), folder);
		Assert.True(SellerManager.Instance.IsSellerUnlocked);
		// An open seller sells prem but not coins.
		Assert.True(SellerManager.Instance.PlayerCanBuyCurrencyFromSeller(InGameCurrencies.Prem));
		Assert.False(SellerManager.Instance.PlayerCanBuyCurrencyFromSeller(InGameCurrencies.Coins));

		var config = Config();
		// Without the stars key the seller reports itself locked.
		config.Remove("seller_starsToUnlock");
		Apply(config, SellerManager.Instance);
		Assert.False(SellerManager.Instance.IsSellerUnlocked);
	}

	[Fact]
	public void SellerTradesAreCappedByTheRankAndShiftPrices()
	{
		var folder = NewStart.Run();
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), "{\"RankStorage.xp\": 150}");
		StartWithConfig(new DateTime(2026, 3, 10), folder);
		var seller = SellerManager.Instance;
		// At level 2 the seller has 600 coins, and a gasmask at base price 100 first costs 100.
		Assert.Equal(600, seller.MoneyLeft);
		Assert.Equal(100, seller.GetBuyPrice("gasmask", 100));
		for (var i = 0; i < 4; i++)
		{
			seller.AddSellerPurchase("gasmask", 100);
		}
		// Four gasmask purchases lower its price to 64 and spend 400 of the 600 coins, leaving
		// 200. A price equal to what is left is allowed, and one more coin is not.
		Assert.Equal(64, seller.GetBuyPrice("gasmask", 100));
		Assert.Equal(200, seller.MoneyLeft);
		Assert.False(seller.IsBuyLimitReachedForPrice(200));
		Assert.True(seller.IsBuyLimitReachedForPrice(201));
		seller.GiveMoneyToSeller(50);
		seller.AddSellerPurchase("toolbox", 10);
		// After the money is topped up and a fifth purchase is made, the limit is reached even for
		// a price of 1.
		Assert.True(seller.IsBuyLimitReachedForPrice(1));

		// At this rank slot 2 takes two sales before it is full, and after two sales it prices a
		// base of 100 at 121.
		seller.AddSellCount(2);
		Assert.False(seller.IsSellsLimitReached(2));
		seller.AddSellCount(2);
		Assert.True(seller.IsSellsLimitReached(2));
		Assert.Equal(121, seller.GetSellPrice(2, 100));
	}

	[Fact]
	public void SellerSlotsNeedTheConfig()
	{
		NewStart.Run();
		// Generating slots with no seller config loaded throws.
		Assert.Throws<Exception>(() => SellerManager.Instance.GenerateSellSlots(new DateTime(2026, 3, 10)));
	}

	[Fact]
	public void ShopReadsItsBundlesPacksAndBoxTables()
	{
		NewStart.Run();
		NewStart.StartGame();
		Apply(Config(), ItemStorage.Instance, Shop.Instance);
		var shop = Shop.Instance;

		var starter = shop.GetShopBundleInfo(Shop.ShopBundleType.Starter);
		// The starter bundle gives currencies and two packs with image 0. A bundle with no config
		// entry is empty and has image -1.
		Assert.Equal("coins 2000, prem 20", QuestRewardSaveToString.SaveToString(starter.Currencies));
		Assert.Equal(2, starter.Packs);
		Assert.Equal(0, starter.Image);
		var unset = shop.GetShopBundleInfo(Shop.ShopBundleType.PremBundle5);
		Assert.True(unset.Currencies.IsEmpty);
		Assert.Equal(0, unset.Packs);
		Assert.Equal(-1, unset.Image);
		// Coin pack amounts are indexed from 0.
		Assert.Equal(new[] { 1000, 3000, 8000 }, Enumerable.Range(0, 3).Select(shop.GetCoinPackAmount));
		Assert.Equal(2, shop.LegendaryBoxesForIAP.ElementCount);
		Assert.Equal(1, shop.CoinPacksForCurrency.ElementCount);

		Assert.Equal(5, shop.GetChestCountInBoxPack(Shop.Box.LegBox));
		var table = shop.GetBoxRewards(Shop.Box.LegBox);
		// The legendary box pack holds 5 chests. Each resolved chest is one of the table's two
		// rows.
		var rows = table.GenerateList(shop.GetChestCountInBoxPack(Shop.Box.LegBox), DropManager.RandomSeed.LegBoxRewards);
		var rewards = table.Resolve(rows, DropManager.RandomSeed.LegBoxRewards).Select(QuestRewardSaveToString.SaveToString).ToList();
		Assert.Equal(5, rewards.Count);
		Assert.All(rewards, r => Assert.Contains(r, new[] { "prem 10", "item battery 1" }));

		var box1 = shop.GetBoxRewards(Shop.Box.Shop_Box1);
		// Over 200 draws from Shop_Box1, rows for prem 2, coins 100 and a single item all appear,
		// and no draw gives a random item.
		var drawn = box1.Resolve(box1.GenerateList(200, DropManager.RandomSeed.PackRewards), DropManager.RandomSeed.PackRewards);
		Assert.Equal(200, drawn.Count);
		Assert.All(drawn, r => Assert.Empty(r.RandomItems));
		Assert.Contains(drawn, r => r.Currencies[InGameCurrencies.Prem] == 2);
		Assert.Contains(drawn, r => r.Currencies[InGameCurrencies.Coins] == 100);
		Assert.Contains(drawn, r => r.Items.Count == 1);
	}

	[Fact]
	public void ShopRequiresEveryCoinPackAmount()
	{
		var config = Config();
		config.Remove("shop_coinsAmount3");
		Shop.Instance.ClearLoadedItems();
		// Every coin pack amount key is required. Removing the third makes LoadItems throw.
		Assert.Throws<KeyNotFoundException>(() => Shop.Instance.LoadItems(config));
	}

	[Fact]
	public void ShopKeepsUnopenedPacksInTheSave()
	{
		var folder = NewStart.Run();
		NewStart.StartGame();
		Apply(Config(), ItemStorage.Instance, Shop.Instance);
		Assert.True(SaveGameService.Instance.LoadUserData());
		var shop = Shop.Instance;
		Assert.False(shop.NeedNotification);

		// Giving the reward adds 2 legendary packs and 1 Shop_Box1 pack. Taking one back leaves
		// Shop_Box1 at zero, which is still written to the save as "shop_box1 0".
		QuestReward.Parse("pack legbox 2, pack shop_box1 1").Give(false);
		shop.AddUnopenedPack(Shop.Box.Shop_Box1, -1);
		// Unopened packs turn the notification on and mark the shop tutorial as completed.
		Assert.True(shop.NeedNotification);
		Assert.True(shop.IsTutorialCompleted);
		SaveGameService.Instance.SaveUserData("test");
		var server = JObject.Parse(File.ReadAllText(Path.Combine(folder, "SaveServer.json")));
		Assert.Equal("shop_box1 0;legbox 2", (string)server["Shop.UnopenedAssistantPacks"]);

		// A restart in the same folder reads the packs and the tutorial flag back from the save.
		NewStart.Run(folder);
		NewStart.StartGame();
		Assert.True(SaveGameService.Instance.LoadUserData());
		Assert.Equal(2, Shop.Instance.GetUnopenedAssistantPacksCount(Shop.Box.LegBox));
		Assert.Equal(0, Shop.Instance.GetUnopenedAssistantPacksCount(Shop.Box.Shop_Box1));
		Assert.True(Shop.Instance.IsTutorialCompleted);
	}

	[Fact]
	public void SuspendedPackEventsAreRaisedOnceWhenTheSceneChanges()
	{
		NewStart.Run();
		NewStart.StartGame();
		Assert.True(SaveGameService.Instance.LoadUserData());
		var raised = 0;
		Shop.Instance.AssistantPacksCountChanged += () => raised++;
		// While suspended, pack changes raise no event.
		Shop.Instance.SuspendEventPacksChanged();
		Shop.Instance.AddUnopenedPack(Shop.Box.LegBox, 1);
		Shop.Instance.AddUnopenedPack(Shop.Box.LegBox, 1);
		Assert.Equal(0, raised);

		// A MapController that becomes the scene controller releases the suspended change as a
		// single event, however many adds were held.
		new UnityEngine.GameObject("Map").AddComponent<MapController>();
		Assert.IsType<MapController>(Game.Instance.SceneController);
		Assert.Equal(1, raised);
	}

	/// <summary>
	/// A new start on the given server date whose save loads once the config is applied.
	/// </summary>
	private static string StartWithConfig(DateTime serverDate, string folder = null, List<object> sellerDrop = null)
	{
		// When a folder is given, the start reuses its save; otherwise NewStart.Run returns a new
		// folder. The rank levels are fixed so that xp in a save maps to known levels.
		folder = NewStart.Run(folder);
		NewStart.StartGame(serverDate);
		var config = Config();
		config["rank_levelsXp"] = "100 200 300 400";
		if (sellerDrop != null)
		{
			config["seller_drop"] = sellerDrop;
		}
		// Every reader the seller depends on is loaded in a single pass before the save is read,
		// so the saved slots and counts meet a loaded config.
		Apply(config, ItemStorage.Instance, RankStorage.Instance, Shop.Instance, SellerManager.Instance, SellerLimits.Instance, PVPRewards.Instance);
		Assert.True(SaveGameService.Instance.LoadUserData());
		return folder;
	}

	private static string[] Slots()
	{
		// Writes each slot's reward as a string, in slot order, up to SlotsToGenerate.
		return Enumerable.Range(0, SellerManager.Instance.SlotsToGenerate)
			.Select(i => QuestRewardSaveToString.SaveToString(SellerManager.Instance.GetSellSlotInfo(i)))
			.ToArray();
	}

	private static bool SlotsRegenerated(string folder, string save, DateTime serverDate, List<object> sellerDrop)
	{
		// Overwrites the save, then restarts on the given date with the given seller_drop. It
		// returns true when slot 0 is no longer at its limit, which means the saved counts were
		// dropped and the slots drawn again.
		File.WriteAllText(Path.Combine(folder, "SaveServer.json"), save);
		StartWithConfig(serverDate, folder, sellerDrop);
		return !SellerManager.Instance.IsSellsLimitReached(0);
	}

	internal static Dictionary<string, object> Config()
	{
		return NewStart.Config();
	}

	/// <summary>
	/// What WebConfigLoader does with each reader.
	/// </summary>
	internal static void Apply(Dictionary<string, object> config, params CommonReader[] readers)
	{
		// Every reader is cleared before any of them loads.
		foreach (var reader in readers)
		{
			reader.ClearLoadedItems();
		}
		// ToList runs LoadItems for every reader before any per-key loading starts. A reader whose
		// bulk load returns false then receives each config entry that starts with its ItemPrefix,
		// and each of those must be accepted.
		foreach (var reader in readers.Where(r => !r.LoadItems(config)).ToList())
		{
			foreach (var pair in config.Where(p => p.Key.StartsWith(reader.ItemPrefix)))
			{
				Assert.True(reader.LoadItem(pair.Key, pair.Value));
			}
		}
	}
}
