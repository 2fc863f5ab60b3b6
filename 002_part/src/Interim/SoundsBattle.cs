using UnityEngine;

/// <summary>
/// Interim: stands in for the first-commit SoundsBattle.cs, which stays out of the build until the
/// battle scene's sound objects are in. Only the calls built files make; no battle scene has this
/// component yet, so SoundManager.TryPlayOn never reaches them. Delete this file when SoundsBattle.cs
/// builds.
/// </summary>
public class SoundsBattle : MonoBehaviour
{
    public void PlayHumanDeath(CreatureTemplate.CreatureGender gender)
    {
    }

    public void PoisonDamage(AudioSource source)
    {
    }

    public void SpecialMeleeHit(ICommonBehaviour dealer, AudioSource source)
    {
    }

    public void MeleeHit(bool isCritical, ICommonBehaviour dealer)
    {
    }

    public void RangeHit(ICommonBehaviour dealer)
    {
    }

    public void PlayBusDoors(AudioSource source, bool areDoorsOpen)
    {
    }

    public void PlayMinigun(AudioSource source)
    {
    }

    public void Star()
    {
    }

    public void DoLoot()
    {
    }

    public void PlayBattleLose()
    {
    }

    public void PVPStarWithoutWin()
    {
    }
}
