/*
 * Converts a deck between PVPUnit lists and the flat byte sequence the PVP server uses. There are
 * two layouts: OnlyPositions uses 2 bytes per unit (type, position), and WithUpgradeRates uses 6
 * bytes (type, rank, health, attack, luck, position). Serialize writes a JArray, and in the full
 * layout it takes rank and bonuses from UnitUpgradeManager for the unit's creature type rather
 * than from the PVPUnit's own fields. Deserialize reads a byte array laid out the same way and
 * builds PVPUnit objects.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PVPUnit
{
	public PVPUnit(CreatureTemplate.CreatureType creatureType, byte unitLevel, byte healthBonus, byte attackBonus, byte luckBonus, byte position)
	{
		CreatureType = creatureType;
		UnitLevel = unitLevel;
		HealthBonus = healthBonus;
		AttackBonus = attackBonus;
		LuckBonus = luckBonus;
		Position = position;
	}

	/// <summary>
	/// The short form leaves level and all bonuses at 0.
	/// </summary>
	public PVPUnit(CreatureTemplate.CreatureType creatureType, byte position)
	{
		CreatureType = creatureType;
		Position = position;
	}

	public CreatureTemplate.CreatureType CreatureType { get; private set; }

	public int UnitLevel { get; private set; }

	public int HealthBonus { get; private set; }

	public int AttackBonus { get; private set; }

	public int LuckBonus { get; private set; }

	public int Position { get; private set; }
}

public class PVPUnitsSerializer
{
    public enum PVPUnitsSerializerOptions
    {
        OnlyPositions,
        WithUpgradeRates
    }

	/// <summary>
	/// Bytes per unit in each layout.
	/// </summary>
	private const int VPUFull = 6;
	private const int VPUCompact = 2;

	public PVPUnitsSerializer()
	{
	}

	public static JArray Serialize(List<PVPUnit> deck, PVPUnitsSerializerOptions option)
	{
		Debug.Log($"Serialize deck started with option {option.ToString()}");
		JArray result = new JArray();
		switch (option)
		{
			case PVPUnitsSerializerOptions.WithUpgradeRates:
				foreach (PVPUnit unit in deck)
				{
					UnitUpgradeManager.UnitUpgradeRecord bonus = UnitUpgradeManager.Instance.GetRecord(unit.CreatureType);
					// The attack slot holds the melee or the ranged upgrade total, depending on
					// the creature's kind.
					UnitUpgradeManager.UpgradeType upgr = UnitsManager.Instance.GetCreature(unit.CreatureType).IsMeleeUnit ? UnitUpgradeManager.UpgradeType.Melee : UnitUpgradeManager.UpgradeType.Ranged;
					// Every field except Position passes through a byte cast, so it is written as
					// a value from 0 to 255.
					result.Add((byte)unit.CreatureType);
					result.Add((byte)bonus.CurrentRank);
					result.Add((byte)bonus.GetTotalUpgrade(UnitUpgradeManager.UpgradeType.Health));
					result.Add((byte)bonus.GetTotalUpgrade(upgr));
					result.Add((byte)bonus.GetTotalUpgrade(UnitUpgradeManager.UpgradeType.Fortune));
					// Position is added from the int property without a byte cast.
					result.Add(unit.Position);
					Debug.Log($"{unit.ToString()} serialized");
				}
				break;
			case PVPUnitsSerializerOptions.OnlyPositions:
				foreach (var unit in deck)
				{
					result.Add((byte)unit.CreatureType);
					result.Add(unit.Position);
					Debug.Log($"{unit.ToString()} serialized");
				}
				break;
			default:
				Debug.LogError("Unknown option");
				// An unknown option returns null rather than an empty array.
				return null;
		}
		Debug.Log("Serialize deck finished");
		return result;
	}

	public static List<PVPUnit> Deserialize(byte[] serializedDeck, PVPUnitsSerializerOptions option)
	{
		Debug.Log($"Deserialize deck started with option {option.ToString()}");
		var result = new List<PVPUnit>();
		switch (option)
		{
			case PVPUnitsSerializerOptions.WithUpgradeRates:
				// Integer division drops any incomplete trailing unit. Example: 13 bytes give 13 /
				// 6 = 2 units, and the last byte is ignored.
				for (int i = 0; i < serializedDeck.Length / VPUFull; i++)
				{
					var creatureType = (CreatureTemplate.CreatureType)serializedDeck[i * VPUFull];
					var lvl = serializedDeck[i * VPUFull + 1];
					var health = serializedDeck[i * VPUFull + 2];
					var attack = serializedDeck[i * VPUFull + 3];
					var luck = serializedDeck[i * VPUFull + 4];
					var position = serializedDeck[i * VPUFull + 5];
					result.Add(new PVPUnit(creatureType, lvl, health, attack, luck, position));
					Debug.Log($"{creatureType} deserialized with params:{System.Environment.NewLine}"
						+ $"Lvl: {lvl}, Health: {health}, Attack: {attack}, Luck: {luck}, Position: {position}");
				}
				break;
			case PVPUnitsSerializerOptions.OnlyPositions:
				// Example: 5 bytes give 5 / 2 = 2 units, and the fifth byte is ignored.
				for (int i = 0; i < serializedDeck.Length / VPUCompact; i++)
				{
					var creatureType = (CreatureTemplate.CreatureType)serializedDeck[i * VPUCompact];
					var position = serializedDeck[i * VPUCompact + 1];
					result.Add(new PVPUnit(creatureType, position));
					Debug.Log($"{creatureType} deserialized with params:{System.Environment.NewLine}"
						+ $"Position: {position}");
				}
				break;
			default:
				Debug.LogError("Unknown option");
				// As in Serialize, an unknown option gives null rather than an empty list.
				return null;
		}
		Debug.Log("Deserialize deck finished");
		return result;
	}
}
