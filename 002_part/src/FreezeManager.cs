/*
 * Keeps each frozen unit's freeze end time in game seconds. AddZoneFreeze sets it, IsFrozen tests
 * for an entry, and Update drops entries once their time passes or their unit is destroyed.
 * Freezing a unit that is already frozen replaces its end time rather than adding to it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frozen units carry the freeze debuff for the seconds the freeze gives.
/// </summary>
public class FreezeManager : MonoBehaviour
{
    public enum FreezeResult
    {
        None,
        Frozen,
        Resisted,
    }

    private readonly Dictionary<CommonUnitBehaviour, float> frozenUntil = new Dictionary<CommonUnitBehaviour, float>();

    public bool IsFrozen(ICommonBehaviour unit)
    {
        CommonUnitBehaviour behaviour = unit as CommonUnitBehaviour;
        return behaviour != null && frozenUntil.ContainsKey(behaviour);
    }

    /// <summary>
    /// Only units freeze, and not those resisting the freeze.
    /// </summary>
    public FreezeResult AddZoneFreeze(ICommonBehaviour target, float seconds)
    {
        CommonUnitBehaviour unit = target as CommonUnitBehaviour;
        if (unit == null || unit.IsDead)
        {
            return FreezeResult.None;
        }
        if (unit.HaveResistForFreezeDebuff)
        {
            return FreezeResult.Resisted;
        }
        // Time.time 10 with seconds 2 gives 12; the entry is removed in the first Update at or
        // after 12.
        frozenUntil[unit] = Time.time + seconds;
        return FreezeResult.Frozen;
    }

    private void Update()
    {
        // Iterates a copy, since removing from the dictionary while enumerating it throws.
        foreach (KeyValuePair<CommonUnitBehaviour, float> pair in new List<KeyValuePair<CommonUnitBehaviour, float>>(frozenUntil))
        {
            if (pair.Key == null || Time.time >= pair.Value)
            {
                frozenUntil.Remove(pair.Key);
            }
        }
    }
}
