/*
 * Hashes each animation state name once, when the class is first used, with Animator.StringToHash,
 * so units look states up by int instead of by string. CommonUnitBehaviour passes these to
 * BattleUnit.GetClip, and the int it gets back goes to PlayClip. A clip of 0 counts as absent, as
 * HaveIdle shows.
 */
using UnityEngine;

/// <summary>
/// The animation states of the units' and the sync indicator's animators, by name hash.
/// </summary>
public static class ClipData
{
    /// <summary>
    /// Each string must match the animator state's name exactly, case included, or the hash finds
    /// no state.
    /// </summary>
    public static readonly int HashSpawn = Animator.StringToHash("spawn");
    public static readonly int HashIdle = Animator.StringToHash("idle");
    public static readonly int HashMove = Animator.StringToHash("move");
    public static readonly int HashMelee = Animator.StringToHash("melee");
    /// <summary>
    /// Melee and meleeCritical are the two that CommonUnitBehaviour resolves itself, in
    /// InitAnimationClips.
    /// </summary>
    public static readonly int HashMeleeCritical = Animator.StringToHash("meleeCritical");
    public static readonly int HashMeleeLoopStart = Animator.StringToHash("meleeLoopStart");
    public static readonly int HashMeleeLoop = Animator.StringToHash("meleeLoop");
    public static readonly int HashFire = Animator.StringToHash("fire");
    public static readonly int HashFireNear = Animator.StringToHash("fireNear");
    public static readonly int HashReload = Animator.StringToHash("reload");
    /// <summary>
    /// When a death state resolves to clip 0, CoDie destroys the body without waiting for a clip to
    /// play.
    /// </summary>
    public static readonly int HashDeath = Animator.StringToHash("death");
    public static readonly int HashUnderBusDeath = Animator.StringToHash("underBusDeath");
    public static readonly int HashSpecial = Animator.StringToHash("special");
    public static readonly int HashWhite = Animator.StringToHash("white");
    public static readonly int HashGreen = Animator.StringToHash("green");
    public static readonly int HashOk = Animator.StringToHash("ok");
    public static readonly int HashFailed = Animator.StringToHash("failed");
    public static readonly int HashAppearDefault = Animator.StringToHash("appearDefault");
    public static readonly int HashAppearMinigun = Animator.StringToHash("appearMinigun");
    public static readonly int HashDisappearDefault = Animator.StringToHash("disappearDefault");
    public static readonly int HashDisappearMinigun = Animator.StringToHash("disappearMinigun");
    public static readonly int HashFireManual = Animator.StringToHash("fireManual");
    public static readonly int HashFireDefault = Animator.StringToHash("fireDefault");
    public static readonly int HashFireMinigun = Animator.StringToHash("fireMinigun");
}
