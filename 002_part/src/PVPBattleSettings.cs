using System.Collections.Generic;

/// <summary>
/// A PvP battle: the enemy fought now.
/// </summary>
public class PVPBattleSettings
{
    public PVPEnemy CurrentEnemy { get; set; }

    public int CurrentLeague { get; set; }

    public List<PVPEnemy> Enemies { get; set; }

    public List<PVPUnit> CurrentPlayerDeck { get; set; }
}
