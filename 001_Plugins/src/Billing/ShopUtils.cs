/*
 * Models what the shop sells as packs addressed by index: ShopPacks gives a count and a reward per
 * index. IAPPacks pairs a product array with a reward function called by the same index, so
 * product i must line up with reward i. PacksForCurrency reads both reward and price from entry i
 * of a config list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Billing
{
    /// <summary>
    /// The shop's packs: those sold for money (IAPPacks) and those sold for currency.
    /// </summary>
    public static class ShopUtils
    {
        /// <summary>
        /// Coins for money; pack i gives Shop's coin pack amount i.
        /// </summary>
        public static readonly IAPPacks CoinPacksInfo = new IAPPacks(
            new[] { ProductId.CoinPack1, ProductId.CoinPack2, ProductId.CoinPack3 },
            i => QuestReward.Parse("coins " + Shop.Instance.GetCoinPackAmount(i)));

        /// <summary>
        /// One Shop_Box1 pack for money.
        /// </summary>
        public static readonly IAPPacks SupplyPacksInfo = new IAPPacks(
            new[] { ProductId.SupplyPack },
            i => QuestReward.Parse("pack shop_box1 1"));

        public abstract class ShopPacks
        {
            public abstract int ElementCount { get; }

            public abstract QuestReward GetRewardByIndex(int index);
        }

        public class IAPPacks : ShopPacks
        {
            private readonly ProductId[] products;
            /// <summary>
            /// Called with an index into products and returns the reward that pack gives.
            /// </summary>
            private readonly Func<int, QuestReward> reward;

            public IAPPacks(ProductId[] products, Func<int, QuestReward> reward)
            {
                this.products = products;
                this.reward = reward;
            }

            public override int ElementCount
            {
                get { return products.Length; }
            }

            public QuestReward GetRewardByProductID(ProductId id)
            {
                // The index is the id's position in products; for example, CoinPack2 in
                // CoinPacksInfo gives 1. An id that isn't listed gives -1, which goes to the
                // reward function as is.
                return reward(Array.IndexOf(products, id));
            }

            public override QuestReward GetRewardByIndex(int index)
            {
                return reward(index);
            }

            public ProductId GetProductIdByIndex(int index)
            {
                // Index runs from 0 to ElementCount - 1, and an index outside that throws on the
                // array access.
                return products[index];
            }
        }

        public class LegendaryBoxesForIAP : IAPPacks
        {
            /// <summary>
            /// Product i and reward i both come from packs[i]. The reward lambda keeps the list
            /// itself, so it reads the entry when called.
            /// </summary>
            public LegendaryBoxesForIAP(List<ShopConfig.IAPPack> packs)
                : base(packs.Select(p => p.ProductId).ToArray(), i => packs[i].Reward)
            {
            }
        }

        public abstract class PacksForCurrency : ShopPacks
        {
            /// <summary>
            /// Pack i's reward and price both come from entry i of this list.
            /// </summary>
            private readonly List<ShopConfig.Pack> packs;

            protected PacksForCurrency(List<ShopConfig.Pack> packs)
            {
                this.packs = packs;
            }

            public override int ElementCount
            {
                get { return packs.Count; }
            }

            public override QuestReward GetRewardByIndex(int index)
            {
                return packs[index].Reward;
            }

            public QuestReward GetPriceByIndex(int index)
            {
                return packs[index].Price;
            }
        }

        public class CoinPacksForCurrency : PacksForCurrency
        {
            public CoinPacksForCurrency(List<ShopConfig.Pack> packs) : base(packs)
            {
            }
        }

        public class BoxPacksForCurrency : PacksForCurrency
        {
            public BoxPacksForCurrency(List<ShopConfig.Pack> packs) : base(packs)
            {
            }
        }
    }
}
