/*
 * Ranged unit that, while it has a melee target, fires a separate near clip and moves its bullet
 * spawn to its own front edge. hasMeleeTarget is set when CoMeleeAttackTarget starts and cleared
 * by CoHasNoMeleeTarget, and ClipFire and BulletSpawnPos read it. In melee, one pass reloads if
 * needed, or otherwise closes in, fixes the shot angle, or shoots.
 */
using System.Collections;
using UnityEngine;

public class Charlotte : HumanRangeBehaviour
{
    int clipFireNear;

    bool hasMeleeTarget;

    protected override int ClipFire { get { return this.hasMeleeTarget ? this.clipFireNear : base.ClipFire; } }

    protected override Vector2 BulletSpawnPos
    {
        get
        {
            Vector2 spawnPos = base.BulletSpawnPos;

            if (this.hasMeleeTarget)
            {
                // The spawn sits 0.1 inside the edge facing MoveDirectionX: the right edge when it
                // is positive, otherwise the left.
                spawnPos.x = Targeter.MoveDirectionX > 0 ? (this.Right - 0.1f) : (this.Left + 0.1f);
            }

            return spawnPos;
        }
    }

    public override void InitHuman(Spawner.SpawnInfo info)
    {
        // The near clip is resolved before base initialisation runs.
        this.clipFireNear = info.BattleUnit.GetClip(ClipData.HashFireNear);
        base.InitHuman(info);
    }

    protected override IEnumerator CoHasNoMeleeTarget()
    {
        this.hasMeleeTarget = false;
        return base.CoHasNoMeleeTarget();
    }

    protected override IEnumerator CoMeleeAttackTarget(ICommonBehaviour target)
    {
        this.hasMeleeTarget = true;

        if (!this.CanShootWithoutReload())
        {
            IEnumerator reload = this.CoReload();
            while (reload.MoveNext())
            {
                yield return reload.Current;
            }
        }
        else
        {
            IEnumerator moveToTarget = this.CoSetTarget(target, this.ClipIdle);
            // If MoveNext returns false on the first step, no move was needed, so the angle is
            // checked instead.
            if (moveToTarget.MoveNext())
            {
                do
                {
                    yield return moveToTarget.Current;
                } while (moveToTarget.MoveNext());
            }
            else if (!ShootingUtils.IsGoodShootAngle(target))
            {
                IEnumerator moveVertically = this.CoMoveToTargetVertically(target);
                if (moveVertically.MoveNext())
                {
                    do
                    {
                        yield return moveVertically.Current;
                    } while (moveVertically.MoveNext());
                }
                else
                {
                    // Yields one fixed step so that a pass with nothing to do still yields.
                    yield return WaitFor.FixedUpdate;
                }
            }
            else
            {
                IEnumerator meleeAttack = this.CoShootAtCloseRange();
                while (meleeAttack.MoveNext())
                {
                    yield return meleeAttack.Current;
                }
            }
        }
    }

    protected IEnumerator CoShootAtCloseRange()
    {
        IEnumerator beforeAttack = this.CoBeforeMeleeAttack(this.ClipIdle);
        while (beforeAttack.MoveNext())
        {
            yield return beforeAttack.Current;
        }

        // Either side may have died during the wind-up, and then no shot is fired.
        if (this.IsDead || this.Target.IsDead)
        {
            yield break;
        }

        IEnumerator shoot = this.CoShoot();
        while (shoot.MoveNext())
        {
            yield return shoot.Current;
        }
    }
}
