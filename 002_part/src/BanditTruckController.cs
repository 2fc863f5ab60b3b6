using System;
using UnityEngine;

/// <summary>
/// The bandits' truck: its door animation lets the bandits out, one at the door's animation event.
/// </summary>
public class BanditTruckController : CommonCar
{
    private static readonly int HashDoorOpen = Animator.StringToHash("doorOpen");
    private static readonly int HashDoorClosed = Animator.StringToHash("doorClosed");

    private const float DoorEventTime = 0.5f;

    [SerializeField] private Animator doorAnimator;
    [SerializeField] private Transform door;
    [SerializeField] private Transform noJumpLayer;
    [SerializeField] private Transform backLayer;
    [SerializeField] private Transform middleLayer;
    [SerializeField] private Transform frontLayer;
    [SerializeField] private Transform layersHolder;
    [SerializeField] private float safeHalfWidthZ = 20f;

    private bool doorEventPending;

    public event Action DoorTrigger = delegate { };

    public Animator DoorAnimator
    {
        get { return doorAnimator; }
    }

    public CarLayersEffects LayerEffects { get; private set; }

    private void Awake()
    {
        LayerEffects = new CarLayersEffects(noJumpLayer, backLayer, middleLayer, frontLayer, layersHolder);
    }

    private void OnDestroy()
    {
        LayerEffects.Kill();
    }

    public void PlayDoorAnimation()
    {
        doorAnimator.Play(HashDoorOpen, 0, 0f);
        doorEventPending = true;
    }

    public void ResetDoorAnimation()
    {
        doorAnimator.Play(HashDoorClosed, 0, 0f);
        doorEventPending = false;
    }

    /// <summary>
    /// Units leave at the door, a little up or down the road.
    /// </summary>
    public Vector2 GetDoorXZ()
    {
        Vector3 pos = door.position;
        return new Vector2(pos.x, pos.z + UnityEngine.Random.Range(-safeHalfWidthZ, safeHalfWidthZ));
    }

    /// <summary>
    /// The highest z a unit can stand at beside the truck without standing in it.
    /// </summary>
    public float GetSafePositionZ()
    {
        return transform.position.z - safeHalfWidthZ;
    }

    private void Update()
    {
        if (doorEventPending && doorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= DoorEventTime)
        {
            doorEventPending = false;
            DoorTrigger();
        }
    }
}
