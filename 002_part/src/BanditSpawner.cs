/*
 * Splits a bandit truck's deck between the truck door and the road. Bandit cards are queued at the
 * door through BanditTruckSpawner, and other creatures take the ZombieSpawner path with their Z
 * capped at the truck's safe Z. The spawner starts frozen on its first card with the door locked.
 * ActivateSpawner releases both, and every wave restart freezes and locks them again, so each pass
 * through the deck waits for another ActivateSpawner call.
 */
using UnityEngine;

public class BanditSpawner : ZombieSpawner
{
    [SerializeField]
    private BanditTruckSpawner truckSpawner;


    /// <summary>
    /// The spawn line lies this far behind the door spawner's X: a door spawner at x 500 gives 380.
    /// </summary>
    private const float DistanceBetweenBumperAndSpawner = 120f;


    private BanditTruckController Truck { get; set; }

    public void InitBanditSpawner(UnitTeam team, BanditTruckController truck)
    {
        truckSpawner.InitDoorSpawner(team, truck);
        InitZombieSpawner(team, transform, dynamicMaxSpotsBeforeTruck: true);
        Truck = truck;
        FreezeOnFirstCard = true;
        BeginSpawn();
        DeactivateSpawner();

        WaveRestarting += OnWaveRestarting;
    }

    public override float XPosUnderShooterFire
    {
        get
        {
            return truckSpawner.XPosUnderShooterFire - DistanceBetweenBumperAndSpawner;
        }
    }

    protected override void RequestSpawn(CreatureTemplate.CreatureType visualType, float startXPos, float posZ, int spawnLookDirectionX,
		Color overrideColor, CommonUnitBehaviour.ResurrectType resurrectType = CommonUnitBehaviour.ResurrectType.None, int resurrectCounter = 0, bool fromStartWave = false, bool fromFinalWave = false)
    {
        if (UnitsManager.IsBandit(visualType))
        {
            truckSpawner.AutoSpawn(visualType);
        }
        else
        {
            // A requested Z above the truck's safe Z is lowered to it: 55 with a safe Z of 40
            // becomes 40.
            var safePositionZ = Truck.GetSafePositionZ();
            if (posZ > safePositionZ)
            {
                posZ = safePositionZ;
            }

            base.RequestSpawn( visualType,  startXPos,  posZ,  spawnLookDirectionX, overrideColor, resurrectType,  resurrectCounter, fromStartWave, fromFinalWave);
        }
    }

    public void ActivateSpawner()
    {
        FreezeOnFirstCard = false;
        if (!truckSpawner.DoorActive)
        {
            truckSpawner.Activate();
        }
    }

    private void OnWaveRestarting()
    {
        DeactivateSpawner();
    }

    public void DeactivateSpawner()
    {
        FreezeOnFirstCard = true;
        truckSpawner.LockDoorNow();
    }

    private void OnDestroy()
    {
        WaveRestarting -= OnWaveRestarting;
    }
}
