/*
 * Runs a bus-mounted shooter as a coroutine state machine. CoStates looks up the current AnimState
 * in the table from CreateStateDefinitions, runs that state's coroutine, and then moves to
 * whatever nextState the coroutine set. From Hidden he opens the bus top door and appears, either
 * for auto fire at the best distant target or, after a special activation sets isMinigunRequested,
 * for a timed minigun burst that drains Rage and ends the special. Taps reach him through
 * DoManualShoot as one pending UserCommand, which CoExpireUserCommands drops after two frames and
 * two fixed steps. Battle end and special activation only set flags, which the state loops poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BillBehaviour : HumanRangeBehaviour
{
    /// <summary>
    /// Seconds of fixed time the auto state waits with no target before hiding. The timer restarts
    /// after each auto shot.
    /// </summary>
    private const float AwaitingTime = 3.0f;

    private const float MinigunMissAreaX = 100f;

    private SpriteRenderer billSprite;

    /// <summary>
    /// Source of Rage. It is read for the manual-shot cost and overwritten during the minigun to
    /// show the time left.
    /// </summary>
    private WaterManager resourceManager;

    private FxBusDamage minigunFx;

    private DriverMoveFromBus driver;

    private BattleBus bus;

    private int clipAppearDefault;

    private int clipAppearMinigun;

    private int clipDisappearDefault;

    private int clipDisappearMinigun;

    private int clipFireManual;

    private int clipFireAuto;

    private int clipFireMinigun;

    /// <summary>
    /// Counts Update frames, while fixedTick counts FixedUpdate steps. Each command records both,
    /// so that expiry waits for two of each.
    /// </summary>
    private Int32 tick;

    private Int32 fixedTick;

    private bool isBattleEnded;

    /// <summary>
    /// Set by OnSpecialActivated and cleared only when FireMinigun starts, so it also breaks the
    /// auto and manual loops so that he can hide and reappear with the minigun.
    /// </summary>
    private bool isMinigunRequested;

    /// <summary>
    /// Single-slot pending tap. A newer tap overwrites an older one that has not been consumed yet.
    /// </summary>
    private UserCommand currentUserCommand = UserCommand.Empty;

    private List<StateDefinition> stateDefinitions;

    private AnimState animState = AnimState.Hidden;

    /// <summary>
    /// Written by each state coroutine before it returns and read by CoStates to pick the next
    /// state.
    /// </summary>
    private AnimState nextState;

    /// <summary>
    /// Set on every manual or auto shot and never reset here.
    /// </summary>
    public bool DidFire { get; private set; }

    protected override int ClipFire { get { return clipFireMinigun; } }

    private enum AnimState
    {
        None,
        Hidden,
        AppearingDefault,
        IdleAndFireDefault,
        IdleAndFireAuto,
        HidingDefault,
        AppearingMinigun,
        FireMinigun,
        HidingMinigun,
        Finish,
    }

    enum AttackType
    {
        AutoAttack,
        Minigun,
        Manual,
    }

    /// <summary>
    /// Empty is the default struct, whose Command is None because None is the first enum member.
    /// </summary>
    private struct UserCommand
    {
        public enum CommandEnum
        {
            None,
            TapShoot,
        }

        public static readonly UserCommand Empty = new UserCommand();

        public UserCommand(CommandEnum cmd, int tick, int fixedTick, Vector2 worldXZ)
        {
            this.Command = cmd;
            this.Tick = tick;
            this.FixedTick = fixedTick;
            this.WorldXZ = worldXZ;
        }

        public CommandEnum Command { get; private set; }

        public int Tick { get; private set; }

        public int FixedTick { get; private set; }

        public Vector2 WorldXZ { get; private set; }
    }

    /// <summary>
    /// Places a hit effect on the shooter-to-target line, pushed past the target by 1/(1-alpha),
    /// and drops y onto the sprite plane for that z. Example: shooter y=180, target y=0, random 45
    /// gives alpha=0.125, so with shooter x=0 and target x=100 the hit lands at x≈114.3.
    /// </summary>
    private static void SpawnBulletHit(Vector3 shooterPos, Vector3 targetPos)
    {
        float alpha = 0.5f * (targetPos.y + UnityEngine.Random.Range(41, 49)) / shooterPos.y;
        float posX = GetCoord(shooterPos.x, targetPos.x, alpha);
        float posZ = GetCoord(shooterPos.z, targetPos.z, alpha);
        float posY = ApplySpriteOffsetY.Get(posZ);
        Vector3 bloodPos = new Vector3(posX, posY, posZ);
        UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxBulletHit, bloodPos, Quaternion.identity);
    }

    /// <summary>
    /// Solves for the point on the line through shooter and target at factor 1/(1-alpha). Alpha 0
    /// gives the target, and alpha 0.5 gives 2*target-shooter.
    /// </summary>
    private static float GetCoord(float shooterCoord, float targetCoord, float alpha)
    {
        return (shooterCoord * alpha - targetCoord) / (alpha - 1.0f);
    }

    public void InitBill(
        UnitTeam team, 
        CreatureTemplate.CreatureType humanType, 
        BattleUnit battleUnit,
        BattleBus bus, 
        WaterManager waterManager)
    {
        this.bus = bus;
        this.minigunFx = bus.MinigunFx;
        this.driver = bus.DriverMoveFromBus;
        this.resourceManager = waterManager;

        // Only flags isBattleEnded. OnDestroy removes this handler.
        GameController.Instance.BattleEnded += OnBattleEnded;

        SoundManager.Instance.AddBattleAudioChecker(
            battleUnit.AudioSource,
            CheckAudioSourcePause);

        // The table must exist before CoStates looks states up in it, so it is built before
        // InitHuman.
        this.CreateStateDefinitions();

        Spawner.SpawnInfo info = new Spawner.SpawnInfo
        {
            Team = team,
            RealType = humanType,
            BattleUnit = battleUnit,
            SpawnLookDirectionX = 1,
        };

        this.InitHuman(info);

        this.billSprite = BattleUnit.Animator.GetComponent<SpriteRenderer>();
        GameController.Instance.UnitRegister.UnregisterUnit(this);

        XRayManager.Instance.SpecialActivated += OnSpecialActivated;

        // Runs for the component's lifetime and clears stale taps.
        StartCoroutine(this.CoExpireUserCommands());
    }

    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();

        this.clipAppearDefault = this.BattleUnit.GetClip(ClipData.HashAppearDefault);
        this.clipAppearMinigun = this.BattleUnit.GetClip(ClipData.HashAppearMinigun);
        this.clipDisappearDefault = this.BattleUnit.GetClip(ClipData.HashDisappearDefault);
        this.clipDisappearMinigun = this.BattleUnit.GetClip(ClipData.HashDisappearMinigun);
        this.clipFireManual = this.BattleUnit.GetClip(ClipData.HashFireManual);
        // The auto-fire clip comes from the default fire hash.
        this.clipFireAuto = this.BattleUnit.GetClip(ClipData.HashFireDefault);
        this.clipFireMinigun = this.BattleUnit.GetClip(ClipData.HashFireMinigun);
    }

    private void CreateStateDefinitions()
    {
        // Only the eight playable states have entries. None and Finish are handled by CoStates.
        this.stateDefinitions = new List<StateDefinition>
        {
            new StateDefinition((int)AnimState.Hidden, this.UpdateState_Hidden),
            new StateDefinition((int)AnimState.AppearingDefault, this.UpdateState_AppearingDefault),
            new StateDefinition((int)AnimState.IdleAndFireDefault, this.UpdateState_IdleAndFireDefault),
            new StateDefinition((int)AnimState.IdleAndFireAuto, this.UpdateState_IdleAndFireAuto),
            new StateDefinition((int)AnimState.HidingDefault, this.UpdateState_HidingDefault),
            new StateDefinition((int)AnimState.AppearingMinigun, this.UpdateState_AppearingMinigun),
            new StateDefinition((int)AnimState.FireMinigun, this.UpdateState_FireMinigun),
            new StateDefinition((int)AnimState.HidingMinigun, this.UpdateState_HidingMinigun),
        };
    }

    protected override IEnumerator CoStates()
    {
        this.animState = AnimState.Hidden;

        while(true)
        {
            StateDefinition state = stateDefinitions.Find(d => d.State == (int)this.animState);

            IEnumerator e = state.Coroutine();
            // Waits until the state coroutine has finished before reading nextState.
            yield return e;

            // nextState is never cleared, so this only triggers if no state has set it yet.
            if (this.nextState == AnimState.None)
            {
                throw new Exception("nextState is None");
            }
            if (this.nextState == AnimState.Finish)
            {
                yield break;
            }

            this.OnStateChange(this.animState, this.nextState);
            this.animState = this.nextState;
        }
    }

    private void OnStateChange(AnimState oldState, AnimState newState)
    {
    }

    #region Update states coroutines

    /// <summary>
    /// Waits hidden until something needs him. A minigun request is checked before targets, so the
    /// special is not delayed while enemies are present.
    /// </summary>
    private IEnumerator UpdateState_Hidden()
    {
        while (true)
        {
            if (this.isBattleEnded)
            {
                // Once the battle ends, this yields WaitFor.Ever instead of choosing a next state.
                yield return WaitFor.Ever();
            }
            // While the driver object is active he stays hidden and checks again on the next fixed
            // step.
            if (this.driver.gameObject.activeInHierarchy)
            {
                yield return WaitFor.FixedUpdate;
                continue;
            }
            if (this.isMinigunRequested)
            {
                this.nextState = AnimState.AppearingMinigun;
                break;
            }

            ICommonBehaviour target = this.GetDistantTarget();
            if (target != null)
            {
                this.nextState = AnimState.AppearingDefault; 
                break;
            }

            yield return WaitFor.FixedUpdate;
        }
    }

    /// <summary>
    /// Appearing always leads to auto fire. Manual fire is entered from auto when a tap arrives.
    /// </summary>
    private IEnumerator UpdateState_AppearingDefault()
    {
        yield return this.DoAppear();
        this.nextState = AnimState.IdleAndFireAuto;
    }

    /// <summary>
    /// Manual mode takes one pending tap per fixed step. It leaves for HidingDefault when Rage
    /// falls below the cost, on a minigun request or at battle end. It does not go back to auto on
    /// its own.
    /// </summary>
    private IEnumerator UpdateState_IdleAndFireDefault()
    {
        this.BattleUnit.PlayClip(this.ClipIdle);

        while (true)
        {
            if (this.isMinigunRequested || this.isBattleEnded)
            {
                break;
            }
            if (!this.HasResourcesForManualShoot())
            {
                break;
            }

            UserCommand command = this.currentUserCommand;
            // Clearing the slot before firing makes each tap fire once.
            this.currentUserCommand = UserCommand.Empty;

            if (command.Command != UserCommand.CommandEnum.TapShoot)
            {
                yield return WaitFor.FixedUpdate;
                continue;
            }

            // The tap position picks the target. If none is found, a miss effect is spawned at the
            // tapped point, and Rage is still spent.
            ICommonBehaviour distTarget = Targeter.FindTargetForManualBillShoot(b => b.Type != UnitType.Base, command.WorldXZ);
            if (distTarget == null)
            {
                yield return this.FireManualMiss(command.WorldXZ);
            }
            else
            {
                yield return this.FireManual(distTarget);
            }

            this.BattleUnit.PlayClip(this.ClipIdle);
        }

        this.nextState = AnimState.HidingDefault;
    }

    /// <summary>
    /// Auto mode shoots the best distant target. It hides after AwaitingTime with no target, and
    /// switches to manual on a tap that Rage can pay for.
    /// </summary>
    private IEnumerator UpdateState_IdleAndFireAuto()
    {
        this.BattleUnit.PlayClip(this.ClipIdle);

        float startTime = Time.fixedTime;

        while (true)
        {
            if (this.isMinigunRequested || this.isBattleEnded)
            {
                break;
            }
            // A tap, while there is Rage for it, turns him to manual fire.
            if (this.currentUserCommand.Command == UserCommand.CommandEnum.TapShoot && this.HasResourcesForManualShoot())
            {
                // The command is left in place so that the manual state can fire for this same
                // tap, unless it expires first.
                this.nextState = AnimState.IdleAndFireDefault;
                yield break;
            }

            ICommonBehaviour distTarget = GetDistantTarget();
            if (distTarget == null)
            {
                // Example: last shot at fixedTime 10 and no target until 13 leads to hiding. The
                // timeout is checked only when no target exists, so a target that stays out of
                // range keeps him out, and he hides at once when it disappears if 3s have passed.
                if (Time.fixedTime - startTime >= AwaitingTime)
                {
                    break;
                }
                this.BattleUnit.PlayClipIfNotPlaying(this.ClipIdle);
                yield return WaitFor.FixedUpdate;
                continue;
            }
            this.SetTarget(distTarget);

            if (ShootingUtils.IsTargetInShootRangeRadius(distTarget))
            {
                IEnumerator beforeAttack = this.CoBeforeMeleeAttack(ClipIdle);
                // Stepping the wind-up by hand lets a minigun request or battle end abandon it
                // between steps.
                while (!this.isMinigunRequested && !this.isBattleEnded && beforeAttack.MoveNext())
                {
                    yield return beforeAttack.Current;
                }

                if (this.Target.IsDead || this.isMinigunRequested || this.isBattleEnded)
                {
                    // Goes back to the loop top, where the flags and the next target are checked
                    // again.
                    continue;
                }

                int shootClip = this.clipFireAuto;

                // Damage is dealt by OnAutoShootTriggered from the clip's animation event, not
                // here.
                this.BattleUnit.PlayClip(shootClip, this.OnAutoShootTriggered);

                do
                {
                    yield return WaitFor.FixedUpdate;
                } while (!this.BattleUnit.IsClipEnded);

                // Removes the event so that later plays of this clip do not call the handler
                // again.
                this.BattleUnit.ClearEventDelegate(shootClip);

                startTime = Time.fixedTime;
            }
            else
            {
                this.BattleUnit.PlayClipIfNotPlaying(this.ClipIdle);
                yield return WaitFor.FixedUpdate;
            }
        }

        this.nextState = AnimState.HidingDefault;
    }

    private IEnumerator UpdateState_HidingDefault()
    {
        yield return this.CoHiding();
    }

    private IEnumerator UpdateState_AppearingMinigun()
    {
        yield return this.DoAppear();
        this.nextState = AnimState.FireMinigun;
    }

    private IEnumerator UpdateState_FireMinigun()
    {
        // Переход в след стейт произойдет если xray не успеет сделать. Нужно немедленно ретернуть в hiding
        if (this.isBattleEnded)
        {
            this.nextState = AnimState.HidingMinigun;
            yield break;
        }

        // The flag is cleared only after the battle-end check, so later activations can set it
        // again.
        this.isMinigunRequested = false;

        float currentSpecialAwaitingTime = 0;
        float progress = 0;

        int shootClip = ClipFire;
        int minigunShots = 0;
        
        XRayManager.SpecialsInfo specialInfo = XRayManager.Instance.Specials[XRayManager.SpecialsType.Minigun];

        // Runs once per animation event of the minigun clip. Each event is one shot at a random
        // target, or a fake miss effect when none is found.
        var fireEvent = new BattleUnit.AnimationEventDelegate(
            () =>
            {
                this.Fire(spawnBullet: false, playSound: false);
                SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayMinigun(BattleUnit.AudioSource));
                if (minigunShots % 3 == 0) //чтобы фх не был очень частым
                {
                    this.minigunFx.Spawn();
                }
                // The counter starts at 0 and is incremented after the check, so the effect spawns
                // on shots 1, 4, 7 and so on.
                ++minigunShots;

                GameController.Instance.CameraController.ShakeOnBulletShot();
                
                ICommonBehaviour target = Targeter.GetRandomTargetForLeftTeamBillMinigun();
                if (target != null)
                {
                    this.Attack(AttackType.Minigun, target, specialInfo.Damage);
                }
                else
                {
                    this.FakeMinigunMissedShot();
                }
            }
            );

        this.BattleUnit.PlayClip(shootClip, fireEvent);

        do
        {
            currentSpecialAwaitingTime += Time.fixedDeltaTime;
            // Progress falls from about 1 to 0 over ActionTime. Example: ActionTime 5 and MaxValue
            // 100 give Rage 50 after 2.5s, and 0 at the end.
            progress = 1 - (currentSpecialAwaitingTime / specialInfo.ActionTime);

            // Replaces whatever Rage held before, so the pool is drained when the burst ends.
            this.resourceManager.Rage.Resource = (int)(this.resourceManager.Rage.MaxValue * progress);

            yield return WaitFor.FixedUpdate;

        } while (currentSpecialAwaitingTime < specialInfo.ActionTime);
        
        this.BattleUnit.ClearEventDelegate(shootClip);

        if (this.BattleUnit.AudioSource.isPlaying)
        {
            // The minigun sound plays on this unit's AudioSource, so it is stopped with the burst.
            this.BattleUnit.AudioSource.Stop();
        }

        XRayManager.Instance.DeactivateSpecial(); // on special end

        this.nextState = AnimState.HidingMinigun;
    }

    private IEnumerator UpdateState_HidingMinigun()
    {
        yield return this.CoHiding();
    }

    #endregion

    /// <summary>
    /// Base-type units are never picked.
    /// </summary>
    private ICommonBehaviour GetDistantTarget()
    {
        ICommonBehaviour target = Targeter.FindBestDistTargetForHumanAttacker(b => b.Type != UnitType.Base);
        return target;
    }

    /// <summary>
    /// Shared by both hiding states. DoAppearActionInternal picks the minigun or default clip from
    /// animState, which still holds the hiding state.
    /// </summary>
    IEnumerator CoHiding()
    {
        yield return this.DoDisappear();
        this.nextState = AnimState.Hidden;
    }

    /// <summary>
    /// Outside FireMinigun this always returns true. During the minigun the result follows the game
    /// pause state.
    /// </summary>
    bool CheckAudioSourcePause(bool gamePaused)
    {
        if (animState == AnimState.FireMinigun)
            return !gamePaused;

        return true;
    }

    /// <summary>
    /// Example: a Rage cost of 20 allows a shot at Rage 20 but not at 19.
    /// </summary>
    private bool HasResourcesForManualShoot()
    {
        return this.resourceManager.Rage.Resource >= UnitsManager.Instance.GetUnitCost(CreatureTemplate.CreatureType.h_bill).Rage;
    }

    private void FixedUpdate()
    {
        ++this.fixedTick;
    }

    private void Update()
    {
        ++this.tick;
    }

    private IEnumerator CoExpireUserCommands()
    {
        while (true)
        {
            // Both counters must advance by 2. Example: a tap at tick 100 and fixedTick 50 clears
            // on the first check with tick ≥102 and fixedTick ≥52, so the slower loop decides.
            if (this.currentUserCommand.Command != UserCommand.CommandEnum.None 
            && this.tick >= this.currentUserCommand.Tick + 2 // 2 полных кадра после отсылки команды
            && this.fixedTick >= this.currentUserCommand.FixedTick + 2)
            {
                this.currentUserCommand = UserCommand.Empty;
            }
            
            // Checks once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Only records the tap, stamped with both counters and the point's x and z. The state loops
    /// act on it. Taps after battle end are dropped.
    /// </summary>
    public void DoManualShoot(Vector3 battlePoint)
    {
        if (isBattleEnded)
        {
            return;
        }

        this.currentUserCommand = new UserCommand(UserCommand.CommandEnum.TapShoot, this.tick, this.fixedTick, new Vector2(battlePoint.x, battlePoint.z));

        BattleDebugEffects.Instance.SpawnDebugCross(
             battlePoint,
             GameController.Instance.EffectsParent,
             Color.white,
             true);
    }
    
    private IEnumerator DoAppear()
    {
        yield return this.DoAppearActionInternal(true);
    }

    private IEnumerator DoDisappear()
    {
        yield return this.DoAppearActionInternal(false);
    }

    /// <summary>
    /// Appearing activates and opens the door, then shows the sprite and plays the appear clip.
    /// Disappearing reverses this, so he is never visible while the door moves.
    /// </summary>
    private IEnumerator DoAppearActionInternal(bool isAppear)
    {
        if (isAppear)
        {
            this.bus.Presenter.Skin.DoorTop.gameObject.SetActive(isAppear);
            yield return CoPlayDoors(isAppear);

            this.billSprite.enabled = true;
        }

        var clip =
            isAppear
            ? (this.animState == AnimState.AppearingMinigun ? this.clipAppearMinigun : this.clipAppearDefault)
            : (this.animState == AnimState.HidingMinigun ? this.clipDisappearMinigun : this.clipDisappearDefault);

        yield return this.CoPlayClipOnce(clip);

        if (!isAppear)
        {
            this.billSprite.enabled = false;

            yield return CoPlayDoors(isAppear);
            this.bus.Presenter.Skin.DoorTop.gameObject.SetActive(isAppear);
        }
    }
    
    /// <summary>
    /// Spends Rage and applies damage at once. A new tap cuts the fire clip short, so rapid taps
    /// fire without waiting for the clip to end.
    /// </summary>
    private IEnumerator FireManual(ICommonBehaviour distTarget)
    {
        this.FireManualCommon();
        // Manual damage is the bus-level damage feature.
        this.Attack(AttackType.Manual, distTarget, BusManager.Instance.GetFeatureValue(BusManager.Feature.Damage, BusManager.FeatureSource.BusLevel, BusManager.FeatureLevel.Current));

        this.BattleUnit.PlayClip(this.clipFireManual);

        do
        {
            yield return WaitFor.FixedUpdate;
        } while (!this.BattleUnit.IsClipEnded && this.currentUserCommand.Command != UserCommand.CommandEnum.TapShoot);
    }

    private IEnumerator FireManualMiss(Vector2 worldXZ)
    {
        this.FireManualCommon();
        // The miss effect aims at the tapped ground point, with y 0.
        SpawnBulletHit(this.XYZ, new Vector3(worldXZ.x, 0, worldXZ.y));

        this.BattleUnit.PlayClip(this.clipFireManual);

        do
        {
            yield return WaitFor.FixedUpdate;
        } while (!this.BattleUnit.IsClipEnded && this.currentUserCommand.Command != UserCommand.CommandEnum.TapShoot);
    }

    private void FireManualCommon()
    {
        this.DidFire = true;
        this.resourceManager.SpendResources(UnitsManager.Instance.GetUnitCost(CreatureTemplate.CreatureType.h_bill));
        this.Fire(spawnBullet: false, playSound: true);
    }

    /// <summary>
    /// Called by the auto fire clip's event. The target may have died during the wind-up, in which
    /// case only the shot sound and fire play.
    /// </summary>
    private void OnAutoShootTriggered()
    {
        this.DidFire = true;
        this.Fire(spawnBullet: false, playSound: true);
        if (!this.Target.IsDead)
        {
            this.DoAttack(AttackType.AutoAttack, BusManager.Instance.GetFeatureValue(BusManager.Feature.Damage, BusManager.FeatureSource.BusLevel, BusManager.FeatureLevel.Current));
        }
    }

    /// <summary>
    /// Target is set only for the attack and cleared afterwards, so the minigun and manual shots
    /// leave no target behind.
    /// </summary>
    private void Attack(AttackType attackType, ICommonBehaviour distTarget, int weaponDamage)
    {
        this.SetTarget(distTarget);
        this.DoAttack(attackType, weaponDamage);
        this.ClearTarget();
    }

    /// <summary>
    /// Needs Target set. Every attack type comes through here, so a zombie killed by any of them
    /// posts the UseXRay achievement.
    /// </summary>
    private void DoAttack(AttackType attackType, int weaponDamage)
    {
        int moveDirectionX = Targeter.MoveDirectionX;

        SpawnBulletHit(XYZ, Target.XYZ);

        bool killed = AttackManager.DoAttack(this, Target, weaponDamage, DamageType.Range, moveDirectionX);
        if (killed && UnitsManager.IsZombie(Target.CreatureType))
        {
            AchievementService.Instance.Post(Achievement.UseXRay, 1);
        }
    }

    private void FakeMinigunMissedShot()
    {
        float zombieBasePosX = GameController.Instance.ZombieBase.transform.position.x; // Where else to get it? :D
        // Picks a point from 300 units before the zombie base's x up to that x, with z in 0..92.
        // No damage is dealt.
        float posX = UnityEngine.Random.Range(zombieBasePosX - 300f, zombieBasePosX);
        float posZ = UnityEngine.Random.Range(0f, 92f);

        // No damage
        FxBulletHit fx = UnityEngine.Object.Instantiate(GameController.Instance.BattleEffects.FxBulletHit);
        fx.transform.position = new Vector3(posX, ApplySpriteOffsetY.Get(posZ), posZ);
    }

    /// <summary>
    /// Ignores every hit without calling the base handler.
    /// </summary>
    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        return false;
    }

    protected override void OnMoralDebuffApplied(bool debuffApplied)
    {
    }

    /// <summary>
    /// Waits at least one fixed step before checking whether the door animation has ended.
    /// </summary>
    IEnumerator CoPlayDoors(bool isOpen)
    {
        this.bus.Presenter.Skin.SetDoorTopAnimation(isOpen ? BusSkin.DoorTopAnimation.Open : BusSkin.DoorTopAnimation.Close);
        this.bus.Presenter.Skin.DoorTop.Playing = true;
        do
        {
            yield return WaitFor.FixedUpdate;
        } while (!this.bus.Presenter.Skin.DoorTop.Ended);
    }

    private void OnBattleEnded()
    {
        this.isBattleEnded = true;
    }

    /// <summary>
    /// specialType is ignored, so any special activation sets the request.
    /// </summary>
    private void OnSpecialActivated(XRayManager.SpecialsType specialType)
    {
        // Пометили. Не можем выполнить эту команду сразу, так как у нас внутри сотни условий: если активен драйвер, например.
        this.isMinigunRequested = true;
    }

    void OnDestroy()
    {
        XRayManager.Instance.SpecialActivated -= OnSpecialActivated;
        if (GameController.Instance != null)
        {
            GameController.Instance.BattleEnded -= OnBattleEnded;
        }
    }

    protected override void OnDrawGizmos()
    {
    }
}
