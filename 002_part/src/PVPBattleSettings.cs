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
        UserDeck = userDeck;
        Enemies = enemies;
        InstaPromoteWins = instaPromoteWins;
        CurrentLeague = league;
    }

    public BattleMode CurrentMode { get; private set; }
    public List<PVPUnit> UserDeck { get; private set; }
    public List<PVPEnemy> Enemies { get; private set; }
    public int InstaPromoteWins { get; private set; }
    public int CurrentLeague { get; private set; }
    public int CurrentBattleNumber { get; set; }

    public PVPEnemy CurrentEnemy
    {
        get { return Enemies[CurrentBattleNumber]; }
    }
}
