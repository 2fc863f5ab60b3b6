/// <summary>
/// The physics layers units are put on by team, so each side's hits find the other's victims.
/// </summary>
public static class Layers
{
    public const int LayerLeftTeamVictim = 8;
    public const int LayerRightTeamVictim = 9;
    public const int LayerNeutralVictim = 10;
}
