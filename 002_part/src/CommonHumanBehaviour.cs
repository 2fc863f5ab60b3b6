/*
 * Runs a human-type battle unit from spawn to death. InitHuman builds the creature from spawn info
 * and upgrade bonuses, caches the animation clip ids, wires up Targeter and UnitMover, registers
 * the unit and starts the move clip. The coroutines for resurrecting, moving, choosing a target
 * and melee attacks call each other by stepping child enumerators inline and passing their yields
 * outward; the melee hit itself lands through an animation event callback. Attacked applies
 * resistance, criticals and sounds, then calls Die on a fatal hit, which picks a death clip. After
 * MoveAwayFromBusWay is called, a separate movement path shifts the unit in z away from the bus
 * road.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


    public class CommonHumanBehaviour : CommonUnitBehaviour, NoiseManager.INoiseEntity
    {
        /// <summary>
        /// Upper z bound of the band that units move into; together with the zMin of 10 in
        /// MoveAwayFromBusWay, a unit already between 10 and 62 counts as moved away.
        /// </summary>
        private const float RoadTopAfterBusMoved = 62f;
        /// <summary>
        /// Target z chosen once in MoveAwayFromBusWay and steered toward on every
        /// CoMoveAwayFromBusWay step.
        /// </summary>
        private float randomZAwayFromBusWay;
        private FxBalloon balloon;
        /// <summary>
        /// Clip ids from BattleUnit.GetClip; 0 means the unit has no such clip and acts as a flag:
        /// clipMeleeLoopStart == 0 selects the non-looping melee path.
        /// </summary>
        private int clipMeleeLoopStart;
        private int clipMeleeLoop;
        private int clipDeath;
        private int clipUnderBusDeath;

        /// <summary>
        /// Shared by all instances and pre-incremented, so the first unit gets suffix 1, e.g. a
        /// type name followed by "_1".
        /// </summary>
        private static int nameGenerator;

        /// <summary>
        /// float.MaxValue means no move-away is scheduled, so the time check in
        /// IsMovingAwayFromBusWay can never pass.
        /// </summary>
        private float moveAwayStartTime = float.MaxValue;

        protected int ClipMove { get; set; }

        /// <summary>
        /// Проигрываемая анимация после Респауна из начального положения
        /// </summary>
        protected int ClipResurrect { get; private set; }

        /// <summary>
        /// Иницирует начало потихоньку отхода от дорог по которым едут автобусы
        /// Время запускается после фиксированного периода времени чтобы юниты не двигались одинаково
        /// </summary>
        protected bool IsMovingAwayFromBusWay
        {
            get
            {
                // True only after the scheduled start time is reached and before
                // DidMoveAwayFromBusWay is set.
                return !DidMoveAwayFromBusWay && Time.fixedTime >= moveAwayStartTime;
            }

            private set
            {
                if (value)
                {
                    // A 0 to 0.3 second random delay, so units told to move away in the same step
                    // do not all start together.
                    float probableDelayBeforeStart = UnityEngine.Random.Range(0f, 0.3f);
                    moveAwayStartTime = Time.fixedTime + probableDelayBeforeStart;
                }
                else
                {
                    moveAwayStartTime = float.MaxValue;
                }
            }
        }

        protected bool DidMoveAwayFromBusWay { get; private set; }

        /// <summary>
        /// Юнит два раза напугался на картошке и получил дебаф на урон. При получении любого урона всплывающий текст будем красным цветом
        /// </summary>
        public bool IsMoraleLow { get; private set; }


        /// <summary>
        /// Балун с фразой бандита/зомби/гражданского. Фразы персов проигрываются через SoundManager
        /// </summary>
        protected FxBalloon Balloon
        {
            get
            {
                return balloon;
            }
        }

        public override void SpawnerInitialization(Spawner.SpawnInfo info)
        {
            // Base initialization runs before InitHuman, which depends on state set up by the
            // base.
            base.SpawnerInitialization(info);

            InitHuman(info);
        }

        /// <summary>
        /// Order matters: Creature must exist before the randomizer, health bar, weapon range and
        /// Targeter use it, and UnitMover is given the already initialized Targeter.
        /// </summary>
        public virtual void InitHuman(Spawner.SpawnInfo info)
        {
            UnitTeam team = info.Team;
            CreatureTemplate.CreatureType humanType = info.RealType;
            BattleUnit unit = info.BattleUnit;
            int spawnLookDirectionX = info.SpawnLookDirectionX;
            ResurrectType resType = info.ResurrectType;

            Init(team);
            this.name = humanType + "_" + (++nameGenerator);
            this.SpawnLookDirectionX = spawnLookDirectionX;
            this.ResType = resType;

            this.BattleUnit = unit;

            UnitUpgradeManager.BonusBattle bonus;
            // Right-team units in PvP take their bonuses from the opponent's deck entry instead of
            // the local upgrade manager; First throws if the deck has no entry of this creature
            // type.
            if (GameController.Settings.Mode == GameController.Mode.PvP && team == UnitTeam.Right)
            {
                bool isMelle = UnitsManager.Instance.GetCreature(humanType).IsMeleeUnit;
                PVPUnit enemy = GameController.Settings.PVPSettings.CurrentEnemy.Deck.First(x => x.CreatureType == humanType);
                UnitUpgradeManager.BonusTotal total = new UnitUpgradeManager.BonusTotal();
                total.SetValue(UnitUpgradeManager.UpgradeType.Health, enemy.HealthBonus);
                total.SetValue(UnitUpgradeManager.UpgradeType.Fortune, enemy.LuckBonus);
                // A single attack bonus is filed as a melee or ranged upgrade depending on whether
                // the template is a melee unit.
                total.SetValue(isMelle
                    ? UnitUpgradeManager.UpgradeType.Melee
                    : UnitUpgradeManager.UpgradeType.Ranged, enemy.AttackBonus);

                // The totals are turned into a battle bonus through an upgrade record, by
                // GainNextRank and then SetFromUpgradeRecord.
                UnitUpgradeManager.UnitUpgradeRecord record = new UnitUpgradeManager.UnitUpgradeRecord();
                record.GainNextRank(total);

                bonus = new UnitUpgradeManager.BonusBattle();
                bonus.SetFromUpgradeRecord(record);
            }
            else
            {
                bonus = UnitUpgradeManager.Instance.GetBonusBattle(humanType);
            }

            // The last argument is true for any unit that has already been resurrected at least
            // once.
            Creature = new CreatureInstance(UnitsManager.Instance.GetCreature(humanType), bonus, info.ResurrectCounter > 0);

            ClipResurrect = this.BattleUnit.GetClip(ClipData.HashSpawn);
            ClipIdle = this.BattleUnit.GetClip(ClipData.HashIdle);
            ClipMove = this.BattleUnit.GetClip(ClipData.HashMove);
            this.clipMeleeLoopStart = this.BattleUnit.GetClip(ClipData.HashMeleeLoopStart);
            this.clipMeleeLoop = this.BattleUnit.GetClip(ClipData.HashMeleeLoop);
            this.clipDeath = this.BattleUnit.GetClip(ClipData.HashDeath);
            this.clipUnderBusDeath = this.BattleUnit.GetClip(ClipData.HashUnderBusDeath);

            Type = UnitType.Human;


            // An instant-resurrecting unit on its first life can have clipUnderBusDeath chosen in
            // Die, so spawning it without that clip fails here instead.
            if (clipUnderBusDeath == 0
                && CorpseManager.InstantResurrecting(info.RealType)
                && info.ResurrectCounter == 0)
            {
                throw new Exception("Instant resurrecting unit has no clipUnderBusDeath");
            }


            Randomizer = UnitRandomizer.Create(this);
            if (CorpseManager.InstantResurrecting(CreatureType) && ResurrectCounter > 0)
            {
                Randomizer.ChangeCurrentBonus(PreparedBonusForUnit);
            }

            CreateHealthBar();

            if (Creature.Weapon != null)
            {
                // Integer Random.Range excludes its upper bound, so the weapon range shifts by -15
                // to +15; a range of 200 becomes anything from 185 to 215.
                Creature.Weapon.RangeRadius += UnityEngine.Random.Range(-15, 16);
            }

            InitAnimationClips();

            // set sprite direction and limb offset
            int moveDirectionX = Team == UnitTeam.Left ? 1 : -1;
            this.BattleUnit.SpriteScale = new Vector3(
                moveDirectionX,
                1,
                1);
            CreatureTemplate.ApplyAnimOffsetY(humanType, this.BattleUnit.Animator.transform);

            Targeter.Init(moveDirectionX, this, GetTargets(), info.FindsTargetsEverywhere, Creature.Template.AoeRadius, Creature.Template.AoeHalfRadiusZ);
            // Only units with an idle clip and fire resistance below 1 get the fire zone tracker;
            // every other unit passes null to UnitMover.
            FireZonesTracker fireZoneTracker = HaveIdle && Creature.Template.DamageResist.GetResist(DamageType.Fire) < 1f
                ? GameController.Instance.FireZonesTracker
                : null;
            UnitMover.Init(this, Targeter, fireZoneTracker);

            GameController.Instance.UnitRegister.RegisterUnit(this);

            // The move clip starts only after registration, once the unit is fully set up.
            this.BattleUnit.PlayClip(ClipMove);
        }

        public override IEnumerable<ICommonBehaviour> GetTargets()
        {
            return Targeter.GetHumanTargets();
        }

        protected IEnumerator CoResurrect()
        {
            // With ResurrectType.None the coroutine ends at once; otherwise the health bar stays
            // hidden while the resurrect clip plays.
            if (ResType != ResurrectType.None)
            {
                HealthBar.HiddenByPreparing = true;
                ResurrectActions();
                IEnumerator it = ProcessResurrect(ClipResurrect);
                while (it.MoveNext())
                {
                    yield return it.Current;
                }
                HealthBar.HiddenByPreparing = false;
            }
        }

        protected IEnumerator CoAttackMelee(ICommonBehaviour meleeTarget, int clipWait)
        {
            // If setting the target yields anything, those yields are passed on and this call ends
            // without attacking, so a hit happens only on a call where CoSetTarget finishes
            // without yielding.
            IEnumerator it = CoSetTarget(meleeTarget, clipWait);
            if (it.MoveNext())
            {
                do
                {
                    yield return it.Current;
                } while (it.MoveNext());

                yield break;
            }

            IsAttackingMeleeTarget = true;

            // Units without a loop-start clip run a separate pre-attack step first.
            if (clipMeleeLoopStart == 0)
            {
                it = CoBeforeMeleeAttack(clipWait);
                while (it.MoveNext())
                {
                    yield return it.Current;
                }
            }

            // The target may have died during the waits above.
            if (IsDead || Target.IsDead)
            {
                yield break;
            }

            SpawnBalloon(UnitsManager.IsHumanPerson(CreatureType)
                ? UnitReplics.ReplicType.HumanMeleeAttack
                : UnitReplics.ReplicType.CivMeleeAttack);

            // Looping units play the start clip to its end, then the loop clip until the target
            // dies or leaves the melee zone; OnMeleeAttackTriggered fires from each clip's
            // animation event.
            if (clipMeleeLoopStart != 0)
            {
                int clip = clipMeleeLoopStart;
                this.BattleUnit.PlayClip(clip, OnMeleeAttackTriggered);

                do
                {
                    if (IsDead || Target == null || Target.IsDead)
                    {
                        // The event delegate is cleared before leaving early so the hit callback
                        // cannot fire for an abandoned attack.
                        this.BattleUnit.ClearEventDelegate(clip);
                        yield break;
                    }

                    yield return WaitFor.FixedUpdate;
                } while (!this.BattleUnit.IsClipEnded);

                this.BattleUnit.ClearEventDelegate(clip);

                clip = clipMeleeLoop;
                this.BattleUnit.PlayClip(clip, OnMeleeAttackTriggered);

                while (!IsDead && Target != null && !Target.IsDead && Targeter.IsTargetInMeleeZone(Target, ExtraMoveX))
                {
                    yield return WaitFor.FixedUpdate;
                }

                this.BattleUnit.ClearEventDelegate(clip);
            }
            else
            {
                // The critical roll happens before the clip is chosen, because GetMeleeClip uses
                // it to pick ClipMeleeCritical.
                IsNextAttackCritical = Creature.MeleeDamage.CheckIfCritical();

                if (IsNextAttackCritical)
                {
                    SoundManager.Instance.TryPlayOn<SoundsBattle>(s => s.SpecialMeleeHit(this, this.BattleUnit.AudioSource));
                }

                it = CoPerformNonLoopMeleeAttack();
                while (it.MoveNext())
                {
                    yield return it.Current;
                }
            }
        }


        protected bool IsNeedCriticalAttack()
        {
            return ClipMeleeCritical != 0 && IsNextAttackCritical;
        }


        /// <summary>
        /// The critical clip is used only when the unit has one and the roll succeeded; otherwise a
        /// random melee clip is chosen.
        /// </summary>
        protected virtual int GetMeleeClip()
        {
            if (ClipMeleeCritical != 0 && IsNextAttackCritical)
            {
                return ClipMeleeCritical;
            }

            return GetRandomMeleeAttackClip();

        }


        protected virtual IEnumerator CoPerformNonLoopMeleeAttack()
        {
            int clip = GetMeleeClip();

            this.BattleUnit.PlayClip(clip, OnMeleeAttackTriggered);

            // On death the loop waits one more fixed step and then stops waiting for the clip to
            // end.
            do
            {
                if (IsDead)
                {
                    yield return WaitFor.FixedUpdate;
                    break;
                }

                yield return WaitFor.FixedUpdate;
            } while (!this.BattleUnit.IsClipEnded);



            this.BattleUnit.ClearEventDelegate(clip);
        }

        private IEnumerator CoWaitAfterTargetChanged(ICommonBehaviour newTarget, int clipIdle)
        {
            // Units with a loop-start clip skip the whole target-change wait.
            if (clipMeleeLoopStart != 0)
            {
                yield break;
            }

            // Проигрываем анимацию Idle пока спавнится новая цель и обрабатывается агильность юнита
            IEnumerator it = CoWaitAfterTargetChangedPart1(newTarget, clipIdle);
            while (it.MoveNext())
            {
                yield return it.Current;
            }

            if (IsDead || newTarget.IsDead)
            {
                yield break;
            }

            it = CoWaitAfterTargetChangedPart2(newTarget, clipIdle);
            while (it.MoveNext())
            {
                yield return it.Current;
            }
        }

        protected virtual IEnumerator CoWaitAfterTargetChangedPart1(ICommonBehaviour newTarget, int clipIdle)
        {
            //Агильность мешает любому юниту переключится на цель как-только она была заспавнена. Процент получается неограничен/может быть отрицательным. Подробнее в табличке
            int startAgility = Agility;
            // Random.Range with integers gives 0 to 99, so agility 30 skips the idle wait in 30 of
            // 100 rolls; agility of 100 or more always skips it, and 0 or less never does.
            int agilityChance = UnityEngine.Random.Range(0, 100);

            if (startAgility > agilityChance)
            {
                yield break;
            }

            // Idles until CoIdle finishes or the new target dies.
            IEnumerator it = CoIdle(clipIdle, () => newTarget.IsDead);
            while (it.MoveNext())
            {
                yield return it.Current;
            }
        }

        private IEnumerator CoWaitAfterTargetChangedPart2(ICommonBehaviour newTarget, int clipIdle)
        {
            // While agility stays 0 the idle clip is replayed, until agility changes or either
            // unit dies.
            while (Agility == 0)
            {
                IEnumerator it = CoPlayClipOnce(clipIdle);
                while (it.MoveNext())
                {
                    yield return it.Current;
                }

                if (IsDead || newTarget.IsDead)
                {
                    yield break;
                }
            }
        }

        public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
        {
            // Dead or immortal units ignore the hit and report it as not killing.
            if (IsDead)
            {
                return false;
            }
            else if (IsImmortal)
            {
                return false;
            }

            bool isCritical = options.TryGet(AttackOption.Critical, defaultValue: false);
            bool denySpawnDamageEffect = options.TryGet(AttackOption.DenySpawnDamageEffect, defaultValue: false);
            bool spawnSpark = NeedSparkSpawn(dmgType);

            // Resistance is applied first and the critical doubling after it: damage 10 resisted
            // down to 7 becomes 14 on a critical.
            int finalDamage = ApplyResistToDamage(dealer, dmgType, damage);

            // Sounds play unless the options explicitly turn them off.
            if (options.TryGet(AttackOption.PlaySound, defaultValue: true))
            {
                switch (dmgType)
                {
                    case DamageType.Poison:
                        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PoisonDamage(this.BattleUnit.AudioSource));
                        break;
                    case DamageType.Range:
                        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.RangeHit(dealer));
                        break;
                    default:
                        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.MeleeHit(isCritical, dealer));
                        break;
                }
            }

            if (isCritical)
            {
                finalDamage *= 2;

                // Blood and critical text appear only if damage remains after resistance.
                if (finalDamage > 0)
                {
                    SpawnBloodSplashAndCritText(dmgDirX);
                }
            }

            if (finalDamage > 0)
            {
                bool damagePastShield = options.TryGet(AttackOption.DamagePastShield, defaultValue: false);
                Creature.HealthPoints.Subtract(finalDamage, damagePastShield);
                SpawnDamageText(finalDamage, dmgType, isCritical, dealer);
            }

            if (!denySpawnDamageEffect)
            {
                SpawnDamageEffect(dmgDirX, finalDamage, dmgType, spawnSpark);
            }

            // The base call receives the raw damage, not the resisted and doubled value.
            base.Attacked(dealer, damage, dmgType, dmgDirX, options);

            // Checked after the health subtraction, so true is returned only when this hit killed
            // the unit.
            if (IsDead)
            {
                Events.Instance.RaiseUnitReceivedFatalDamage(this);
                Die();
                return true;
            }

            // A surviving unit may turn toward the dealer; the hit direction is negated to point
            // back at it.
            UnitMover.CheckChangeMoveDirByForcedTarget(-dmgDirX, dealer);

            return false;
        }

        protected override void Die()
        {
            base.Die();

            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayHumanDeath(UnitsManager.GetGender(CreatureType)));

            // The under-bus death clip is used only for an instant-resurrecting unit on its first
            // life when the left team has a bus and the unit's x, shifted by SpawnShift, and z are
            // inside it.
            bool isInsideBus = CorpseManager.InstantResurrecting(CreatureType)
                               && ResurrectCounter == 0
                               && GameController.Instance.LeftTeam.BattleBus != null
                               && GameController.Instance.LeftTeam.BattleBus
                                   .IsInsideBus(XYZ.x + Creature.Template.SpawnShift, XYZ.z);
            StartCoroutine(CoDie(isInsideBus ? clipUnderBusDeath : clipDeath));
            SpawnBalloon(UnitsManager.IsHumanPerson(CreatureType) ? UnitReplics.ReplicType.HumanMeleeKill : UnitReplics.ReplicType.CivMeleeKill);
        }

        public override void Heal(int healValue)
        {
            // Healing a dead unit does nothing.
            if (!IsDead)
            {
                Creature.HealthPoints.Restore(healValue);
                SpawnHealCross();
            }
        }

        protected IEnumerator CoMoveTo(ICommonBehaviour target)
        {
            // Works like CoAttackMelee: if target switching yields, this call ends; otherwise one
            // movement step runs.
            IEnumerator it = CoSetTarget(target, ClipIdle);
            if (it.MoveNext())
            {
                do
                {
                    yield return it.Current;
                } while (it.MoveNext());

                yield break;
            }

            it = CoMoveToTarget(target);
            while (it.MoveNext())
            {
                yield return it.Current;
            }
        }

        protected IEnumerator CoMoveToTarget(ICommonBehaviour target)
        {
            // MoveInterceptStep reports whether the unit actually moved, which decides between the
            // move and idle clips; each call covers a single fixed step.
            if (UnitMover.MoveInterceptStep(target))
            {
                this.BattleUnit.PlayClipIfNotPlaying(ClipMove);
            }
            else
            {
                this.BattleUnit.PlayClipIfNotPlaying(ClipIdle);
            }

            yield return WaitFor.FixedUpdate;
        }

        protected IEnumerator CoSetTarget(ICommonBehaviour target, int clipWait)
        {
            // Facing is updated even when SetTarget reports no change of target.
            LookAt(target);

            if (SetTarget(target))
            {
                IEnumerator it = CoWaitAfterTargetChanged(target, clipWait);
                while (it.MoveNext())
                {
                    yield return it.Current;
                }

                if (IsDead || target.IsDead)
                {
                    yield break;
                }

                // Zero extra reach here, unlike the ExtraMoveX used while looping the melee
                // attack.
                if (Targeter.IsTargetInMeleeZone(target, 0f))
                {
                    IsAttackingMeleeTarget = true;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, called whenever looking at a target or a forced target changes
        /// facing; empty by default.
        /// </summary>
        protected virtual void OnMoveDirectionChanged(int moveDirection)
        {

        }

        public bool SetDirToForcedTarget(ICommonBehaviour forcedTarget)
        {
            // Returns true and notifies the direction hook only when UnitMover accepted the forced
            // target.
            if (UnitMover.SetAndLookAtForcedTarget(forcedTarget))
            {
                OnMoveDirectionChanged(Targeter.MoveDirectionX);
                return true;
            }

            return false;
        }

        private void LookAt(ICommonBehaviour target)
        {
            if (UnitMover.LookAt(target))
            {
                OnMoveDirectionChanged(Targeter.MoveDirectionX);
            }
        }

        protected IEnumerator CoMoveWithoutTarget()
        {
            if (UnitMover.MoveForward())
            {
                this.BattleUnit.PlayClipIfNotPlaying(ClipMove);
                yield return WaitFor.FixedUpdate;
            }
            else
            {
                yield return CoPlayClipOnce(ClipIdle);
            }
        }

        protected virtual void OnMeleeAttackTriggered()
        {
            (this as NoiseManager.INoiseEntity).NoiseEmitter?.EmitNoise(Creature.Template.Noise);

            bool killed = Attack(IsNextAttackCritical);

            if (killed)
            {
                // Only zombie and bandit victims produce a kill balloon; other target types
                // produce none.
                if (Target.Type == UnitType.Zombie)
                {
                    SpawnBalloon(UnitReplics.ReplicType.HumanMeleeKill);
                }
                else if (Target.Type == UnitType.Bandit)
                {
                    SpawnBalloon(UnitReplics.ReplicType.BanditMeleeKill);
                }
            }
        }

        protected bool IsBanditLeavingBase()
        {
            // Non-bandits always return false; a bandit returns true while on its own base's side
            // of the spawner's shooter-fire x line, at or beyond it for Right and at or before it
            // for Left.
            if (UnitsManager.IsBandit(CreatureType))
            {
                float topPosUnderShooterFire = GameController.Instance.GetTeam(Team).Spawner.XPosUnderShooterFire;
                bool insideBase =
                    Team == UnitTeam.Right
                        ? XYZ.x >= topPosUnderShooterFire
                        : XYZ.x <= topPosUnderShooterFire;

                if (insideBase)
                {
                    return true;
                }
            }

            return false;
        }

        public void SpawnBalloon(UnitReplics.ReplicType replicType, bool ignoreCooldown = false)
        {
            // A new balloon is skipped while the balloon field is still not null, while the shared
            // cooldown blocks it (unless ignoreCooldown is set), or when no phrase text is found.
            if (balloon != null || !FxBalloon.CanSpawnBalloon(ignoreCooldown))
            {
                return;
            }

            string replic = UnitReplics.Instance.GetReplic(replicType);
            if (string.IsNullOrEmpty(replic))
            {
                return;
            }

            FxBalloon newBalloon = Instantiate(GameController.Instance.BattleEffects.FxBalloon);
            newBalloon.transform.SetParent(this.BattleUnit.SpriteContainer.transform, false);
            // Placed at the bar offset height and nudged -0.01 in z so it is drawn in front of the
            // sprite.
            newBalloon.transform.localPosition = new Vector3(0, SpawnBarOffset, -0.01f);

            newBalloon.Text = replic;

            balloon = newBalloon;
        }

        public virtual void MoveAwayFromBusWay()
        {
            float zMin = 10f;

            // A unit already inside the 10 to 62 band is marked done without moving.
            if (XYZ.z <= RoadTopAfterBusMoved && XYZ.z >= zMin)
            {
                DidMoveAwayFromBusWay = true;
                return;
            }

            IsMovingAwayFromBusWay = true;
            // Float Random.Range, so the target z lies anywhere within 10 to 62.
            randomZAwayFromBusWay = UnityEngine.Random.Range(zMin, RoadTopAfterBusMoved);
        }

        protected IEnumerator CoMoveAwayFromBusWay()
        {
            this.BattleUnit.PlayClipIfNotPlaying(ClipMove);

            // The step target is diagonal: x moves by |dz| in the facing direction. From z 80 to a
            // target of 40 with direction +1, the destination is x+40, z-40.
            float destDeltaZ = randomZAwayFromBusWay - XYZ.z;
            float absDeltaZ = Mathf.Abs(destDeltaZ);

            float destDeltaX = absDeltaZ * Targeter.MoveDirectionX;
            Vector2 destPos = XZ + new Vector2(destDeltaX, destDeltaZ);

            UnitMover.MoveToXZ(destPos.x, destPos.y);

            // Done once z is within 0.0001 of the target; this clears the schedule and sets
            // DidMoveAwayFromBusWay, which ends IsMovingAwayFromBusWay.
            if (Mathf.Abs(XYZ.z - randomZAwayFromBusWay) <= 0.0001f)
            {
                IsMovingAwayFromBusWay = false;
                DidMoveAwayFromBusWay = true;
            }

            yield return WaitFor.FixedUpdate;
        }

        protected override void OnMoralDebuffApplied(bool debuffApplied)
        {
            IsMoraleLow = debuffApplied;

            // The fear indication starts only during the Battle state; a debuff applied in any
            // other state stops the indication instead.
            if (debuffApplied && GameController.Instance.BattleState == GameController.BattleStateEnum.Battle)
            {
                BattleUnit.StartMoraleIndication(FearAndRageAnimation.AnimationType.Fear);
            }
            else
            {
                BattleUnit.StopMoraleIndication(FearAndRageAnimation.AnimationType.Fear);
            }
        }

        /// <summary>
        /// Explicit interface property, read in OnMeleeAttackTriggered through a cast; it may be
        /// null.
        /// </summary>
        NoiseManager.NoiseEmitter NoiseManager.INoiseEntity.NoiseEmitter { get; set; }
    }
