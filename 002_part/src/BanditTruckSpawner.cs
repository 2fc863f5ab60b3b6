/*
 * Binds the generic door spawner to a bandit truck. The truck's DoorTrigger event plays the door
 * sound and releases one queued unit. The door counts as finished after one full pass of its
 * animator clip, and each door spawn first starts the truck's rolling-touch layer effect.
 */
using UnityEngine;

public class BanditTruckSpawner : CarsDoorSpawner<BanditTruckController>
{
	[SerializeField]
	private AudioSource doorAudioSource;

	public override float XPosUnderShooterFire
	{
		get { return transform.position.x; }
	}

    protected override void StartStateControlCoroutine()
    {
        StartCoroutine(CoMain());
    }

    protected override void SubscribeOnDoorAnimationEvent() 
    {
        CarController.DoorTrigger += DoorEvent;
    }

    private void DoorEvent()
    {
        SoundManager.Instance.TryPlayOn((SoundsBattle m) => { m.PlayBusDoors(doorAudioSource, false); });
        DoorTriggered();
    }

    protected override bool IsDoorClipEnded()
    {
        // normalizedTime reaches 1 once layer 0's current clip has played through once.
        return CarController.DoorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
    }

    protected override void PlayDoorAnimator()
    {
        CarController.PlayDoorAnimation();
    }

    protected override void ResetDoorAnimator()
    {
        CarController.ResetDoorAnimation();
    }

	protected override Vector2 GetDoorSpawnXZ()
	{
		return CarController.GetDoorXZ();
	}

	protected override void SpawnFromDoor(CreatureTemplate.CreatureType unit)
    {
		CarController.LayerEffects.StartRollingTouch();
        base.SpawnFromDoor(unit);
    }
}
