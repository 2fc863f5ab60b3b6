/*
 * Plays battle sound effects on request from gameplay code: each public method picks a clip from
 * inspector-assigned fields and a target AudioSource, then passes both to the shared SoundManager
 * singleton. Some sounds play on this component's own sources, some on a source the caller
 * supplies, and some on SoundsCommon's loot or GUI source through the manager's TryPlayOn
 * callback. Several effects share one source, such as the creature deaths routed to
 * sourceZombieDeath. Sandstorm audio is the one stateful path: SetSandStormState drives it with a
 * DOTween volume fade kept in sandStormTween.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class SoundsBattle : MonoBehaviour
{
    [SerializeField] AudioClip soundLoot;
    [SerializeField] AudioClip soundBattleLoose;
    [SerializeField] AudioClip soundWeaponPistol;
    [SerializeField] AudioClip soundWeaponRifle;
    [SerializeField] AudioClip soundWeaponSpas;
    [SerializeField] AudioClip soundWeaponShotgun;
    [SerializeField] AudioClip soundWeaponUzi;
    [SerializeField] AudioClip soundWeaponMp5;
    [SerializeField] AudioClip soundWeaponAK47;
    [SerializeField] AudioClip soundWeaponTurret;
    [SerializeField] AudioClip soundWeaponTaser;
    [SerializeField] AudioClip soundWitchCry;
    [SerializeField] AudioClip soundSmoker;
    [SerializeField] AudioClip soundUseMedkit;
    [SerializeField] AudioClip soundCrows;
    [SerializeField] AudioClip soundBuff;
    [SerializeField] AudioClip soundStar;
    [SerializeField] AudioClip soundZombieDogDeath;
    [SerializeField] AudioClip soundBarrelHit;
    [SerializeField] AudioClip soundUnitSmalllExplosion;
    [SerializeField] AudioClip soundFreezeBlast;
    [SerializeField] AudioClip soundBarrelExplosion;
    [SerializeField] AudioClip soundPoisonDamage;
    [SerializeField] AudioClip soundFireDamage;
    [SerializeField] AudioClip soundMeleeCritJailer;
    [SerializeField] AudioClip soundMeleeCritAttack;
    [SerializeField] AudioClip soundMeleeAttackZombie;
    [SerializeField] AudioClip soundRangeHit;
    [SerializeField] AudioClip soundSawStart;
    [SerializeField] AudioClip soundSawLoop;
    [SerializeField] AudioClip soundSawRelease;
    [SerializeField] AudioClip soundBusSlows;
    [SerializeField] AudioClip soundBusMoving;
    [SerializeField] AudioClip soundBaseExplosion;
    [SerializeField] AudioClip soundVanKick;
    [SerializeField] AudioClip soundBusDoorsOpen;
    [SerializeField] AudioClip soundBusDoorsClose;
    [SerializeField] AudioClip soundBossKick;
    [SerializeField] AudioClip soundLighting;
    [SerializeField] AudioClip soundMolotov;
    [SerializeField] AudioClip soundMinigun;
    [SerializeField] AudioClip soundKamikazeCharge;
    [SerializeField] AudioClip soundFlamethrower;
    [SerializeField] AudioClip soundTelecineticBlast;
    [SerializeField] AudioClip soundShielderSneeze;
    [SerializeField] AudioClip soundGrenadeBlast;
    [SerializeField] AudioClip soundFinalWaveStart;
    [SerializeField] AudioClip soundDemonEating;
    [SerializeField] AudioClip soundSphereAgression;
    [SerializeField] AudioClip soundSphereDeath;
    [SerializeField] AudioClip soundAlienCopHeal;
    [SerializeField] AudioClip soundInsectJump;
    [SerializeField] AudioClip soundInsectFall;
    [SerializeField] AudioClip soundInsectDeath;
    [SerializeField] AudioClip soundHatching;
    [SerializeField] AudioClip soundEggDeath;
    [SerializeField] AudioClip soundObjectExplosion;
    [SerializeField] AudioClip soundTurretDetect;
    [SerializeField] AudioClip soundPVPReward;
    [SerializeField] AudioClip soundPVPStartGong;
    [SerializeField] AudioClip soundPVPStarWithoutWin;

    /// <summary>
    /// These lists receive the manager's PlaySound in Awake; MeleeHit and ObjectHit play through
    /// them rather than through a fixed source.
    /// </summary>
    [SerializeField] SoundList soundsMeleeAttacksHumans;
    [SerializeField] SoundList soundsObjectHit;

    /// <summary>
    /// Most of these pools are indexed with UnityEngine.Random.Range(0, Count), so each needs at
    /// least one clip: an empty list gives index 0 and the lookup throws.
    /// </summary>
    [SerializeField] List<AudioClip> soundsCommonZombieDeath;
    [SerializeField] List<AudioClip> soundsCommonHumanManDeath;
    [SerializeField] List<AudioClip> soundsCommonHumanWomenDeath;
    [SerializeField] List<AudioClip> soundsCarBumperZombieDeath;
    [SerializeField] List<AudioClip> soundsBigZombieDeath;
    [SerializeField] List<AudioClip> soundsBarricadeHit;

    [SerializeField] AudioSource sourceUseMedkit;
    [SerializeField] AudioSource sourceBuff;
    /// <summary>
    /// Shared by the common, dog, car-bumper, sphere, insect and egg death methods; BigZombieDeath
    /// and PlayHumanDeath use their own sources.
    /// </summary>
    [SerializeField] AudioSource sourceZombieDeath;
    [SerializeField] AudioSource sourceBigZombieDeath;
    [SerializeField] AudioSource sourceHumanDeath;
    /// <summary>
    /// Shared by BarrelHit, NitrogenExplosion, BarrelExplosion and fire damage dealt by a barrel.
    /// </summary>
    [SerializeField] AudioSource sourceBarrel;
    [SerializeField] AudioSource sourceZombieAttack;
    [SerializeField] AudioSource sourceHumanAttack;
    [SerializeField] AudioSource sourceVanKick;
    [SerializeField] AudioSource sourceBattleEffects;
    [SerializeField] AudioSource sourceFinalWave;
    [SerializeField] AudioSource sourceSandstorm;

    /// <summary>
    /// Star and PVPStarWithoutWin both hand this pool to PlayOnFreeAudioSource, so their clips
    /// compete for the same sources.
    /// </summary>
    [SerializeField] List<AudioSource> sourcesStars;

    /// <summary>
    /// Maps hero creature types to a dedicated melee crit clip. Awake fills it with one entry,
    /// h_jailer, and only SpecialMeleeHit reads it.
    /// </summary>
    readonly Dictionary<CreatureTemplate.CreatureType, AudioClip> specialHumanMeleeCritClips = new Dictionary<CreatureTemplate.CreatureType, AudioClip>();
    /// <summary>
    /// Holds the current sandstorm volume fade, or null; OnKill sets it back to null when the fade
    /// completes or is killed.
    /// </summary>
    Tween sandStormTween;
    /// <summary>
    /// -1 means no barricade clip has been picked yet. It is passed by ref to
    /// GetRandomArrayElement, so the last pick carries over between BarricadeAttacked calls.
    /// </summary>
    int lastBarricadeHitSoundPlayed = -1;

    SoundManager Manager { get { return SoundManager.Instance; } }

    void Awake()
    {
        // Awake gives both lists the manager's PlaySound as their playback callback, so they have
        // it before MeleeHit or ObjectHit reach them.
        soundsMeleeAttacksHumans.Init(Manager.PlaySound);
        soundsObjectHit.Init(Manager.PlaySound);
        specialHumanMeleeCritClips.Add(CreatureTemplate.CreatureType.h_jailer, soundMeleeCritJailer);
        // Registers the sandstorm source with the manager's battle audio check, passing a
        // predicate that returns the negation of the paused flag it receives.
        Manager.AddBattleAudioChecker(sourceSandstorm, paused => !paused);
    }
    public void DoLoot()
    {
        // The loot source belongs to SoundsCommon: the lambda receives a SoundsCommon from
        // TryPlayOn and plays the clip on its SourceLoot.
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceLoot, soundLoot));
    }
    public void PlayBattleLose()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceLoot, soundBattleLoose));
    }
    public void UseMedkit()
    {
        Manager.PlaySound(sourceUseMedkit, soundUseMedkit);
    }
    public void FinalWave()
    {
        // Plays the crows clip on SoundsCommon's GUI source; the final wave's start sound is
        // separate, in PlayFinalWaveStart on sourceFinalWave.
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundCrows));
    }
    public void BuffBattle()
    {
        Manager.PlaySound(sourceBuff, soundBuff);
    }
    public void Star()
    {
        Manager.PlayOnFreeAudioSource(sourcesStars, soundStar);
    }
    public void CommonZombieDeath()
    {
        // Range with int bounds excludes the upper bound, so with 3 clips the index is 0, 1 or 2.
        AudioClip soundCommonZombieDeath = soundsCommonZombieDeath[UnityEngine.Random.Range(0, soundsCommonZombieDeath.Count)];
        Manager.PlaySound(sourceZombieDeath, soundCommonZombieDeath);
    }
    public void DogZombieDeath()
    {
        Manager.PlaySound(sourceZombieDeath, soundZombieDogDeath);
    }
    public void CarBumperZombieDeath()
    {
        AudioClip soundCarBumperZombieDeath = soundsCarBumperZombieDeath[UnityEngine.Random.Range(0, soundsCarBumperZombieDeath.Count)];
        Manager.PlaySound(sourceZombieDeath, soundCarBumperZombieDeath);
    }
    public void BigZombieDeath()
    {
        Manager.PlaySound(sourceBigZombieDeath, soundsBigZombieDeath[UnityEngine.Random.Range(0, soundsBigZombieDeath.Count)]);
    }
    public void PlayHumanDeath(CreatureTemplate.CreatureGender gender)
    {
        // Female picks from the women's list; every other gender value uses the men's list.
        var list = (gender == CreatureTemplate.CreatureGender.Female) ? soundsCommonHumanWomenDeath : soundsCommonHumanManDeath;
        AudioClip soundCommonHumanDeath = list[UnityEngine.Random.Range(0, list.Count)];
        Manager.PlaySound(sourceHumanDeath, soundCommonHumanDeath);
    }
    public void BarricadeAttacked(List<AudioSource> audioSources)
    {
        // Plays on the caller's own source pool. lastBarricadeHitSoundPlayed is carried between
        // calls into the clip pick.
        Manager.PlayOnFreeAudioSource(audioSources, Manager.GetRandomArrayElement(soundsBarricadeHit, ref lastBarricadeHitSoundPlayed));
    }
    public void BarrelHit()
    {
        Manager.PlaySound(sourceBarrel, soundBarrelHit);
    }
    public void SmallExplosion(AudioSource source)
    {
        Manager.PlaySound(source, soundUnitSmalllExplosion);
    }
    public void NitrogenExplosion()
    {
        Manager.PlaySound(sourceBarrel, soundFreezeBlast);
    }
    public void BarrelExplosion()
    {
        Manager.PlaySound(sourceBarrel, soundBarrelExplosion);
    }
    public void PoisonDamage(AudioSource source)
    {
        Manager.PlaySound(source, soundPoisonDamage);
    }
    public void PlayFireDamage(ICommonBehaviour dealer)
    {
        // A unit dealer plays on its battle unit's own source only when that source is idle, so
        // repeated fire ticks do not restart the clip. It returns even when playback is skipped,
        // so the barrel branch is never reached.
        var unitDealer = dealer as CommonUnitBehaviour;
        if (unitDealer != null && unitDealer.BattleUnit != null)
        {
            if (!unitDealer.BattleUnit.AudioSource.isPlaying)
            {
                Manager.PlaySound(unitDealer.BattleUnit.AudioSource, soundFireDamage);
            }
            return;
        }
        // Barrel fire uses the shared barrel source with no idle check; a dealer matching neither
        // branch plays nothing.
        var barrelDealer = dealer as BarrelBehaviour;
        if (barrelDealer != null)
        {
            Manager.PlaySound(sourceBarrel, soundFireDamage);
        }
    }
    public void SpecialMeleeHit(ICommonBehaviour dealer, AudioSource source)
    {
        // Only heroes whose creature type is in specialHumanMeleeCritClips make a sound; a null
        // dealer, a non-hero or any other hero type stays silent.
        if (dealer != null && dealer.Type == CommonBehaviour.Types.Hero)
        {
            AudioClip clip;
            if (specialHumanMeleeCritClips.TryGetValue(dealer.CreatureType, out clip))
            {
                Manager.PlaySound(source, clip);
            }
        }
    }
    public void MeleeHit(bool isCritical, ICommonBehaviour dealer)
    {
        if (dealer != null && dealer.Type == CommonBehaviour.Types.Hero)
        {
            // Heroes play through the SoundList, adding the crit clip only on a critical hit and
            // passing null otherwise, the same null that ObjectHit passes.
            AudioClip soundMeleeCrit = (isCritical) ? soundMeleeCritAttack : null;
            soundsMeleeAttacksHumans.PlaySound(soundMeleeCrit);
        }
        else
        {
            // A null dealer or any non-hero uses the zombie attack source: critical hits reuse the
            // hero crit clip and normal hits use the zombie melee clip.
            AudioClip soundMelee = (isCritical) ? soundMeleeCritAttack : soundMeleeAttackZombie;
            AudioSource source = sourceZombieAttack;
            Manager.PlaySound(source, soundMelee);
        }
    }
    public void ObjectHit()
    {
        soundsObjectHit.PlaySound(null);
    }
    public void ObjectExplosion(AudioSource source)
    {
        Manager.PlaySound(source, soundObjectExplosion);
    }
    public void RangeHit(ICommonBehaviour dealer)
    {
        // Both sides use the same clip and differ only in source; a null dealer counts as a
        // non-hero.
        if (dealer != null && dealer.Type == CommonBehaviour.Types.Hero)
        {
            Manager.PlaySound(sourceHumanAttack, soundRangeHit);
        }
        else
        {
            Manager.PlaySound(sourceZombieAttack, soundRangeHit);
        }
    }
    public void WeaponShoot(AudioSource source, Weapon.WeaponType type, SoundList soundList = null)
    {
        AudioClip soundWeapon;
        // Each listed type maps to one clip played on the caller's source; types not listed return
        // without a sound.
        switch (type)
        {
            case Weapon.WeaponType.Pistol:
                soundWeapon = soundWeaponPistol;
                break;
            case Weapon.WeaponType.Shotgun:
                soundWeapon = soundWeaponShotgun;
                break;
            case Weapon.WeaponType.Mp5:
                soundWeapon = soundWeaponMp5;
                break;
            case Weapon.WeaponType.Uzi:
                soundWeapon = soundWeaponUzi;
                break;
            case Weapon.WeaponType.Rifle:
                soundWeapon = soundWeaponRifle;
                break;
            case Weapon.WeaponType.Spas:
                soundWeapon = soundWeaponSpas;
                break;
            case Weapon.WeaponType.Smoker:
                soundWeapon = soundSmoker;
                break;
            case Weapon.WeaponType.AK47:
                soundWeapon = soundWeaponAK47;
                break;
            case Weapon.WeaponType.Taser:
                soundWeapon = soundWeaponTaser;
                break;
            case Weapon.WeaponType.Turret:
                // Turret plays through the soundList argument instead of source, so callers that
                // pass Turret must supply a list, because the parameter defaults to null.
                soundList.PlaySound(soundWeaponTurret);
                return;
            default:
                return;
        }
        Manager.PlaySound(source, soundWeapon);
    }
    public void PlaySaw(SawSoundController.State state, AudioSource source)
    {
        // Every state plays its clip on the same source, so the caller drives start, loop and
        // release in turn. None stops the source, and an unlisted state does nothing.
        switch (state)
        {
            case SawSoundController.State.None:
                Manager.StopPlaying(source);
                break;
            case SawSoundController.State.Start:
                Manager.PlaySound(source, soundSawStart);
                break;
            case SawSoundController.State.Loop:
                Manager.PlaySound(source, soundSawLoop);
                break;
            case SawSoundController.State.Release:
                Manager.PlaySound(source, soundSawRelease);
                break;
        }
    }
    public void WitchCry(AudioSource source)
    {
        Manager.PlaySound(source, soundWitchCry);
    }
    public void PlayBusSound(AudioSource source, CommonCar.State busState)
    {
        // Only Slows and Moving have clips; any other bus state leaves the source as it is.
        switch (busState)
        {
            case CommonCar.State.Slows:
                Manager.PlaySound(source, soundBusSlows);
                break;
            case CommonCar.State.Moving:
                Manager.PlaySound(source, soundBusMoving);
                break;
            default:
                break;
        }
    }
    public void PlayBaseExplosion(AudioSource audioSource)
    {
        Manager.PlaySound(audioSource, soundBaseExplosion);
    }
    public void PlayVanKick()
    {
        Manager.PlaySound(sourceVanKick, soundVanKick);
    }
    public void PlayBusDoors(AudioSource source, bool areDoorsOpen)
    {
        Manager.PlaySound(source, areDoorsOpen ? soundBusDoorsOpen : soundBusDoorsClose);
    }
    public void PlayBossKick(AudioSource source)
    {
        Manager.PlaySound(source, soundBossKick);
    }
    public void PlayLightning(AudioSource source)
    {
        Manager.PlaySound(source, soundLighting);
    }
    public void PlayMolotov(AudioSource source)
    {
        Manager.PlaySound(source, soundMolotov);
    }
    public void PlayMinigun(AudioSource source)
    {
        if (source.isPlaying) // minigun can have a lot of projectiles at the same time, so we don't want to start a sound for each of them
        {
            return;
        }
        Manager.PlaySound(source, soundMinigun);
    }
    public void PlayKamikazeCharge(AudioSource source)
    {
        Manager.PlaySound(source, soundKamikazeCharge);
    }
    public void PlayFlamethrower(AudioSource source)
    {
        Manager.PlaySound(source, soundFlamethrower);
    }
    public void PlayTelecineticBlast(AudioSource source)
    {
        Manager.PlaySound(source, soundTelecineticBlast);
    }
    public void PlayShielderSneeze(AudioSource source)
    {
        Manager.PlaySound(source, soundShielderSneeze);
    }

    public void PlayGrenadeBlast()
    {
        Manager.PlaySound(sourceBattleEffects, soundGrenadeBlast);
    }
    public void PlayFinalWaveStart()
    {
        Manager.PlaySound(sourceFinalWave, soundFinalWaveStart);
    }
    public void PlayDemonEating(AudioSource source)
    {
        Manager.PlaySound(source, soundDemonEating);
    }
    public void PlaySphereAgression(AudioSource source)
    {
        Manager.PlaySound(source, soundSphereAgression);
    }
    public void PlaySphereDeath()
    {
        Manager.PlaySound(sourceZombieDeath, soundSphereDeath);
    }
    public void PlayAlienCopHeal(AudioSource source)
    {
        Manager.PlaySound(source, soundAlienCopHeal);
    }
    public void PlayInsectJump(AudioSource source)
    {
        Manager.PlaySound(source, soundInsectJump);
    }
    public void PlayInsectFall(AudioSource source)
    {
        Manager.PlaySound(source, soundInsectFall);
    }
    public void PlayInsectDeath()
    {
        Manager.PlaySound(sourceZombieDeath, soundInsectDeath);
    }
    public void PlayHatching(AudioSource source)
    {
        Manager.PlaySound(source, soundHatching);
    }
    public void PlayEggDeath()
    {
        Manager.PlaySound(sourceZombieDeath, soundEggDeath);
    }
    public void PlayTurretDetect(AudioSource source)
    {
        Manager.PlaySound(source, soundTurretDetect);
    }

    public void PVPReward()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundPVPReward));
    }
    public void PVPStartGong()
    {
        Manager.TryPlayOn<SoundsCommon>(m => Manager.PlaySound(m.SourceGuiAddit, soundPVPStartGong));
    }
    public void PVPStarWithoutWin()
    {
        Manager.PlayOnFreeAudioSource(sourcesStars, soundPVPStarWithoutWin);
    }
    public void SetSandStormState(SandEffect.SandStormState state, float duration)
    {
        // Any running fade is killed first, so a new state never competes with an old tween for
        // the volume.
        TweenUtils.KillAndNull(ref sandStormTween);
        switch (state)
        {
            case SandEffect.SandStormState.Raising:
                // Starts silent and plays the source's own assigned clip, then fades linearly to 1
                // over duration: with duration 2, the volume is 0.5 after one second.
                sourceSandstorm.volume = 0;
                Manager.PlaySound(sourceSandstorm, sourceSandstorm.clip, true);
                sandStormTween = DOTween.To(() => sourceSandstorm.volume, v => sourceSandstorm.volume = v, 1, duration)
                    .OnKill(() => { sandStormTween = null; })
                    .SetEase(Ease.Linear);
                break;
            case SandEffect.SandStormState.Active:
                // Snaps to full volume; the kill above has already cut off any fade in progress.
                sourceSandstorm.volume = 1;
                break;
            case SandEffect.SandStormState.Disappear:
                // Fades from the current volume down to 0 without stopping the source; a later
                // None call stops it.
                sandStormTween = DOTween.To(() => sourceSandstorm.volume, v => sourceSandstorm.volume = v, 0, duration)
                    .OnKill(() => { sandStormTween = null; })
                    .SetEase(Ease.Linear);
                break;
            case SandEffect.SandStormState.None:
                // Stops playback but leaves the volume unchanged; the next Raising resets it to 0.
                sourceSandstorm.Stop();
                break;
            default:
                // Any other enum value throws, after the previous fade has already been killed.
                throw new Exception("Unexpected state for sand storm sounds: " + state);
        }
    }
}
