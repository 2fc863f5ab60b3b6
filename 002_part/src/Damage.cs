/*
 * Holds a damage type, amount and crit chance, with a copy method and config loaders.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Damage
{
    public Damage(DamageType type, int value, float critChance)
    {
        Type = type;
        Value = value;
        CritChance = critChance;
    }

    public DamageType Type { get; set; }
    public int Value { get; set; }
    public float CritChance { get; set; }

	public Damage Clone()
    {
	    var res = new Damage(Type, Value, CritChance);
		return res;
    }

    public void LoadConfigDamage(int value)
    {
        Value = value;
    }

    public void TryLoadConfigDamage(Dictionary<string, object> dict, string key)
    {
        object val;
        if (dict.TryGetValue(key, out val))
        {
            // The unboxing cast needs a boxed long, and any other boxed type throws
            // InvalidCastException; a missing key leaves Value unchanged.
            Value = (int) ((long) val);
        }
    }

    public void LoadConfigCrit(float critChance)
    {
        CritChance = critChance;
    }

    /// <summary>
    /// Draws a uniform float in [0, 1], so a chance of 0.25 passes about a quarter of the time.
    /// </summary>
    public bool CheckIfCritical()
    {
        return CritChance >= UnityEngine.Random.Range(0f, 1f);
    }
}
