using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What the player gets: currencies, items, random items, unopened packs and car parts. Its string form
/// (Parse, QuestRewardSaveToString) lists entries separated by commas: "coins 100", "prem 5",
/// "item &lt;id&gt; &lt;count&gt;", "random item &lt;count&gt;" (items picked when the reward is resolved)
/// "pack &lt;box&gt; &lt;count&gt;" ("pack legbox 1") and "part &lt;car part&gt; &lt;count&gt;" ("part WindowBars 1").
/// </summary>
public class QuestReward
{
    public QuestReward()
    {
        Currencies = new InGameCurrenciesList();
        Items = new Dictionary<CollectableItem, int>();
        RandomItems = new List<RandomElement>();
        Packs = new SortedDictionary<Shop.Box, int>();
    }

    public InGameCurrenciesList Currencies { get; private set; }

    /// <summary>
    /// Item to count.
    /// </summary>
    public Dictionary<CollectableItem, int> Items { get; set; }

    /// <summary>
    /// Each item as often as its count.
    /// </summary>
    public IEnumerable<CollectableItem> ItemsList
    {
        get { return Items.SelectMany(p => Enumerable.Repeat(p.Key, p.Value)); }
    }

    public List<RandomElement> RandomItems { get; private set; }

    /// <summary>
    /// Each car part as often as its count.
    /// </summary>
    public IEnumerable<CarPartId> CarPartsList
    {
        get { return carParts; }
    }

    private readonly List<CarPartId> carParts = new List<CarPartId>();

    /// <summary>
    /// The reward's first currency, for a reward of one currency (a price); None without one.
    /// </summary>
    public InGameCurrencies CurrencyType
    {
        get { return Currencies.Select(c => c.Key).FirstOrDefault(); }
    }

    public int CurrencyAmount
    {
        get { return Currencies[CurrencyType]; }
    }

    /// <summary>
    /// Box to count of unopened packs.
    /// </summary>
    public SortedDictionary<Shop.Box, int> Packs { get; set; }

    public bool IsEmpty
    {
        get { return !Currencies.Any() && Items.Count == 0 && RandomItems.Count == 0 && Packs.Count == 0; }
    }

    /// <summary>
    /// source names where the text comes from in the error a bad entry throws.
    /// </summary>
    public static QuestReward Parse(string text, string source = null)
    {
        var reward = new QuestReward();
        foreach (var entry in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var words = entry.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "item":
                        reward.AddItem(ItemStorage.Instance.GetAbstractItem(words[1]), int.Parse(words[2]));
                        break;
                    case "random":
                        reward.RandomItems.Add(new RandomElement
                        {
                            ItemCategory = (RandomElement.Category)Enum.Parse(typeof(RandomElement.Category), words[1], true),
                            Count = int.Parse(words[2])
                        });
                        break;
                    case "part":
                        reward.carParts.AddRange(Enumerable.Repeat((CarPartId)Enum.Parse(typeof(CarPartId), words[1], true), int.Parse(words[2])));
                        break;
                    case "pack":
                        reward.AddPacks((Shop.Box)Enum.Parse(typeof(Shop.Box), words[1], true), int.Parse(words[2]));
                        break;
                    default:
                        var currency = (InGameCurrencies)Enum.Parse(typeof(InGameCurrencies), words[0], true);
                        reward.Currencies[currency] += int.Parse(words[1]);
                        break;
                }
            }
            catch (Exception e)
            {
                throw new FormatException("QuestReward.Parse: bad entry '" + entry + "' in " + (source ?? "'" + text + "'"), e);
            }
        }
        return reward;
    }

    public static QuestReward operator +(QuestReward a, QuestReward b)
    {
        var sum = new QuestReward();
        foreach (var reward in new[] { a, b })
        {
            foreach (var currency in reward.Currencies)
            {
                sum.Currencies[currency.Key] += currency.Value;
            }
            foreach (var item in reward.Items)
            {
                sum.AddItem(item.Key, item.Value);
            }
            sum.RandomItems.AddRange(reward.RandomItems);
            sum.carParts.AddRange(reward.carParts);
            foreach (var pack in reward.Packs)
            {
                sum.AddPacks(pack.Key, pack.Value);
            }
        }
        return sum;
    }

    /// <summary>
    /// Hands the reward to the player: currencies, items (random ones picked with randomSeed), packs
    /// and car parts. open and showEffect only choose how the menus show it.
    /// </summary>
    public void Give(bool open, bool showEffect = false, DropManager.RandomSeed randomSeed = DropManager.RandomSeed.Common)
    {
        var resolved = new PossibleRewards.SimpleResolver()
            .Resolve(new List<PossibleRewards.ConfigData> { new PossibleRewards.ConfigData(this, 1) }, randomSeed)[0];
        foreach (var currency in resolved.Currencies)
        {
            MoneyManager.Instance.AddCurrency(currency.Key, currency.Value);
        }
        foreach (var item in resolved.Items)
        {
            ItemStorage.Instance.AddItem(item.Key.Id, item.Value);
        }
        foreach (var pack in resolved.Packs)
        {
            Shop.Instance.AddUnopenedPack(pack.Key, pack.Value);
        }
        foreach (var part in resolved.CarPartsList)
        {
            CarPartsManager.Instance.AddOwnedPart(part);
        }
    }

    public void AddItem(CollectableItem item, int count)
    {
        int amount;
        Items.TryGetValue(item, out amount);
        Items[item] = amount + count;
    }

    private void AddPacks(Shop.Box box, int count)
    {
        int packs;
        Packs.TryGetValue(box, out packs);
        Packs[box] = packs + count;
    }

    /// <summary>
    /// Count items of a category, picked when the reward is resolved.
    /// </summary>
    public class RandomElement
    {
        public enum Category
        {
            Item
        }

        public int Count { get; set; }

        public Category ItemCategory { get; set; }

        /// <summary>
        /// The kinds of item the element picks from.
        /// </summary>
        public HashSet<ItemType> AvailableTypes { get; set; }

        public void AddTo(List<RandomElement> list)
        {
            list.Add(this);
        }
    }
}
