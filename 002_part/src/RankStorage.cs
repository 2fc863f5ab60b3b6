using System;
using System.Linq;
using System.Collections.Generic;
using SaveGame;

/// <summary>
/// The player's rank: levels by accumulated xp.
/// </summary>
public class RankStorage : CommonReader, ISaveable
{
    private static readonly RankStorage instance = new RankStorage();

    /// <summary>
    /// The xp needed for each level after the first, one entry a level (from the config).
    /// </summary>
    private readonly List<int> levelsXp = new List<int>();

    /// <summary>
    /// The last level whose rank menu the player has seen; 1 on a new save.
    /// </summary>
    private int rewardedLevel = 1;

    private RankStorage() : base("rank_")
    {
    }

    /// <summary>
    /// Raised when xp brings the player to a new level.
    /// </summary>
    public event Action LevelGained = delegate { };

    /// <summary>
    /// Raised when xp is added: the xp now, and the xp added.
    /// </summary>
    public event Action<int, int> ExpGained = delegate { };

    public static RankStorage Instance
    {
        get { return instance; }
    }

    public int XP { get; private set; }

    /// <summary>
    /// The level (from 1) that the player's xp reaches.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            float percent;
            int level;
            GetPlayerXpInfo(XP, out percent, out level);
            return level;
        }
    }

    /// <summary>
    /// The xp at which the next level is reached.
    /// </summary>
    public int RequiredXP
    {
        get { return levelsXp.Take(PlayerLevel).Sum(); }
    }

    public void AddXP(int xp)
    {
        int level = PlayerLevel;
        XP += xp;
        ExpGained(XP, xp);
        if (PlayerLevel > level)
        {
            LevelGained();
        }
    }

    /// <summary>
    /// A level was reached whose rank menu the player hasn't seen yet.
    /// </summary>
    public bool NeedTakeReward
    {
        get { return rewardedLevel < PlayerLevel; }
    }

    /// <summary>
    /// The player has seen the rank menu of the next level reached.
    /// </summary>
    public void TakeReward()
    {
        rewardedLevel++;
        SaveGameService.Instance.SaveUserData("Rank reward taken");
    }

    public override void ClearLoadedItems()
    {
        levelsXp.Clear();
    }

    /// <summary>
    /// rank_levelsXp: the xp each level needs, separated by spaces.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        foreach (var xp in ((string)GetPrefixedValue(dict, "levelsXp", string.Empty, required: true)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            levelsXp.Add(Convert.ToInt32(xp));
        }
        return true;
    }

    /// <summary>
    /// The level (from 1) that the xp reaches, and how far (0 to 1) it is on the way to the next;
    /// 1 at the last level.
    /// </summary>
    public void GetPlayerXpInfo(int xp, out float percent, out int level)
    {
        level = 1;
        foreach (var levelXp in levelsXp)
        {
            if (xp < levelXp)
            {
                percent = (float)xp / levelXp;
                return;
            }
            xp -= levelXp;
            level++;
        }
        percent = 1f;
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        XP = loaderServer.LoadItem("RankStorage.xp", 0);
        rewardedLevel = loaderServer.LoadItem("RankStorage.rewardedLevel", 1);
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("RankStorage.xp", XP);
        saverServer.SaveItem("RankStorage.rewardedLevel", rewardedLevel);
    }
}
