using System;
using System.Collections.Generic;

/// <summary>
/// The seller's daily caps for each rank of the player.
/// </summary>
public class SellerLimits : CommonReader
{
    private static readonly SellerLimits instance = new SellerLimits();

    private readonly List<RankLimit> limits = new List<RankLimit>();

    private SellerLimits() : base("sellerLimit_")
    {
    }

    public static SellerLimits Instance
    {
        get { return instance; }
    }

    public override void ClearLoadedItems()
    {
        limits.Clear();
    }

    /// <summary>
    /// sellerLimit_1, sellerLimit_2, ...: the caps of rank 1, 2, ..., each {"CoinsForBuy": n,
    /// "CountItemsForBuy": n, "CountItemsForSell": n}. sellerLimit_1 is required; the first
    /// missing number ends the list.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        for (var rank = 1; ; rank++)
        {
            var data = (Dictionary<string, object>)GetPrefixedValue(dict, rank.ToString(), null, rank == 1);
            if (data == null)
            {
                break;
            }
            limits.Add(new RankLimit(
                Convert.ToInt32(data["CoinsForBuy"]),
                Convert.ToInt32(data["CountItemsForBuy"]),
                Convert.ToInt32(data["CountItemsForSell"])));
        }
        return true;
    }

    /// <summary>
    /// Ranks past the last listed one keep its caps.
    /// </summary>
    public RankLimit GetCurrentRankLimit()
    {
        return limits[Math.Min(RankStorage.Instance.PlayerLevel, limits.Count) - 1];
    }

    public class RankLimit
    {
        public RankLimit(int coinsForBuy, int countItemsForBuy, int countItemsForSell)
        {
            CoinsForBuy = coinsForBuy;
            CountItemsForBuy = countItemsForBuy;
            CountItemsForSell = countItemsForSell;
        }

        /// <summary>
        /// The coins the seller can spend a day on what the player sells.
        /// </summary>
        public int CoinsForBuy { get; private set; }

        /// <summary>
        /// How many things the seller buys from the player a day.
        /// </summary>
        public int CountItemsForBuy { get; private set; }

        /// <summary>
        /// How many times a day the player can buy from one slot.
        /// </summary>
        public int CountItemsForSell { get; private set; }
    }
}
