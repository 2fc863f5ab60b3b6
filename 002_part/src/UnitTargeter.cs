using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A unit's facing and its choice of targets among the living units of the other teams.
/// </summary>
public class UnitTargeter
{
    private const float DefaultMeleeZoneX = 25f;
    private const float DefaultMeleeZoneZ = 10f;
    private const float TapRadiusUnit = 20f;

    private readonly CommonUnitBehaviour unit;
    private IEnumerable<ICommonBehaviour> targets = Enumerable.Empty<ICommonBehaviour>();

    public UnitTargeter(CommonUnitBehaviour unit)
    {
        this.unit = unit;
        MoveDirectionX = 1;
        MeleeZoneX = DefaultMeleeZoneX;
        MeleeZoneZ = DefaultMeleeZoneZ;
    }

    public int MoveDirectionX { get; set; }
    public float MeleeZoneX { get; set; }
    public float MeleeZoneZ { get; set; }
    public bool FindsTargetsEverywhere { get; private set; }
    public float AoeRadius { get; private set; }
    public float AoeHalfRadiusZ { get; private set; }

    public void Init(int moveDirectionX, CommonUnitBehaviour owner, IEnumerable<ICommonBehaviour> targets, bool findsTargetsEverywhere, float aoeRadius, float aoeHalfRadiusZ)
    {
        MoveDirectionX = moveDirectionX;
        this.targets = targets;
        FindsTargetsEverywhere = findsTargetsEverywhere;
        AoeRadius = aoeRadius;
        AoeHalfRadiusZ = aoeHalfRadiusZ;
    }

    /// <summary>
    /// The living units of the other teams, read from the register at each use.
    /// </summary>
    public IEnumerable<ICommonBehaviour> GetHumanTargets()
    {
        UnitRegister register = GameController.Instance.UnitRegister;
        return register.Units.Where(u => u != (ICommonBehaviour)unit && u.Team != unit.Team && !u.IsDead);
    }

    /// <summary>
    /// The nearest target; without FindsTargetsEverywhere only those ahead of the unit or within its
    /// melee zone.
    /// </summary>
    public ICommonBehaviour FindTarget()
    {
        return Nearest(targets.Where(t => !t.IsDead && (FindsTargetsEverywhere || IsAhead(t) || IsTargetInMeleeZone(t, 0f))));
    }

    public ICommonBehaviour FindMeleeTarget()
    {
        return Nearest(targets.Where(t => !t.IsDead && IsTargetInMeleeZone(t, 0f)));
    }

    public ICommonBehaviour FindTargetInRadius(float radius)
    {
        return Nearest(targets.Where(t => !t.IsDead && Vector2.Distance(unit.XZ, t.XZ) <= radius));
    }

    /// <summary>
    /// A distant shooter's target: the nearest one ahead that the filter lets through.
    /// </summary>
    public ICommonBehaviour FindBestDistTargetForHumanAttacker(Func<ICommonBehaviour, bool> filter)
    {
        return Nearest(targets.Where(t => !t.IsDead && IsAhead(t) && filter(t)));
    }

    /// <summary>
    /// The target the player tapped: the one nearest the tapped point, within the tap radius (the
    /// config's billManualShootTapRadius, in unit widths) of it.
    /// </summary>
    public ICommonBehaviour FindTargetForManualBillShoot(Func<ICommonBehaviour, bool> filter, Vector2 worldXZ)
    {
        float radius = BattleParams.Instance.BillManualShootTapRadius * TapRadiusUnit;
        return targets.Where(t => !t.IsDead && filter(t) && Vector2.Distance(t.XZ, worldXZ) <= radius)
            .OrderBy(t => Vector2.Distance(t.XZ, worldXZ)).FirstOrDefault();
    }

    /// <summary>
    /// Any enemy unit ahead, not a base, picked at random.
    /// </summary>
    public ICommonBehaviour GetRandomTargetForLeftTeamBillMinigun()
    {
        var candidates = targets.Where(t => !t.IsDead && t.Type != UnitType.Base && IsAhead(t)).ToList();
        return candidates.Count == 0 ? null : candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    public bool IsTargetInMeleeZone(ICommonBehaviour target, float extraX)
    {
        Vector2 delta = target.XZ - unit.XZ;
        return Mathf.Abs(delta.x) <= MeleeZoneX + extraX && Mathf.Abs(delta.y) <= MeleeZoneZ;
    }

    private bool IsAhead(ICommonBehaviour target)
    {
        return (target.XYZ.x - unit.XYZ.x) * MoveDirectionX >= 0f;
    }

    private ICommonBehaviour Nearest(IEnumerable<ICommonBehaviour> candidates)
    {
        return candidates.OrderBy(t => Vector2.Distance(unit.XZ, t.XZ)).FirstOrDefault();
    }
}
