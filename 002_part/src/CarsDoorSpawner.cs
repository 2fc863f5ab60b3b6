/*
 * Queues units and releases them one per door cycle of a vehicle. While the door is active and the
 * queue is not empty, a fixed-step coroutine plays the door animation and waits for the clip to
 * end. The subclass's animation event calls DoorTriggered, which takes one unit off the queue and
 * spawns it at the door. InitDoorSpawner must run first, because it creates the queue that the
 * coroutine and the door callbacks read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CarsDoorSpawner<CarControllerClass> : Spawner where CarControllerClass : CommonCar 
{
    public CarControllerClass CarController { get; private set; }

    protected Queue<CreatureTemplate.CreatureType> SpawnQueue { get; private set; }

    public bool DoorActive { get; protected set; }


    public void InitDoorSpawner(UnitTeam team, CarControllerClass carController)
    {
        Init(team);
        CarController = carController;
        SpawnQueue = new Queue<CreatureTemplate.CreatureType>();
        DoorActive = false;
        StartCoroutine(SpawningFromDoorQueue());
        StartStateControlCoroutine();
        SubscribeOnDoorAnimationEvent();
    }

    private IEnumerator SpawningFromDoorQueue()
    {
        while (true)
        {
            while (!DoorActive || SpawnQueue.Count < 1)
            {
                yield return WaitFor.FixedUpdate;
            }

            PlayDoorAnimator();

            do
            {
                yield return WaitFor.FixedUpdate;
            } while (!IsDoorClipEnded());
        }
    }

    protected abstract void ResetDoorAnimator();

    protected abstract void PlayDoorAnimator();

    protected abstract bool IsDoorClipEnded();
	protected abstract void SubscribeOnDoorAnimationEvent();
	protected abstract void StartStateControlCoroutine();
	protected abstract Vector2 GetDoorSpawnXZ();

	public override void Restart()
    {
        // Stop empties the queue before the base sets the state to Starting, so units queued
        // before a restart are dropped.
        Stop();
        base.Restart();
    }

    public override void Stop()
    {
        base.Stop();
        SpawnQueue.Clear();
    }

    protected void DoorTriggered()
    {
        // A door event while the door is locked or the queue is empty spawns nothing.
        if (DoorActive && SpawnQueue.Count > 0)
        {
            var unit = SpawnQueue.Dequeue();
			SpawnFromDoor(unit);
        }
    }

    protected virtual void SpawnFromDoor(CreatureTemplate.CreatureType unit)
    {
        var doorXZ = GetDoorSpawnXZ();

        SpawnUnit(unit, doorXZ.x, doorXZ.y, GetLookDirection(), Colors.DefaultUnitColor);
    }

    protected int GetLookDirection()
    {
        // The Left team looks toward +X (1); Right and Neutral look toward -X (-1).
        return Team == UnitTeam.Left ? 1 : -1;
    }

    public void Activate()
    {
        if (DoorActive)
        {
            Debug.LogWarning("DoorSpawner already activated");
            return;
        }
        DoorActive = true;
    }

    public virtual void LockDoorNow()
    {
        DoorActive = false;
    }

	public override void AutoSpawn(CreatureTemplate.CreatureType unit, bool fromFinalWave = false)
	{
		SpawnQueue.Enqueue(unit);
	}
}
