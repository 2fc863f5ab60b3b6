/*
 * Turns one deck token into a card. A token that parses as an integer is a delay of that many
 * seconds. Anything else must parse as a creature name, and a token that is neither yields null
 * after a log message.
 */
using UnityEngine;

public class DeckItem
{
    public enum ItemType
    {
        Creature,
        Delay,
    }

    public ItemType Type { get; private set; }

    public CreatureTemplate.CreatureType CreatureType { get; private set; }

    public int DelaySec { get; private set; }

    public static DeckItem FromString(string s)
    {
        int delaySec = 0;
        // For example, "12" becomes a 12-second delay card.
        if (int.TryParse(s, out delaySec))
        {
            var result = new DeckItem
            {
                Type = ItemType.Delay,
                CreatureType = CreatureTemplate.CreatureType.None,
                DelaySec =  delaySec
            };
            return result;
        }

        CreatureTemplate.CreatureType ct;
        if (!CreatureTemplate.ParseUnit(s, out ct))
        {
            Debug.Log(string.Format("Can not parse {0} as creature", s));
            return null;
        }
        var item = new DeckItem
        {
            Type = ItemType.Creature,
            CreatureType = ct,
            DelaySec = -1
        };

        return item;
    }
}
