using UnityEngine;

/// <summary>
/// A shooter's checks of a target against its weapon: range and angle.
/// </summary>
public class ShootingUtils
{
    private readonly HumanRangeBehaviour shooter;

    public ShootingUtils(HumanRangeBehaviour shooter)
    {
        this.shooter = shooter;
    }

    public bool IsTargetInShootRangeRadius(ICommonBehaviour target)
    {
        return Vector2.Distance(shooter.XZ, target.XZ) <= shooter.Creature.Weapon.RangeRadius;
    }

    /// <summary>
    /// The target is in front of the shooter, within half the weapon's shoot angle of its facing.
    /// </summary>
    public bool IsGoodShootAngle(ICommonBehaviour target)
    {
        Vector2 delta = target.XZ - shooter.XZ;
        float forward = delta.x * shooter.Targeter.MoveDirectionX;
        if (forward <= 0f)
        {
            return false;
        }
        float angle = Mathf.Atan2(Mathf.Abs(delta.y), forward) * Mathf.Rad2Deg;
        return angle <= shooter.Creature.Weapon.ShootAngle * 0.5f;
    }
}
