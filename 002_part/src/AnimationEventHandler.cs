using UnityEngine;

/// <summary>
/// Raises AnimationEvent where its object's clips put their event: once the clip its animator
/// plays has played through, once each time the object is enabled.
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
    private Animator animator;
    private bool raised;

    public delegate void AnimationEventDelegate();

    public AnimationEventDelegate AnimationEvent = delegate { };

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        raised = false;
    }

    private void Update()
    {
        if (!raised && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            raised = true;
            AnimationEvent();
        }
    }
}
