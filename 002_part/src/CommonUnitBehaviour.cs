using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A creature on the battle field: its stats (Creature), body (BattleUnit), targeting and movement.
/// Its states run as one coroutine, CoStates, from Start until it dies.
/// </summary>
public abstract class CommonUnitBehaviour : CommonBehaviour
{
    private const float Width = 20f;

    public enum ResurrectType
    {
        None = 0,
        Corpse,
        Instant
    }

    private Coroutine states;

    public CreatureInstance Creature { get; protected set; }
    public BattleUnit BattleUnit { get; set; }
    public UnitTargeter Targeter { get; private set; }
    public UnitMover UnitMover { get; private set; }
    public UnitRandomizer Randomizer { get; protected set; }
    public HealthBar HealthBar { get; private set; }
    public ICommonBehaviour Target { get; private set; }
    public int SpawnLookDirectionX { get; protected set; }
    public ResurrectType ResType { get; protected set; }
    public int ResurrectCounter { get; private set; }
    public UnitRandomizer.Bonus PreparedBonusForUnit { get; private set; }
    public bool IsImmortal { get; set; }
    public bool HaveResistForFreezeDebuff { get; set; }
    public bool IsAttackingMeleeTarget { get; protected set; }
    public bool IsNextAttackCritical { get; protected set; }

    public event Action<ICommonBehaviour> FreezeEffectChanged = delegate { };
    public event Action<CommonUnitBehaviour> Died = delegate { };

    public override CreatureTemplate.CreatureType CreatureType
    {
        get { return Creature == null ? CreatureTemplate.CreatureType.None : Creature.Template.UnitId; }
    }

    public override bool IsDead
    {
        get { return Creature != null && Creature.HealthPoints.IsEmpty; }
    }

    public int Agility { get { return Creature.Agility; } }
    public float Left { get { return XYZ.x - Width * 0.5f; } }
    public float Right { get { return XYZ.x + Width * 0.5f; } }
    public bool HaveIdle { get { return ClipIdle != 0; } }

    protected int ClipIdle { get; set; }
    protected int ClipMelee { get; private set; }
    protected int ClipMeleeCritical { get; private set; }
    protected float ExtraMoveX { get { return 5f; } }
    protected float SpawnBarOffset { get { return 60f; } }

    public virtual void SpawnerInitialization(Spawner.SpawnInfo info)
    {
        ResurrectCounter = info.ResurrectCounter;
        PreparedBonusForUnit = info.Bonus;
    }

    public virtual IEnumerable<ICommonBehaviour> GetTargets()
    {
        return Targeter.GetHumanTargets();
    }

    protected void Init(UnitTeam team)
    {
        Team = team;
        Targeter = new UnitTargeter(this);
        UnitMover = new UnitMover();
    }

    protected virtual void Start()
    {
        states = StartCoroutine(CoStates());
    }

    /// <summary>
    /// The unit's behaviour, one state after another, until it dies.
    /// </summary>
    protected virtual IEnumerator CoStates()
    {
        yield break;
    }

    protected virtual void InitAnimationClips()
    {
        ClipMelee = BattleUnit.GetClip(ClipData.HashMelee);
        ClipMeleeCritical = BattleUnit.GetClip(ClipData.HashMeleeCritical);
    }

    protected void CreateHealthBar()
    {
        var bar = new GameObject("HealthBar");
        bar.transform.SetParent(BattleUnit.SpriteContainer.transform, false);
        bar.transform.localPosition = new Vector3(0f, SpawnBarOffset, 0f);
        HealthBar = bar.AddComponent<HealthBar>();
        HealthBar.Init(Creature.HealthPoints);
    }

    /// <summary>
    /// True when the target changed.
    /// </summary>
    public bool SetTarget(ICommonBehaviour target)
    {
        if (Target == target)
        {
            return false;
        }
        Target = target;
        IsAttackingMeleeTarget = false;
        return true;
    }

    public void ClearTarget()
    {
        Target = null;
        IsAttackingMeleeTarget = false;
    }

    /// <summary>
    /// One melee hit on the target; true when it killed the target.
    /// </summary>
    protected bool Attack(bool isCritical)
    {
        if (Target == null || Target.IsDead)
        {
            return false;
        }
        var options = new AttackOptions().Set(AttackOption.Critical, isCritical);
        return AttackManager.DoAttack(this, Target, Creature.MeleeDamage.Value, Creature.MeleeDamage.Type, Targeter.MoveDirectionX, options);
    }

    /// <summary>
    /// The unit's resist to the type, lowered by the dealer's anti-resist.
    /// </summary>
    protected int ApplyResistToDamage(ICommonBehaviour dealer, DamageType dmgType, int damage)
    {
        var unitDealer = dealer as CommonUnitBehaviour;
        float antiResist = unitDealer != null && unitDealer.Creature != null
            ? unitDealer.Creature.Template.DamageResist.GetAntiResist(dmgType)
            : 0f;
        return DamageResist.ApplyResistToDamage(dmgType, damage, Creature.Template.DamageResist.GetResist(dmgType), antiResist);
    }

    /// <summary>
    /// Hits on a shield strike sparks.
    /// </summary>
    protected bool NeedSparkSpawn(DamageType dmgType)
    {
        return Creature.HealthPoints.ShieldCurrent > 0;
    }

    protected int GetRandomMeleeAttackClip()
    {
        return ClipMelee;
    }

    /// <summary>
    /// A unit waits one clip before it strikes, unless its aggression wins the roll.
    /// </summary>
    protected IEnumerator CoBeforeMeleeAttack(int clipWait)
    {
        if (UnityEngine.Random.Range(0, 100) < Creature.Aggression)
        {
            yield break;
        }
        IEnumerator it = CoPlayClipOnce(clipWait);
        while (it.MoveNext())
        {
            yield return it.Current;
        }
    }

    protected IEnumerator CoPlayClipOnce(int clip)
    {
        BattleUnit.PlayClip(clip);
        do
        {
            yield return WaitFor.FixedUpdate;
        } while (!BattleUnit.IsClipEnded);
    }

    /// <summary>
    /// Plays the clip once, or until stop holds.
    /// </summary>
    protected IEnumerator CoIdle(int clip, Func<bool> stop)
    {
        BattleUnit.PlayClip(clip);
        do
        {
            yield return WaitFor.FixedUpdate;
        } while (!BattleUnit.IsClipEnded && !stop() && !IsDead);
    }

    protected virtual void ResurrectActions()
    {
    }

    protected IEnumerator ProcessResurrect(int clip)
    {
        return CoPlayClipOnce(clip);
    }

    /// <summary>
    /// Stops the unit's states and takes it off the field's targets.
    /// </summary>
    protected virtual void Die()
    {
        if (states != null)
        {
            StopCoroutine(states);
            states = null;
        }
        ClearTarget();
        GameController.Instance.UnitRegister.UnregisterUnit(this);
        Died(this);
    }

    /// <summary>
    /// Plays the death clip, then the body goes.
    /// </summary>
    protected IEnumerator CoDie(int clip)
    {
        HealthBar.gameObject.SetActive(false);
        if (clip != 0)
        {
            IEnumerator it = CoPlayClipOnce(clip);
            while (it.MoveNext())
            {
                yield return it.Current;
            }
        }
        Destroy(gameObject);
    }

    protected void SpawnDamageText(int damage, DamageType dmgType, bool isCritical, ICommonBehaviour dealer)
    {
    }

    protected void SpawnBloodSplashAndCritText(int dmgDirX)
    {
    }

    protected void SpawnDamageEffect(int dmgDirX, int damage, DamageType dmgType, bool spawnSpark)
    {
    }

    protected void SpawnHealCross()
    {
    }

    protected virtual void OnMoralDebuffApplied(bool debuffApplied)
    {
    }

    /// <summary>
    /// Editor-only drawing of the unit's zones; nothing outside the editor.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
    }
}
