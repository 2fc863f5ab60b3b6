/*
 * Animates a car's layered bobbing and jumping with DOTween sequences on the transforms given to
 * the constructor, whose local positions at that moment become the rest pose. At most one roll
 * sequence and one jump sequence are held at a time. Each sequence clears its own field from its
 * OnKill callback and, unless Kill was called, puts the layers it moved back at rest. Kill cannot
 * be undone: after it, every public method returns at once, GetCorpseOffset with an error log and
 * 0.
 */
using DG.Tweening;
using UnityEngine;

public class CarLayersEffects
{
    public CarLayersEffects(Transform noJumpTransform, Transform back, Transform middle, Transform front, Transform holder)
    {
        NoJumpTransform = noJumpTransform;
        Back = back;
        Middle = middle;
        Front = front;
        Holder = holder;
        // Rest poses; every later move is computed from these, not from the current position.
        OriginBack = Back.transform.localPosition;
        OriginMiddle = Middle.transform.localPosition;
        OriginFront = Front.transform.localPosition;
        OriginHolder = holder.transform.localPosition;
        TweenerRoll = null;
        TweenerJump = null;
        OffsetDeltaWheels = Vector2.zero;
        KillEffectsCalled = false;
    }

    Transform NoJumpTransform { get; set;}
    Transform Back { get; set; }
    Transform Middle { get; set; }
    Transform Front { get; set; }
    Transform Holder { get; set; }
    
    Vector3 OriginBack { get; set; }
    Vector3 OriginMiddle { get; set; }
    Vector3 OriginFront { get; set; }
    Vector3 OriginHolder { get; set; }
    Sequence TweenerRoll { get; set; }
    Sequence TweenerJump { get; set; }
    Vector2 OffsetDeltaWheels { get; set; }
    bool KillEffectsCalled { get; set; }
    
    /// <summary>
    /// Sets a tilted pose with no tween: Back one unit above rest, Middle at rest, Front one unit
    /// below, all shifted by offsetY; with offsetY 2 they sit at +3, +2 and +1.
    /// </summary>
    public void SetRollToDown(int offsetY = 0)
    {
        if (KillEffectsCalled) return;
        
        Back.localPosition = OriginBack + new Vector3(0f, 1 + offsetY, 0f);
        Middle.localPosition = OriginMiddle + new Vector3(0f, 0 + offsetY, 0f);
        Front.localPosition = OriginFront + new Vector3(0f, -1 + offsetY, 0f);
    }

    public void Kill()
    {
        if (KillEffectsCalled) return;
        // The flag is set before the sequences are killed, so their OnKill callbacks skip
        // restoring positions.
        KillEffectsCalled = true;
        if (TweenerRoll != null)
        {
            TweenerRoll.Kill();
            TweenerRoll = null;
        }

        if (TweenerJump != null)
        {
            TweenerJump.Kill();
            TweenerJump = null;
        }
    }
    
    public void StartRolling(int loops = -1)
    {
        if (KillEffectsCalled) return;
        // Killing the old roll runs its OnKill, which resets Front and Back, so the new sequence
        // starts from rest.
        if (TweenerRoll != null)
        {
            TweenerRoll.Kill();
            TweenerRoll = null;
        }
        
        Front.localPosition = OriginFront;
        Back.localPosition = OriginBack;

        // A loops value of -1 repeats forever. One cycle moves Front up a unit, down to one below
        // rest and back, while Back mirrors it; a cycle lasts 0.2 seconds and timeScale 0.2
        // stretches it to one second. Middle is not animated.
        var rolling = DOTween.Sequence().SetLoops(loops);
        rolling.Insert(0f, Front.DOLocalMoveY(OriginFront.y + 1f, 0.05f).SetEase(Ease.Linear));
        rolling.Insert(0.05f, Front.DOLocalMoveY(OriginFront.y - 1f, 0.1f).SetEase(Ease.Linear));
        rolling.Insert(0.15f, Front.DOLocalMoveY(OriginFront.y, 0.05f).SetEase(Ease.Linear));

        rolling.Insert(0f, Back.DOLocalMoveY(OriginBack.y - 1f, 0.05f).SetEase(Ease.Linear));
        rolling.Insert(0.05f, Back.DOLocalMoveY(OriginBack.y + 1f, 0.1f).SetEase(Ease.Linear));
        rolling.Insert(0.15f, Back.DOLocalMoveY(OriginBack.y, 0.05f).SetEase(Ease.Linear));
        
        rolling.timeScale = 0.2f;
        // OnKill also runs when a finite sequence completes and is auto-killed, so Front and Back
        // end at rest either way.
        rolling.OnKill(() =>
        {
            if (!KillEffectsCalled)
            {
                Front.localPosition = OriginFront;
                Back.localPosition = OriginBack;   
            }
            SetRollingToNull(rolling);
        });
        TweenerRoll = rolling;
    }
    
    public void StartRollingTouch()
    {
        if (KillEffectsCalled) return;
        if (TweenerRoll != null || TweenerJump != null)
        {
            return;
        }
        
        // Front starts one below rest and Back one above, so the first 0.06-second step holds them
        // there before the 0.15-second swing and the 0.1-second return; it plays once.
        SetRollToDown();
        
        var rolling = DOTween.Sequence();
        rolling.Insert(0f, Front.DOLocalMoveY(OriginFront.y - 1f, 0.06f).SetEase(Ease.Linear));
        rolling.Insert(0.06f, Front.DOLocalMoveY(OriginFront.y + 1f, 0.15f).SetEase(Ease.Linear));
        rolling.Insert(0.06f + 0.15f, Front.DOLocalMoveY(OriginFront.y, 0.1f).SetEase(Ease.Linear));

        rolling.Insert(0f, Back.DOLocalMoveY(OriginBack.y + 1f, 0.06f).SetEase(Ease.Linear));
        rolling.Insert(0.06f, Back.DOLocalMoveY(OriginBack.y - 1f, 0.15f).SetEase(Ease.Linear));
        rolling.Insert(0.06f + 0.15f, Back.DOLocalMoveY(OriginBack.y, 0.1f).SetEase(Ease.Linear));

        rolling.OnKill(() =>
        {
            if (!KillEffectsCalled)
            {
                Front.localPosition = OriginFront;
                Back.localPosition = OriginBack;   
            }
            SetRollingToNull(rolling);
        });
        TweenerRoll = rolling;
    }
    
    void SetRollingToNull(Sequence sequence)
    {
        // Clears the field only if it still holds this sequence, so a callback from a replaced
        // sequence cannot drop a newer one.
        if (TweenerRoll == sequence)
        {
            TweenerRoll = null;
        }
    }
    
    void SetJumpingToNull(Sequence sequence)
    {
        if (TweenerJump == sequence)
        {
            TweenerJump = null;
        }
    }
    
    public void Jump()
    {
        if (KillEffectsCalled) return;
        // A running jump is not restarted; a running roll is killed, and its OnKill returns Front
        // and Back to rest.
        if (TweenerJump != null)
        {
            return;
        }
        
        if (TweenerRoll != null)
        {
            TweenerRoll.Kill();
            TweenerRoll = null;
        }
        
        var jumping = DOTween.Sequence();
        // Each tween starts from the current Y offset and writes Y through SetCorpseOffset,
        // keeping X: Y goes to 4 in 0.1 seconds, to -2, then to 0, 0.5 seconds in all.
        jumping.Append(DOTween.To(() => GetCorpseOffset(false), 
                    c => SetCorpseOffset(GetCorpseOffset(true), c), 4f, 0.1f).SetEase(Ease.OutCirc));
        jumping.Append(DOTween.To(() => GetCorpseOffset(false), 
            c => SetCorpseOffset(GetCorpseOffset(true), c), -2f, 0.2f).SetEase(Ease.OutCubic));
        jumping.Append(DOTween.To(() => GetCorpseOffset(false), 
            c => SetCorpseOffset(GetCorpseOffset(true), c), 0f, 0.2f).SetEase(Ease.OutCubic));
        
        jumping.OnKill(() =>
        {
            if (!KillEffectsCalled)
            {
                // The jump's Y ends at 0; the corpse's X offset stays.
                Holder.localPosition = OriginHolder + new Vector3(GetCorpseOffset(true), 0f, 0f);
            }
            SetJumpingToNull(jumping);
        });
        TweenerJump = jumping;
    }
    
    public void StopRolling()
    {
        if (KillEffectsCalled) return;
        if (TweenerRoll != null)
        {
            TweenerRoll.Kill();
            TweenerRoll = null;
        }
    }
    
    public void SetCorpseOffset(float deltaX, float deltaY)
    {
        if (KillEffectsCalled) return;
        
        // The arguments are absolute targets, and only the change from the stored offset is
        // applied. From (0, 0), a call with (0, 4) moves Holder up 4, moves NoJumpTransform down 4
        // and stores (0, 4); a following (0, -2) applies -6.
        float deltaCalcX = deltaX - GetCorpseOffset(true);
        float deltaCalcY = deltaY - GetCorpseOffset(false);

        var delta = new Vector3(deltaCalcX, deltaCalcY, 0f);
        Holder.localPosition += delta;
        NoJumpTransform.localPosition -= delta;
        
        OffsetDeltaWheels += new Vector2(deltaCalcX, deltaCalcY);
    }

    public float GetCorpseOffset(bool x)
    {
        if (KillEffectsCalled)
        {
            Debug.LogError("Shouldn't GetCorpse offset after CarLayersEffects killed");
            return 0;
        }
        
        return x ? OffsetDeltaWheels.x : OffsetDeltaWheels.y;
    }
}
