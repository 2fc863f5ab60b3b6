/*
 * Stores per-type resist and anti-resist fractions, where an unset type reads as 0, and reduces
 * raw damage by a resist that its anti-resist weakens.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageResist
{
    public DamageResist()
    {
    }

    public static int ApplyResistToDamage(DamageType type, int damage, float resist, float antiResist)
    {
        ThrowUtils.ThrowIfNotBetween<float>(0f, 1f, resist, $"{"invalid resist value"}: {resist}");
        ThrowUtils.ThrowIfNotBetween<float>(0f, 1f, antiResist, $"{"invalid antiResist value"}: {antiResist}");
        // Anti-resist cancels a share of resist: resist 0.5 with anti-resist 0.2 becomes 0.5 - 0.1
        // = 0.4, so 10 damage loses RoundToInt(4) = 4 and deals 6.
        resist -= resist*antiResist;

        // skip resist so small
        if (resist < 0.0001f)
        {
            return damage;
        }
        
        // amount of absorbed damage
        var absorbed = Mathf.RoundToInt(damage*resist);
        // Any real resist absorbs at least one point, so 1 damage at resist 0.3 rounds to 0
        // absorbed, is bumped to 1, and ends at 0.
        if (absorbed == 0)
        {
            absorbed = 1; // the least possible damage
        }

        // damage to the unit
        damage -= absorbed;
        if (damage < 0)
        {
            damage = 0;
        }
        return damage;
    }

    public void SetResist(DamageType type, float amount)
    {
        data[type] = amount;
    }

    public void SetAntiResist(DamageType type, float amount)
    {
        antiResists[type] = amount;
    }

    public float GetResist(DamageType type)
    {
        float resist = 0f;
        data.TryGetValue(type, out resist);
        return resist;
    }

    public float GetAntiResist(DamageType type)
    {
        float antiResist = 0f;
        antiResists.TryGetValue(type, out antiResist);
        return antiResist;
    }

    private Dictionary<DamageType, float> data = new Dictionary<DamageType, float>();
    private Dictionary<DamageType, float> antiResists = new Dictionary<DamageType, float>();
}
