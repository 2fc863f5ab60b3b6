using System;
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

    private RankStorage() : base("rank_")
    {
    }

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
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("RankStorage.xp", XP);
    }
}
