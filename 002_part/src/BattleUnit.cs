using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The body of a unit on the battle field: its animator, sprite, sound source and the clips its
/// animator has. A clip's animation event fires at the half of each pass of the clip (a looping
/// clip's on every loop) while its delegate is set.
/// </summary>
public class BattleUnit : MonoBehaviour
{
    private const float EventTime = 0.5f;

    public delegate void AnimationEventDelegate();

    [SerializeField] private Animator animator;
    [SerializeField] private GameObject spriteContainer;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private FearAndRageAnimation fearAnimationPlace;
    [SerializeField] private List<int> clips = new List<int>();

    private int playingClip;
    private int eventClip;
    private AnimationEventDelegate eventDelegate;
    private int eventsFired;

    public Animator Animator { get { return animator; } }
    public GameObject SpriteContainer { get { return spriteContainer; } }
    public AudioSource AudioSource { get { return audioSource; } }
    public FearAndRageAnimation FearAnimationPlace { get { return fearAnimationPlace; } }

    public Vector3 SpriteScale
    {
        get { return spriteContainer.transform.localScale; }
        set { spriteContainer.transform.localScale = value; }
    }

    /// <summary>
    /// The animator plays at the unit's move speed.
    /// </summary>
    public float AnimatorMovePPS { get; set; }

    public bool IsClipEnded
    {
        get { return animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f; }
    }

    /// <summary>
    /// Dresses the body as the unit: false when the config has no such unit to show.
    /// </summary>
    public bool Init(CreatureTemplate.CreatureType visualType, Color overrideColor)
    {
        if (UnitsManager.Instance.GetCreature(UnitsManager.GetRealType(visualType)) == null)
        {
            return false;
        }
        name = visualType.ToString();
        var sprite = animator.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = overrideColor;
        }
        return true;
    }

    /// <summary>
    /// The body shows once its behaviour is on it.
    /// </summary>
    public void BehaviourAdded()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The clip when the animator has it, else 0.
    /// </summary>
    public int GetClip(int hash)
    {
        return clips.Contains(hash) ? hash : 0;
    }

    public void PlayClip(int clip)
    {
        PlayClip(clip, null);
    }

    /// <summary>
    /// Starts the clip from its beginning; onEvent is called by the clip's animation event.
    /// </summary>
    public void PlayClip(int clip, AnimationEventDelegate onEvent)
    {
        playingClip = clip;
        eventClip = clip;
        eventDelegate = onEvent;
        eventsFired = 0;
        animator.Play(clip, -1, 0f);
    }

    public void PlayClipIfNotPlaying(int clip)
    {
        if (playingClip != clip)
        {
            PlayClip(clip);
        }
    }

    public void ClearEventDelegate(int clip)
    {
        if (eventClip == clip)
        {
            eventDelegate = null;
        }
    }

    public void StartMoraleIndication(FearAndRageAnimation.AnimationType type)
    {
        fearAnimationPlace.Play(type);
    }

    public void StopMoraleIndication(FearAndRageAnimation.AnimationType type)
    {
        fearAnimationPlace.Stop(type);
    }

    private void Update()
    {
        if (eventDelegate != null && eventClip == playingClip && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= eventsFired + EventTime)
        {
            eventsFired++;
            eventDelegate();
        }
    }
}
