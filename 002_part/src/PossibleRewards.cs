using System;
using System.Collections.Generic;

/// <summary>
/// A config table of possible rewards (one key) and how a list of them is drawn: the Generator
/// picks rows, the Resolver turns them into rewards.
/// </summary>
public class PossibleRewards
{
    public enum LoadMode
    {
        /// <summary>
        /// An array of reward strings, each a row of weight 1.
        /// </summary>
        SimpleList,

        /// <summary>
        /// An array of rows {"Reward": reward string, "Weight": n}, a row optionally
        /// "Guaranteed": true.
        /// </summary>
        RewardWeightColumns
    }

    public interface IGenerator
    {
        List<ConfigData> Generate(List<ConfigData> data, int count, DropManager.RandomSeed seed);
    }

    public interface IResolver
    {
        List<QuestReward> Resolve(List<ConfigData> list, DropManager.RandomSeed seed);
    }

    private readonly string key;
    private readonly List<ConfigData> data = new List<ConfigData>();
    private LoadMode loadMode;

    public PossibleRewards(string key)
    {
        this.key = key;
    }

    public IGenerator Generator { get; set; }

    public IResolver Resolver { get; set; }

    public int Count
    {
        get { return data.Count; }
    }

    public List<ConfigData> Data
    {
        get { return data; }
    }

    public void Init(LoadMode mode)
    {
        loadMode = mode;
    }

    public void ClearLoadedItems()
    {
        data.Clear();
    }

    /// <summary>
    /// A missing key leaves the table empty.
    /// </summary>
    public void LoadItems(Dictionary<string, object> dict)
    {
        object rows;
        if (!dict.TryGetValue(key, out rows))
        {
            return;
        }
        foreach (var row in (List<object>)rows)
        {
            if (loadMode == LoadMode.SimpleList)
            {
                data.Add(new ConfigData(QuestReward.Parse((string)row, key), 1));
            }
            else
            {
                var columns = (Dictionary<string, object>)row;
                object guaranteed;
                columns.TryGetValue("Guaranteed", out guaranteed);
                data.Add(new ConfigData(QuestReward.Parse((string)columns["Reward"], key), Convert.ToInt32(columns["Weight"]), guaranteed != null && (bool)guaranteed));
            }
        }
    }

    public List<ConfigData> GenerateList(int count, DropManager.RandomSeed seed)
    {
        return Generator.Generate(data, count, seed);
    }

    public List<QuestReward> Resolve(List<ConfigData> list, DropManager.RandomSeed seed)
    {
        return Resolver.Resolve(list, seed);
    }

    public class ConfigData
    {
        public ConfigData(QuestReward reward, int weight, bool guaranteed = false)
        {
            Reward = reward;
            Weight = weight;
            Guaranteed = guaranteed;
        }

        public QuestReward Reward { get; private set; }

        public int Weight { get; private set; }

        /// <summary>
        /// The row comes in every draw, taking one of its places.
        /// </summary>
        public bool Guaranteed { get; private set; }
    }

    /// <summary>
    /// The first count rows, in config order.
    /// </summary>
    public class StashRewardGenerator : IGenerator
    {
        public List<ConfigData> Generate(List<ConfigData> data, int count, DropManager.RandomSeed seed)
        {
            return data.GetRange(0, count);
        }
    }

    /// <summary>
    /// Each row's reward with its random items picked. With ExcludeItems no item is picked that
    /// an earlier reward of the list already holds.
    /// </summary>
    public class SimpleResolver : IResolver
    {
        public bool ExcludeItems { get; set; }

        public List<QuestReward> Resolve(List<ConfigData> list, DropManager.RandomSeed seed)
        {
            var result = new List<QuestReward>();
            var given = new HashSet<CollectableItem>();
            foreach (var row in list)
            {
                var reward = new QuestReward() + row.Reward;
                reward.RandomItems.Clear();
                foreach (var element in row.Reward.RandomItems)
                {
                    for (var i = 0; i < element.Count; i++)
                    {
                        reward.AddItem(ItemStorage.Instance.GetRandomItem(ExcludeItems ? given : null, seed), 1);
                    }
                }
                given.UnionWith(reward.Items.Keys);
                result.Add(reward);
            }
            return result;
        }
    }
}
