/*
 * Builds all three pack lists once, in the constructor, from a flat config dictionary, and
 * afterwards only exposes them. Currency packs go through ReadPacks, which pairs a reward with a
 * price for each entry. Legendary boxes pair a ProductId with a reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The shop's packs from the config: shop_coinPacks and shop_boxPacks, arrays of
/// {"Reward": reward string, "Price": reward string}, sold for currency; shop_legendaryBoxes, an
/// array of {"ProductId": ProductId name, "Reward": reward string}, sold for money.
/// </summary>
public class ShopConfig
{
    public ShopConfig(Dictionary<string, object> dict)
    {
        CoinPacks = ReadPacks(dict, "shop_coinPacks");
        BoxPacks = ReadPacks(dict, "shop_boxPacks");
        // Enum.Parse matches the ProductId name case-sensitively and throws on an unknown name.
        // ToList runs every parse now, so a bad entry fails in the constructor rather than on
        // first use.
        LegendaryBoxesIaps = ((List<object>)dict["shop_legendaryBoxes"])
            .Cast<Dictionary<string, object>>()
            .Select(p => new IAPPack((ProductId)Enum.Parse(typeof(ProductId), (string)p["ProductId"]), QuestReward.Parse((string)p["Reward"], "shop_legendaryBoxes")))
            .ToList();
    }

    public List<Pack> CoinPacks { get; private set; }

    public List<Pack> BoxPacks { get; private set; }

    public List<IAPPack> LegendaryBoxesIaps { get; private set; }

    private static List<Pack> ReadPacks(Dictionary<string, object> dict, string key)
    {
        // A missing key throws KeyNotFoundException. An entry that isn't a Dictionary<string,
        // object> throws InvalidCastException at Cast.
        return ((List<object>)dict[key])
            .Cast<Dictionary<string, object>>()
            .Select(p => new Pack(QuestReward.Parse((string)p["Reward"], key), QuestReward.Parse((string)p["Price"], key)))
            .ToList();
    }

    public class Pack
    {
        public Pack(QuestReward reward, QuestReward price)
        {
            Reward = reward;
            Price = price;
        }

        public QuestReward Reward { get; private set; }

        public QuestReward Price { get; private set; }
    }

    public class IAPPack
    {
        public IAPPack(ProductId productId, QuestReward reward)
        {
            ProductId = productId;
            Reward = reward;
        }

        public ProductId ProductId { get; private set; }

        public QuestReward Reward { get; private set; }
    }
}
