using UnityEngine;

/// <summary>
/// Moves a unit over the battle field at its creature's speed, one step a fixed update.
/// </summary>
public class UnitMover
{
    private CommonUnitBehaviour unit;
    private UnitTargeter targeter;
    private FireZonesTracker fireZonesTracker;

    public ICommonBehaviour ForcedTarget { get; private set; }

    public void Init(CommonUnitBehaviour unit, UnitTargeter targeter, FireZonesTracker fireZonesTracker)
    {
        this.unit = unit;
        this.targeter = targeter;
        this.fireZonesTracker = fireZonesTracker;
    }

    private float StepLength
    {
        get { return unit.Creature.MoveSpeedPPS * GetFreezeSlowdown() * Time.deltaTime; }
    }

    /// <summary>
    /// No freeze effect slows units in this build.
    /// </summary>
    public float GetFreezeSlowdown()
    {
        return 1f;
    }

    public bool MoveForward()
    {
        unit.XYZ += new Vector3(targeter.MoveDirectionX * StepLength, 0f, 0f);
        return true;
    }

    /// <summary>
    /// One step toward the target until it is in the melee zone; false when no step was needed.
    /// </summary>
    public bool MoveInterceptStep(ICommonBehaviour target)
    {
        if (targeter.IsTargetInMeleeZone(target, 0f))
        {
            return false;
        }
        LookAt(target);
        Vector2 delta = target.XZ - unit.XZ;
        // Stops at the edge of the melee zone, not on the target.
        float destX = target.XZ.x - Mathf.Sign(delta.x) * targeter.MeleeZoneX * 0.9f;
        float destZ = Mathf.Abs(delta.y) <= targeter.MeleeZoneZ ? unit.XZ.y : target.XZ.y;
        MoveToXZ(destX, destZ);
        return true;
    }

    public void MoveToXZ(float x, float z)
    {
        Vector2 next = Vector2.MoveTowards(unit.XZ, new Vector2(x, z), StepLength);
        unit.XYZ = new Vector3(next.x, unit.XYZ.y, next.y);
    }

    /// <summary>
    /// Turns the unit toward the target; true when its direction changed.
    /// </summary>
    public bool LookAt(ICommonBehaviour target)
    {
        float dx = target.XYZ.x - unit.XYZ.x;
        if (dx == 0f)
        {
            return false;
        }
        int dir = dx > 0f ? 1 : -1;
        if (dir == targeter.MoveDirectionX)
        {
            return false;
        }
        targeter.MoveDirectionX = dir;
        Vector3 scale = unit.BattleUnit.SpriteScale;
        unit.BattleUnit.SpriteScale = new Vector3(dir, scale.y, scale.z);
        return true;
    }

    public bool SetAndLookAtForcedTarget(ICommonBehaviour forcedTarget)
    {
        ForcedTarget = forcedTarget;
        return LookAt(forcedTarget);
    }

    /// <summary>
    /// A unit hit from behind while it has no target turns to the dealer.
    /// </summary>
    public void CheckChangeMoveDirByForcedTarget(int dirX, ICommonBehaviour dealer)
    {
        if (dealer == null || dealer.IsDead || unit.Target != null || dirX == targeter.MoveDirectionX)
        {
            return;
        }
        SetAndLookAtForcedTarget(dealer);
    }
}
