using System.Collections;
using UnityEngine;

/// <summary>
/// A unit with a gun: it shoots the nearest target in its weapon's range, reloading when the clip
/// is short of a shot, and fights in melee what reaches it.
/// </summary>
public class HumanRangeBehaviour : HumanBehaviour
{
    private int clipFire;
    private int clipReload;
    private ShootingUtils shootingUtils;

    protected virtual int ClipFire { get { return clipFire; } }

    protected ShootingUtils ShootingUtils
    {
        get { return shootingUtils ?? (shootingUtils = new ShootingUtils(this)); }
    }

    protected virtual Vector2 BulletSpawnPos
    {
        get { return XZ + new Vector2(Creature.Weapon.OffsetX * Targeter.MoveDirectionX, 0f); }
    }

    public Vector2 LastBulletSpawnPos { get; private set; }

    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();
        clipFire = BattleUnit.GetClip(ClipData.HashFire);
        clipReload = BattleUnit.GetClip(ClipData.HashReload);
    }

    protected override IEnumerator CoHasNoMeleeTarget()
    {
        ICommonBehaviour target = Targeter.FindTargetInRadius(Creature.Weapon.RangeRadius);
        if (target == null)
        {
            return base.CoHasNoMeleeTarget();
        }
        if (!CanShootWithoutReload())
        {
            return CoReload();
        }
        return CoShootAt(target);
    }

    private IEnumerator CoShootAt(ICommonBehaviour target)
    {
        SetTarget(target);
        UnitMover.LookAt(target);
        if (!ShootingUtils.IsGoodShootAngle(target))
        {
            IEnumerator move = CoMoveToTargetVertically(target);
            while (move.MoveNext())
            {
                yield return move.Current;
            }
            yield break;
        }
        IEnumerator shoot = CoShoot();
        while (shoot.MoveNext())
        {
            yield return shoot.Current;
        }
    }

    protected bool CanShootWithoutReload()
    {
        return Creature.Weapon.Cage.Has(Mathf.Max(1, Creature.Weapon.NeedAmmoToShoot));
    }

    /// <summary>
    /// Plays the reload clip, or waits the clip's reload time, then fills the clip.
    /// </summary>
    protected IEnumerator CoReload()
    {
        if (clipReload != 0)
        {
            IEnumerator it = CoPlayClipOnce(clipReload);
            while (it.MoveNext())
            {
                yield return it.Current;
            }
        }
        else
        {
            float end = Time.time + Creature.Weapon.Cage.ReloadTime;
            do
            {
                yield return WaitFor.FixedUpdate;
            } while (Time.time < end);
        }
        if (!IsDead)
        {
            Creature.Weapon.Cage.Reload();
        }
    }

    /// <summary>
    /// One shot at the target: the fire clip's event spends the ammo and deals the weapon's damage.
    /// </summary>
    protected IEnumerator CoShoot()
    {
        int clip = ClipFire;
        BattleUnit.PlayClip(clip, OnShootTriggered);
        do
        {
            if (IsDead)
            {
                break;
            }
            yield return WaitFor.FixedUpdate;
        } while (!BattleUnit.IsClipEnded);
        BattleUnit.ClearEventDelegate(clip);
    }

    private void OnShootTriggered()
    {
        Fire(spawnBullet: true, playSound: true);
        if (Target == null || Target.IsDead)
        {
            return;
        }
        Damage damage = Creature.Weapon.Damage;
        var options = new AttackOptions().Set(AttackOption.Critical, damage.CheckIfCritical());
        AttackManager.DoAttack(this, Target, damage.Value, damage.Type, Targeter.MoveDirectionX, options);
    }

    /// <summary>
    /// Spends the shot's ammo from the clip.
    /// </summary>
    protected void Fire(bool spawnBullet, bool playSound)
    {
        Creature.Weapon.Cage.Spend(Mathf.Max(1, Creature.Weapon.NeedAmmoToShoot));
        if (spawnBullet)
        {
            LastBulletSpawnPos = BulletSpawnPos;
        }
    }

    /// <summary>
    /// One step along z toward the target's line; yields nothing when already on it.
    /// </summary>
    protected IEnumerator CoMoveToTargetVertically(ICommonBehaviour target)
    {
        if (Mathf.Abs(target.XZ.y - XZ.y) <= Targeter.MeleeZoneZ)
        {
            yield break;
        }
        UnitMover.MoveToXZ(XZ.x, target.XZ.y);
        BattleUnit.PlayClipIfNotPlaying(ClipMove);
        yield return WaitFor.FixedUpdate;
    }
}
