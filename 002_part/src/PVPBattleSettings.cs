/// <summary>
/// A PvP battle: the enemy fought now.
/// </summary>
public class PVPBattleSettings
{
    public PVPEnemy CurrentEnemy { get; set; }
}
