/*
 * Plays common interface sounds such as button taps, menu shows and reward effects, each on a
 * fixed source through the SoundManager singleton. It also exposes its loot and GUI sources, which
 * other sound components reach through the manager's TryPlayOn, so their clips share these
 * sources.
 */
using UnityEngine;

public class SoundsCommon : MonoBehaviour
{
    [SerializeField] AudioClip soundButtonTap;
    [SerializeField] AudioClip soundMenuShow;
    [SerializeField] AudioClip soundRewardExplosion;
    [SerializeField] AudioClip soundRewardGained;
    [SerializeField] AudioClip soundRewardCounting;
    [SerializeField] AudioClip soundTestBZZ;

    [SerializeField] AudioSource sourceLoot;
    [SerializeField] AudioSource sourceShowMenu;
    [SerializeField] AudioSource sourceGuiAddit;
    [SerializeField] AudioSource sourceRewardCounting;
    [SerializeField] AudioSource sourceTest;

    SoundManager Manager { get { return SoundManager.Instance; } }

    public AudioSource SourceLoot { get { return sourceLoot; } }
    public AudioSource SourceGuiAddit { get { return sourceGuiAddit; } }

    public void ButtonTap()
    {
        // Button taps use the loot source, the same one SoundsBattle uses for its loot and
        // battle-lose sounds.
        Manager.PlaySound(sourceLoot, soundButtonTap);
    }
    public void MenuShow()
    {
        Manager.PlaySound(sourceShowMenu, soundMenuShow);
    }
    public void RewardExplosion()
    {
        Manager.PlaySound(sourceGuiAddit, soundRewardExplosion);
    }
    public void RewardGained()
    {
        Manager.PlaySound(sourceGuiAddit, soundRewardGained);
    }
    public void PlayRewardMenuCounting()
    {
        Manager.PlaySound(sourceRewardCounting, soundRewardCounting);
    }
    public void PlayTestBZZ()
    {
        Manager.PlaySound(sourceTest, soundTestBZZ);
    }
}
