/*
 * Holds, for each dying creature type, a weighted list of creature types it can turn into, read
 * from a flat key-value config. Load rebuilds the table and returns the same object. TryConvert
 * then asks DropManager.GenerateDrop for one result by weight, or returns None when the creature
 * has no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnDeadConversion
{
	public const CreatureTemplate.CreatureType DefaultCreature = CreatureTemplate.CreatureType.None;

	private class ConversionData
	{
		public ConversionData()
		{
			Chances = new Dictionary<CreatureTemplate.CreatureType, int>();
		}

		public Dictionary<CreatureTemplate.CreatureType, int> Chances { get; private set; }
	}

	private Dictionary<CreatureTemplate.CreatureType, ConversionData> config = new Dictionary<CreatureTemplate.CreatureType, ConversionData>();

	public OnDeadConversion Load(Dictionary<string, object> dict)
	{
		config.Clear();

		object value;
		// The list key holds space-separated names. Each name N points at a key
		// battleparam_onDeadConvertion_N whose value is "source result weight". For example, the
		// list "a" with _a = "X Y 30" gives X a weight of 30 toward Y.
		if (!dict.TryGetValue("battleparam_onDeadConvertion_List", out value))
		{
			return this;
		}
		string[] tokens = value.ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		foreach (var token in tokens)
		{
			object item;
			string key = "battleparam_onDeadConvertion_" + token;
			if (!dict.TryGetValue(key, out item))
			{
				Debug.LogWarning("Config key not found " + key);
				continue;
			}

			string[] elements = item.ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (elements.Length != 3)
			{
				Debug.LogWarning("Config. Tokens count != 3 at " + key);
				continue;
			}

			CreatureTemplate.CreatureType source;
			// An unparseable source or result name skips the entry without a warning here.
			if (!CreatureTemplate.ParseUnit(elements[0], out source))
				continue;

			CreatureTemplate.CreatureType result;
			if (!CreatureTemplate.ParseUnit(elements[1], out result))
				continue;

			int chance;
			if (!int.TryParse(elements[2], out chance))
			{
				Debug.LogWarning("Config. Weight parse failed " + key);
				continue;
			}

			if (!config.ContainsKey(source))
			{
				config.Add(source, new ConversionData());
			}

			// A repeated source-result pair keeps the first weight.
			if (config[source].Chances.ContainsKey(result))
			{
				Debug.LogWarning("Config. Detected dublicate of target convertion at " + key);
			}
			else
			{
				config[source].Chances.Add(result, chance);
			}
		}

		return this;
	}

	public CreatureTemplate.CreatureType TryConvert(CreatureTemplate.CreatureType creature)
	{
		if (!config.ContainsKey(creature) || config[creature].Chances.Count < 1)
		{
			return DefaultCreature;
		}

		var data = config[creature];
		var drop = DropManager.GenerateDrop<CreatureTemplate.CreatureType>(
			data.Chances.Count,
			i => data.Chances.ElementAt(i).Key,
			i => data.Chances.ElementAt(i).Value
		);
		return drop;
	}
}
