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
        // The fight starts at the first rival not yet defeated (the first when all are).
        CurrentBattleNumber = System.Math.Max(0, enemies.FindIndex(e => !e.Defeated));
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
    /// The enemies beaten so far in this fight, and their ids.
    /// </summary>
    public List<PVPEnemy> WonBattles { get; set; }

    public List<string> NewDefeatedUserIds { get; set; }

    public PVPEnemy CurrentEnemy
    {
        get { return Enemies[CurrentBattleNumber]; }
    }
}
