using System.Collections.Generic;

/// <summary>
/// A PvP opponent: its deck and bus, and whether the player has already defeated it in the room.
/// </summary>
public class PVPEnemy
{
    public PVPEnemy(string userId, string nick, List<PVPUnit> deck, PaintManager.Paint busPaint, List<OwnedPart> busParts, bool defeated)
    {
        UserId = userId;
        Nick = nick;
        Deck = deck;
        BusPaint = busPaint;
        BusParts = busParts;
        Defeated = defeated;
    }

    public string UserId { get; private set; }
    public string Nick { get; private set; }
    public List<PVPUnit> Deck { get; set; }
    public PaintManager.Paint BusPaint { get; private set; }
    public List<OwnedPart> BusParts { get; private set; }
    public bool Defeated { get; private set; }
}
