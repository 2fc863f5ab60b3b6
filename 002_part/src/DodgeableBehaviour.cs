/*
 * Ranged unit that may dodge sideways instead of making a melee attack, and ignores hits while it
 * dodges. A DOTween tween slides the health bar, fear place and balloon to the dodge offset while
 * the Special clip plays. Then the unit's position jumps by the same offset and the attachments
 * return to local 0. The tween speed follows the freeze slowdown.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class DodgeableBehaviour : HumanRangeBehaviour
{
    private Tween dodgeTween;

    private bool makeDebudDodge;

    /// <summary>
    /// Forces one dodge the next time CoHasNoMeleeTarget runs.
    /// </summary>
    public void MakeDodgeDebug()
    {
        this.makeDebudDodge = true;
    }

    protected override IEnumerator CoHasNoMeleeTarget()
    {
        if (this.makeDebudDodge)
        {
            this.makeDebudDodge = false;
            yield return this.MakeDodge();
        }

        yield return base.CoHasNoMeleeTarget();
    }

    protected override IEnumerator CoPerformNonLoopMeleeAttack()
    {
        // Integer Random.Range(0, 2) returns 0 or 1, so an allowed dodge happens half the time.
        if (this.CanMakeDodge() && Random.Range(0, 2) == 0)
        {
            yield return this.MakeDodge();
        }
        else
        {
            yield return base.CoPerformNonLoopMeleeAttack();
        }
    }

    private bool CanMakeDodge()
    {
        // Этой проверкой допускаем только один случай : когда пытается изменить свое x-ое положение за пределы стен
        // Этого нельзя допускать, так как он не ходит по homescreen по x-ось.
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            // Example: x=225 allows a dodge, while x=-240 does not. The base check below is
            // skipped in PvP.
            return Mathf.Abs(this.XZ.x) < 230;
        }

        // Проверяем находится ли позиция, на который юнит будет ходить, в пределах позиции базы
        if (PositionChecker.IsPointInsideBase(this.Team, this.GetPositionAfterDodge()))
        {
            return false;
        }

        return true;
    }

    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        // A live tween marks an ongoing dodge. Hits then return false without reaching the base
        // handler.
        if (this.dodgeTween != null)
        {
            return false;
        }

        return base.Attacked(dealer, damage, dmgType, dmgDirX, options);
    }

    private float GetDodgeOffsetX()
    {
        // The dodge goes against MoveDirectionX. Example: direction 1 with h_judi gives -73, and
        // types other than h_judi and h_hero move 1 unit.
        int sign = -Targeter.MoveDirectionX;

        switch (this.CreatureType)
        {
            case CreatureTemplate.CreatureType.h_judi: sign *= 73; break;
            case CreatureTemplate.CreatureType.h_hero: sign *= 16; break;
        }

        return sign;
    }

    private Vector3 GetPositionAfterDodge()
    {
        return this.XYZ + new Vector3(this.GetDodgeOffsetX(), 0, 0);
    }

    /// <summary>
    /// Once the clip ends, killing the tween clears dodgeTween through OnKill, which ends the
    /// immunity. The position jump and the reset of the attachments to 0 then cancel out on screen.
    /// </summary>
    private IEnumerator MakeDodge()
    {
        this.MakeDodgeTween();
        this.FreezeEffectChanged += this.DodgeListenFreeze;

        yield return this.CoPlayClipOnce(ClipData.HashSpecial);

        this.FreezeEffectChanged -= this.DodgeListenFreeze;
        TweenUtils.KillAndNull(ref this.dodgeTween);
        this.BattleUnit.PlayClip(ClipData.HashIdle);
        this.XYZ = this.GetPositionAfterDodge();
        this.SetDodgePositionsX(0);
    }

    private void DodgeListenFreeze(ICommonBehaviour unit)
    {
        this.UpdateDodgeTweenTimeScale();
    }

    private void SetDodgePositionsX(float x)
    {
        this.HealthBar.transform.SetLocalX(x);
        this.BattleUnit.FearAnimationPlace.transform.SetLocalX(x);
        if (this.Balloon != null)
            this.Balloon.transform.SetLocalX(x);
    }

    private void UpdateDodgeTweenTimeScale()
    {
        if (this.dodgeTween == null)
        {
            return;
        }

        float unitScale = this.UnitMover.GetFreezeSlowdown();

        // A frozen unit dodges at the same slowed rate.
        this.dodgeTween.timeScale = unitScale;
    }

    private void MakeDodgeTween()
    {
        // Tweens from the health bar's current local x to the offset over 0.7s.
        this.dodgeTween = DOTween.To(
            () => this.HealthBar.transform.localPosition.x,
            (c) =>
            {
                this.SetDodgePositionsX(c);
            },
            this.GetDodgeOffsetX(), 0.7f
        );

        this.dodgeTween.SetEase(Ease.InOutQuad);
        // Nulling the field on kill lets dodgeTween serve as the is-dodging flag.
        this.dodgeTween.OnKill(() =>
        {
            this.dodgeTween = null;
        });

        this.UpdateDodgeTweenTimeScale();
    }
}
