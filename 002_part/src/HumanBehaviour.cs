using System.Collections;

/// <summary>
/// A melee unit: it fights the enemy in its melee zone, else goes to the nearest target, else walks
/// on.
/// </summary>
public class HumanBehaviour : CommonHumanBehaviour
{
    protected override IEnumerator CoStates()
    {
        IEnumerator it = CoResurrect();
        while (it.MoveNext())
        {
            yield return it.Current;
        }

        while (!IsDead)
        {
            ICommonBehaviour meleeTarget = Targeter.FindMeleeTarget();
            it = meleeTarget != null ? CoMeleeAttackTarget(meleeTarget) : CoHasNoMeleeTarget();
            // A step that didn't yield still takes one fixed update, so the loop never spins.
            bool yielded = false;
            while (it.MoveNext())
            {
                yielded = true;
                yield return it.Current;
            }
            if (!yielded)
            {
                yield return WaitFor.FixedUpdate;
            }
        }
    }

    protected virtual IEnumerator CoMeleeAttackTarget(ICommonBehaviour target)
    {
        return CoAttackMelee(target, ClipIdle);
    }

    protected virtual IEnumerator CoHasNoMeleeTarget()
    {
        ICommonBehaviour target = Targeter.FindTarget();
        return target == null ? CoMoveWithoutTarget() : CoMoveTo(target);
    }
}
