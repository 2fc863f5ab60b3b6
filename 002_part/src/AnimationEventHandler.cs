using UnityEngine;

/// <summary>
/// Raises AnimationEvent where its object's clips put their event: once the clip its animator
/// plays has played through (eventState's clip when one is named), once each time the object is
/// enabled.
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
    [SerializeField] private string eventState;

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
        var state = animator.GetCurrentAnimatorStateInfo(0);
        if (!raised && state.normalizedTime >= 1f && (string.IsNullOrEmpty(eventState) || state.IsName(eventState)))
        {
            raised = true;
            AnimationEvent();
        }
    }
}
