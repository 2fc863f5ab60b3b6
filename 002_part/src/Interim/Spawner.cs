using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit Spawner.cs, which stays out of the build until the battle
/// units it spawns are written. Only its deck parsing, the x its shooter covers and SpawnInfo, as that
/// file has them. Delete this file when Spawner.cs builds.
/// </summary>
public abstract class Spawner : MonoBehaviour
{
    public abstract float XPosUnderShooterFire { get; }

	/// <summary>
	/// Tokens are "&lt;card&gt;[-count]", split on spaces and '\r' only. "zombie-3 5" gives three
	/// zombie cards, then a 5-second delay. A missing count means 1, and a count of 0 adds nothing.
	/// </summary>
	public static List<DeckItem> ParseDeckFromString(string deckString)
	{
		if (String.IsNullOrEmpty(deckString))
		{
			return null;
		}

		var result = new List<DeckItem>();

		var tokens = deckString.Split(new char[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (var token in tokens)
		{
			var split = token.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

			// More than one '-' in a token is rejected. A non-numeric count makes int.Parse throw.
			if (split.Count() > 2)
			{
				throw new Exception(string.Format("Invalid config value: {0}", deckString));
			}

			var delaySec = DeckItem.FromString(split[0]);

			if (delaySec == null)
			{
				throw new Exception(string.Format("Invalid token element: {0}", split[0]));
			}

			var count = (split.Count() < 2) ? 1 : int.Parse(split[1]);
			AddSomeItemsInList(result, delaySec, count);
		}

		return result;
	}

	private static void AddSomeItemsInList<T>(List<T> list, T item, int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			list.Add(item);
		}
	}

    public class SpawnInfo
    {
        public UnitTeam Team { get; set; }

        public BattleUnit BattleUnit { get; set; }

        public CreatureTemplate.CreatureType RealType { get; set; }

        public CommonUnitBehaviour.ResurrectType ResurrectType { get; set; }

        public CreatureTemplate.CreatureType VisualType { get; set; }

        public UnitRandomizer.Bonus Bonus { get; set; }

        public int SpawnLookDirectionX { get; set; }

        public int ResurrectCounter { get; set; }

        public bool FromStartWave { get; set; }

        public bool FromFinalWave { get; set; }

        public bool FindsTargetsEverywhere { get; set; }

    }
}
