/*
 * Runs a singleton seller that offers a daily set of reward slots for the player to buy, and that
 * buys items and car parts from the player out of a limited coin budget. Prices rise with each
 * sale from a slot and fall with each purchase of the same item name. Init must run before
 * LoadItems or OnLoad, because both use the reward source that Init creates. Slots are
 * regenerated, and all trade counters reset, whenever the stored day differs from the NTP-based
 * date. OnLoad restores slots and counters from the server save only when the day and slot count
 * still match. Rank limits from SellerLimits cap sales per slot, total purchases and coins spent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;

public class SellerManager : CommonReader, ISaveable
{
    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscribers does not throw.
    /// </summary>
    public event Action ItemsChanged = delegate { };
    public event Action<bool> IsNewStateChanged = delegate { };

    public event Action TradesChanged = delegate { };

    public const int StaminaCost = 20;

    public int PackCoinsCost
    {
        get { return packCoinsCost; }
    }

    /// <summary>
    /// The number of loaded possible rewards fixes the length of both sellSlots and sellCounts.
    /// </summary>
    public int SlotsToGenerate
    {
        get { return possibleRewards.Count; }
    }

    public int MoneyLeft
    {
        get
        {
            // The coin budget is the rank's CoinsForBuy, minus coins paid to the player, plus
            // coins given to the seller. For example, 1000 - 700 + 200 = 500. A negative result is
            // clamped to 0.
            var moneyLeft = SellerLimits.Instance.GetCurrentRankLimit().CoinsForBuy - moneySpent + moneyGained;
            return moneyLeft < 0 ? 0 : moneyLeft;
        }
    }

    public bool IsNew { get; private set; }

    public bool DidAppearOnQuestsPanel { get; set; }

    public bool IsSellerUnlocked
    {
        get { return MissionsStorage.Instance.GetTotalEarnedStars() >= StarsToUnlock; }
    }

    public IEnumerable<InventoryItem> ItemsForSellToSeller
    {
        get
        {
            // Every available inventory item is offered, with no filtering.
            var all = ItemStorage.Instance.AvailableInventory;
            return all;
        }
    }

    public IDictionary<CarPartId, int> CarPartsForSellToSeller
    {
        get { return CarPartsManager.Instance.GetStackFreeParts(); }
    }

    public bool HaveTargetsForPlayerSell
    {
        get { return (ItemsForSellToSeller.Count() > 0 || CarPartsForSellToSeller.Count > 0); }
    }

    public bool AllTargetsToPlayerSellLockedByLimit
    {
        get
        {
            // Returns false as soon as any item or part is still affordable under the limits. When
            // there is nothing to sell, both Any checks are false, so the result is true;
            // PlayerCanSellSomething checks HaveTargetsForPlayerSell first for that reason.
            if (ItemsForSellToSeller.Any(item => !IsBuyLimitReachedForPrice(item.Item.BuyPrice)))
                return false;

            var parts = CarPartsForSellToSeller
                .Select(part => CarPartsManager.Instance.GetCarPartInfo(part.Key, true));

            return !parts.Any(part => !IsBuyLimitReachedForPrice(part.BuyPrice));
        }
    }

    public bool PlayerCanSellSomething
    {
        get {
            if (!IsSellerUnlocked)
                return false;

            if (!HaveTargetsForPlayerSell)
                return false;

            return !AllTargetsToPlayerSellLockedByLimit;
        }
    }

    public TimeSpan TimeRemainingUntilItemsRefresh
    {
        get
        {
            // Gives the time until the next midnight of the NTP-based date, which is when
            // CheckDateForGenerateSlots sees a new day. At 18:30 the result is 5:30.
            DateTime now = ConfigAndDateLoader.Instance.NTPBasedDate;
            DateTime dt = now.Date.AddDays(1);
            return dt - now;
        }
    }

    public bool PlayerCanBuyCurrencyFromSeller(InGameCurrencies currency)
    {
        if (currency == InGameCurrencies.NOT_SET)
            return false;

        if (!IsSellerUnlocked)
            return false;
        // Each slot is paired with its index because the sale limit is kept per slot. Deleted
        // slots are null and are skipped.
        if (sellSlots.Select((reward, index) => new {reward, index})
          .Any(x => x.reward != null && x.reward.Currencies[currency] != 0 && !IsSellsLimitReached(x.index))) {
            return true;
        }
        return false;
    }

    #region Save/load logic

    public void Init()
    {
        possibleRewards = new PossibleRewards("seller_drop");
        possibleRewards.Init(PossibleRewards.LoadMode.SimpleList);
        possibleRewards.Generator = new PossibleRewards.StashRewardGenerator();
        var resolver = new PossibleRewards.SimpleResolver();
        resolver.ExcludeItems = true;
        possibleRewards.Resolver = resolver;
    }

    public override void ClearLoadedItems()
    {
        possibleRewards.ClearLoadedItems();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        possibleRewards.LoadItems(dict);

        // The default of int.MaxValue keeps the seller locked when the key is absent.
        StarsToUnlock = Convert.ToInt32(GetPrefixedValue(dict, "starsToUnlock", int.MaxValue));

        buyPercentStep = Convert.ToInt32(GetPrefixedValue(dict, "buyPercentStep", 0));

        sellPercentStep = Convert.ToInt32(GetPrefixedValue(dict, "sellPercentStep", 0));

        // The pack cost is read from the "militaryKit" key.
        packCoinsCost = Convert.ToInt32(GetPrefixedValue(dict, "militaryKit", 0));

        return true;
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver serverSaver)
    {
        // Deleted slots are written as JSON null, so slot indices still line up with SellCounts on
        // load.
        serverSaver.SaveItem("Seller.Today", today.ToBinary());
        serverSaver.SaveItem(
            "Seller.SellSlotsV2",
            JArray.FromObject(sellSlots.Select(i => i == null ? null : QuestRewardSaveToString.SaveToString(i)).ToArray()));
        serverSaver.SaveItem("Seller.IsNew", IsNew);
        serverSaver.SaveItem("Seller.DidAppearOnQuestsPanel", DidAppearOnQuestsPanel);
        serverSaver.SaveItem("Seller.SellCounts", JArray.FromObject(sellCounts));
        serverSaver.SaveItem("Seller.BuyCounts", JObject.FromObject(buyCounts));
        serverSaver.SaveItem("Seller.MoneySpent", moneySpent);
        serverSaver.SaveItem("Seller.MoneyGained", moneyGained);
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader serverLoader)
    {
        IsNew = serverLoader.LoadItem("Seller.IsNew", true);
        // A seller that is no longer new counts as having appeared on the quests panel, whatever
        // was saved.
        DidAppearOnQuestsPanel = (!IsNew) || serverLoader.LoadItem("Seller.DidAppearOnQuestsPanel", false);

        var now = ConfigAndDateLoader.Instance.NTPBasedDate;

        // Saves from before version 12000 skip the stored slot data entirely and get fresh slots.
        if (SyncManager.Instance.LoadedSaveGameVersion < 12000) { // 1.2.*
            GenerateSellSlots(now);
            return;
        }

        today = serverLoader.LoadItem("Seller.Today", DateTime.MinValue);
        // A stored day other than today means a new day. GenerateSellSlots then also resets counts
        // and money totals, so the remaining stored values are not read.
        if (today != now.Date) {
            GenerateSellSlots(now);
            return;
        }

        var rewardsJson = serverLoader.LoadItem("Seller.SellSlotsV2", new JArray());
        // A slot count that differs from the current config cannot be mapped onto it, so fresh
        // slots are generated.
        if (rewardsJson.Count != SlotsToGenerate) {
            GenerateSellSlots(now);
            return;
        }

        sellSlots = rewardsJson.Select(token => token.Type == JTokenType.Null ? null : QuestReward.Parse((string)token, null)).ToArray();

        var sellCountsArray = serverLoader.LoadItem("Seller.SellCounts", new JArray());
        // A length mismatch falls back to zero sales per slot instead of indexing out of range
        // later.
        if (sellCountsArray.Count == SlotsToGenerate) {
            sellCounts = sellCountsArray.ToObject<int[]>();
        } else {
            sellCounts = new int[SlotsToGenerate];
        }
        var buyCountsObject = serverLoader.LoadItem("Seller.BuyCounts", new JObject());
        buyCounts = buyCountsObject.ToObject<SortedDictionary<string, int>>();

        moneySpent = serverLoader.LoadItem("Seller.MoneySpent", 0);

        moneyGained = serverLoader.LoadItem("Seller.MoneyGained", 0);
    }
    #endregion

    /// <summary>
    /// There is no bounds check here. A deleted slot returns null.
    /// </summary>
    public QuestReward GetSellSlotInfo(int id)
    {
        return sellSlots[id];
    }

    /// <summary>
    /// Resets every piece of daily trade state at once; GenerateSellSlots calls this before
    /// refilling the slots.
    /// </summary>
    private void ClearTradesAndSellSlots()
    {
        sellCounts = new int[SlotsToGenerate];
        buyCounts = new SortedDictionary<string, int>();
        sellSlots = new QuestReward[SlotsToGenerate];
        moneySpent = 0;
        moneyGained = 0;
    }

    public void DeleteSellSlot(int slotId)
    {
        // Deleting twice throws. The slot's sale count is left as it is.
        if (sellSlots[slotId] == null)
            throw new InvalidOperationException($"sell slot {slotId} is null");
        sellSlots[slotId] = null;
    }

    public void GenerateSellSlots(DateTime ntpBasedDate)
    {
        // Generation needs the loaded config, so calling this earlier throws.
        if (!ConfigAndDateLoader.Instance.IsConfigLoaded)
            throw new Exception("SellerManager.GenerateSellSlots: config is not loaded");

        today = ntpBasedDate.Date;

        ClearTradesAndSellSlots();

        // GenerateList picks SlotsToGenerate reward configs, and Resolve turns them into concrete
        // rewards with the common seed. The loop below expects at least that many results.
        var configList = possibleRewards.GenerateList(SlotsToGenerate, DropManager.RandomSeed.Common);
        var rewards = possibleRewards.Resolve(configList, DropManager.RandomSeed.Common);

        for (int i = 0; i < SlotsToGenerate; ++i) {
            sellSlots[i] = rewards[i];
        }

        // Raises IsNewStateChanged only if the flag was false. ItemsChanged is always raised.
        SetIsNewState(true);

        ItemsChanged();
    }

    /// <summary>
    /// Returns true only when the day changed and the slots were regenerated.
    /// </summary>
    public bool CheckDateForGenerateSlots(DateTime ntpBasedDate)
    {
        if (today != ntpBasedDate.Date) {
            GenerateSellSlots(ntpBasedDate);
            return true;
        }

        return false;
    }

    public void SetIsNewState(bool state)
    {
        if (IsNew == state)
            return;

        IsNew = state;

        IsNewStateChanged(state);
    }

    public bool IsBuyLimitReachedForPrice(int price)
    {
        var limit = SellerLimits.Instance.GetCurrentRankLimit();

        int countItemsForBuy = limit.CountItemsForBuy;
        // A limit of zero or less means the seller buys nothing at this rank.
        if (countItemsForBuy <= 0)
            return true;

        // Counts purchases across all item names. For example, {a:2, b:1} gives 3, which reaches a
        // limit of 3.
        int totalBuyItemsCount = buyCounts.Sum(pair => pair.Value);
        if (totalBuyItemsCount >= countItemsForBuy)
            return true;

        if (MoneyLeft < price)

            return true;

        return false;
    }

    public bool IsSellsLimitReached(int slotId)
    {
        int maxCountPerDay = SellerLimits.Instance.GetCurrentRankLimit().CountItemsForSell;
        // A limit of zero or less blocks every slot. Otherwise each slot allows up to the limit in
        // sales.
        if (maxCountPerDay <= 0)
            return true;

        if (sellCounts[slotId] >= maxCountPerDay)
        {
            return true;
        }

        return false;
    }

    public void AddSellCount(int slotId)
    {
        // There is no bounds check; slotId must be a valid slot index.
        ++sellCounts[slotId];

        TradesChanged();
    }

    /// <summary>
    /// Passing false lets a caller update several values and raise TradesChanged once at the end.
    /// </summary>
    public void GiveMoneyToSeller(int gained, bool raiseTradesChanged = true)
    {
        moneyGained += gained;

        if (raiseTradesChanged)
            TradesChanged();
    }

    public void AddSellerPurchase(string itemName, int price)
    {
        int count;
        // A name not seen before leaves count at 0, so its first purchase stores 1.
        buyCounts.TryGetValue(itemName, out count);
        buyCounts[itemName] = count + 1;

        moneySpent += price;

        TradesChanged();
    }

    public int GetSellPrice(int slotId, int currentPrice)
    {
        int count = sellCounts[slotId];
        int result = currentPrice;

        // The increase compounds and rounds up on each step. With price 100, step 10 and 2 sales:
        // 100 + 10 = 110, then 110 + 11 = 121.
        for (int i = 1; i <= count; ++i)
            result += Mathf.CeilToInt((result * (float)sellPercentStep) / 100f);

        return result;
    }

    public int GetBuyPrice(string itemName, int currentPrice)
    {
        int count;
        buyCounts.TryGetValue(itemName, out count);

        int result = currentPrice;

        // The discount compounds and rounds up on each step. With price 100, step 10 and 2
        // purchases: 100 - 10 = 90, then 90 - 9 = 81. For 95, 9.5 rounds up to 10, giving 85.
        for (int i = 1; i <= count; ++i)
            result -= Mathf.CeilToInt((result * (float)buyPercentStep) / 100f);

        return result;
    }

    public bool HasRewardToSell(Predicate<CollectableItem> isItemNeeded, Predicate<QuestReward> isRewardSuitable)
    {
        for (int i = 0; i < sellSlots.Length; ++i) {
            // Slots at their sale limit and deleted slots can never satisfy the check.
            if (IsSellsLimitReached(i))
                continue;

            var reward = sellSlots[i];
            if (reward == null)
                continue;

            // Either predicate may be null. The whole-reward test runs first, then the per-item
            // test.
            if (isRewardSuitable?.Invoke(reward) == true)
                return true;
            if (isItemNeeded != null && reward.ItemsList.Any(c => isItemNeeded(c)))
                return true;
        }

        return false;
    }

    private PossibleRewards possibleRewards;
    private int buyPercentStep;
    private int sellPercentStep;
    private int packCoinsCost;

    public int StarsToUnlock { get; private set; }

    private int[] sellCounts;
    private int moneySpent;
    private int moneyGained;
    private SortedDictionary<string, int> buyCounts;
    private QuestReward[] sellSlots;
    private DateTime today;

    /// <summary>
    /// The instance is created eagerly. The private constructor passes "seller_" to CommonReader.
    /// </summary>
    private static SellerManager instance = new SellerManager();
    private SellerManager() : base("seller_") { }
    public static SellerManager Instance
    {
        get { return instance; }
    }
}
