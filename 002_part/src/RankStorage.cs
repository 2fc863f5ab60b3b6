using System.Collections.Generic;

/// <summary>
/// The player's rank: levels by accumulated xp.
/// </summary>
public class RankStorage
{
    private static RankStorage instance;

    /// <summary>
    /// The xp needed for each level after the first, one entry a level (from the config).
    /// </summary>
    private readonly List<int> levelsXp = new List<int>();

    public static RankStorage Instance
    {
        get { return instance ?? (instance = new RankStorage()); }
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
}
