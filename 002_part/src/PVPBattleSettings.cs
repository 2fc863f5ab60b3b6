using System.Collections.Generic;

/// <summary>
/// A PvP battle: a user fight against one rival, or a room fight against the room's rivals in turn.
/// </summary>
public class PVPBattleSettings
{
    public enum BattleMode
    {
        User,
        Room
    }

    public PVPBattleSettings(BattleMode mode, List<PVPUnit> userDeck, List<PVPEnemy> enemies, int instaPromoteWins, int league)
    {
        CurrentMode = mode;
        CurrentPlayerDeck = userDeck;
        Enemies = enemies;
        InstaPromoteWins = instaPromoteWins;
        CurrentLeague = league;
        WonBattles = new List<PVPEnemy>();
        NewDefeatedUserIds = new List<string>();
    }

    public BattleMode CurrentMode { get; private set; }
    public List<PVPUnit> CurrentPlayerDeck { get; private set; }
    public List<PVPEnemy> Enemies { get; private set; }
    public int InstaPromoteWins { get; private set; }
    public int CurrentLeague { get; private set; }
    public int CurrentBattleNumber { get; set; }

    /// <summary>
    /// The enemies beaten so far in this fight, and the ids of the room's users first beaten now.
    /// </summary>
    public List<PVPEnemy> WonBattles { get; set; }

    public List<string> NewDefeatedUserIds { get; set; }

    public PVPEnemy CurrentEnemy
    {
        get { return Enemies[CurrentBattleNumber]; }
    }
}
