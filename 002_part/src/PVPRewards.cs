/*
 * Reads per-league PvP reward settings from entries under the "PVPLeague_" prefix into parallel
 * lists, one slot per league, and answers queries by league number. LoadItems must run before the
 * getters, and ClearLoadedItems empties the lists again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PVPRewards : CommonReader
{
    public enum RewardType
    {
        CoolReward = 0,
        SimpleReward = 1,
        EndBattleReward = 2,
        InBattleReward = 3,
    }

    #region Singleton

    private static PVPRewards instance = new PVPRewards();

    public static PVPRewards Instance
    {
        get { return instance; }
    }

    public PVPRewards() : base("PVPLeague_") { }

    #endregion

    /// <summary>
    /// Parallel lists: index league - 1 holds that league's values.
    /// </summary>
    private List<string> coolRewards;
    private List<string> simpleRewards;
    private List<string> endBattleRewards;
    private List<string> inBattleRewards;
    private List<int>    inBattleRewardsChances;
    private List<int>    maxInBattleRewards;

    /// <summary>
    /// Returns -1 before loading or for a league above the loaded count; leagues count from 1.
    /// Example: with 5 leagues loaded, league 6 gives -1 and league 1 reads index 0.
    /// </summary>
    public int GetMaxItemsNumber(int league)
    {
        if (maxInBattleRewards == null || league > maxInBattleRewards.Count)
        {
            return -1;
        }
        return maxInBattleRewards[league - 1];
    }

    public int GetChance(int league)
    {
        if (inBattleRewardsChances == null || league > inBattleRewardsChances.Count)
        {
            return -1;
        }
        return inBattleRewardsChances[league - 1];
    }

    /// <summary>
    /// A league beyond the loaded list yields an empty QuestReward; otherwise the stored reward
    /// string is parsed again on each call.
    /// </summary>
    public QuestReward GetReward(RewardType rewardType, int league)
    {
        List<string> list = GetList(rewardType);

        if (league > list.Count) { return new QuestReward(); }

        return QuestReward.Parse(list[league - 1], null);
    }

    private List<string> GetList(RewardType rewardType)
    {
        switch (rewardType)
        {
            case RewardType.CoolReward:
                return coolRewards;

            case RewardType.SimpleReward:
                return simpleRewards;

            case RewardType.EndBattleReward:
                return endBattleRewards;

            case RewardType.InBattleReward:
                return inBattleRewards;

            default:
                return null;
        }
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        coolRewards = new List<string>();
        simpleRewards = new List<string>();
        endBattleRewards = new List<string>();
        inBattleRewards = new List<string>();
        inBattleRewardsChances = new List<int>();
        maxInBattleRewards = new List<int>();

        // Reads keys 1, 2, 3 and so on until the first missing one, so leagues must be numbered
        // without gaps, and each entry must hold all six fields.
        for (int i = 1;; i++)
        {
            Dictionary<string, object> data = GetPrefixedValue(dict, (i).ToString()) as Dictionary<string, object>;
            if (data == null)
                break;
            coolRewards.Add(data["CoolReward"].ToString());
            simpleRewards.Add(data["SimpleReward"].ToString());
            endBattleRewards.Add(data["EndBattleReward"].ToString());
            inBattleRewards.Add(data["InBattleReward"].ToString());
            inBattleRewardsChances.Add(Convert.ToInt32(data["InBattleRewardChance"]));
            maxInBattleRewards.Add(Convert.ToInt32(data["MaxInBattleRewards"]));
        }

        return true;
    }

    public override void ClearLoadedItems()
    {
        coolRewards = null;
        simpleRewards = null;
        endBattleRewards = null;
        inBattleRewards = null;
        inBattleRewardsChances = null;
        maxInBattleRewards = null;
    }
}
