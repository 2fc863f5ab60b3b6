using System.Collections.Generic;

/// <summary>
/// A PvP battle: the enemy fought now.
/// </summary>
public class PVPBattleSettings
{
    public enum BattleMode
    {
        User,
        Room
    }

    public BattleMode CurrentMode { get; set; }

    public int CurrentLeague { get; set; }

    /// <summary>
    /// The enemies beaten so far in this fight, and the ids of the room's users first beaten now.
    /// </summary>
    public List<PVPEnemy> WonBattles { get; set; }

    public List<string> NewDefeatedUserIds { get; set; }

    public PVPEnemy CurrentEnemy { get; set; }

    public List<PVPEnemy> Enemies { get; set; }

    public List<PVPUnit> CurrentPlayerDeck { get; set; }
}
