/*
 * Holds a vision radius and preferred target types; a unit counts as a base attacker when any
 * preferred type is a base.
 */
using System.Collections.Generic;
using System.Linq;

public class UnitTargetingInfo
{
    public UnitTargetingInfo(int visRadius, List<CreatureTemplate.CreatureType> priorityTargets)
    {
        VisRadius = visRadius;
        PriorityTargets = priorityTargets;
    }

    /// <summary>
    /// One shared instance with radius 0 and an empty list, so a change to its list reaches every
    /// holder.
    /// </summary>
    public static UnitTargetingInfo Empty
    {
        get { return empty; }
    }

    public List<CreatureTemplate.CreatureType> PriorityTargets { get; set; }
    public int VisRadius { get; private set; }
    public bool IsEnemyBaseAttacker { get { return PriorityTargets.Any(UnitsManager.IsBase);}}

    private static UnitTargetingInfo empty = new UnitTargetingInfo(0, new List<CreatureTemplate.CreatureType>());
}
