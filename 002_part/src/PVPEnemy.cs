using System.Collections.Generic;

/// <summary>
/// A PvP opponent and the units of its deck.
/// </summary>
public class PVPEnemy
{
    public List<PVPUnit> Deck { get; set; }
}
