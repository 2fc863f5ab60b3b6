using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy's spawner: the mission's waves come out at its point, each unit on a random lane of
/// the road; units can also rise from under the road anywhere between the bases.
/// </summary>
public class ZombieSpawner : Spawner
{
    private const float RoadMinZ = 10f;
    private const float RoadMaxZ = 90f;
    private const float StartWaveStepX = 30f;

    private Transform spawnPoint;

    /// <summary>
    /// With a bandit truck, units keep clear of the truck (see BanditSpawner).
    /// </summary>
    protected bool DynamicMaxSpotsBeforeTruck { get; private set; }

    public override float XPosUnderShooterFire
    {
        get { return spawnPoint.position.x; }
    }

    public void InitZombieSpawner(UnitTeam team, Transform spawnPoint, bool dynamicMaxSpotsBeforeTruck)
    {
        Init(team);
        this.spawnPoint = spawnPoint;
        DynamicMaxSpotsBeforeTruck = dynamicMaxSpotsBeforeTruck;
    }

    /// <summary>
    /// The mission's main and final waves.
    /// </summary>
    public void InitMissionWaves(MissionInfo mission)
    {
        InitWaves(mission.ZombieMainWave, mission.MissionTimeSeconds, mission.ZombieFinalWave);
    }

    /// <summary>
    /// The start wave's creatures stand on the road at once, one behind another from the spawner.
    /// </summary>
    public void SpawnStartWave(string startWave)
    {
        List<DeckItem> items = ParseDeckFromString(startWave);
        if (items == null)
        {
            return;
        }
        int dir = TeamToDir(Team);
        int i = 0;
        foreach (var item in items)
        {
            if (item.Type == DeckItem.ItemType.Creature)
            {
                RequestSpawn(item.CreatureType, spawnPoint.position.x + dir * StartWaveStepX * i, RandomRoadZ(), dir, Colors.DefaultUnitColor, fromStartWave: true);
                i++;
            }
        }
    }

    /// <summary>
    /// A sand storm's wave: its creatures come out at the spawner's point, its delays are waited.
    /// </summary>
    public IEnumerator CoSandWave(string wave)
    {
        foreach (var item in ParseDeckFromString(wave))
        {
            if (item.Type == DeckItem.ItemType.Delay)
            {
                yield return new WaitForSeconds(item.DelaySec);
            }
            else
            {
                AutoSpawn(item.CreatureType);
            }
        }
    }

    /// <summary>
    /// Starts the wave loop.
    /// </summary>
    public void BeginSpawn()
    {
        StartCoroutine(CoMain());
        Restart();
    }

    public override void AutoSpawn(CreatureTemplate.CreatureType type, bool fromFinalWave = false)
    {
        RequestSpawn(type, spawnPoint.position.x, RandomRoadZ(), TeamToDir(Team), Colors.DefaultUnitColor, fromFinalWave: fromFinalWave);
    }

    /// <summary>
    /// The unit rises from under the road at a random point between the player's base and this
    /// spawner.
    /// </summary>
    public void SpawnFromRoad(CreatureTemplate.CreatureType type)
    {
        float from = GameController.Instance.LeftTeam.Spawner.XPosUnderShooterFire;
        float x = Random.Range(from, spawnPoint.position.x);
        RequestSpawn(type, x, RandomRoadZ(), TeamToDir(Team), Colors.DefaultUnitColor, CommonUnitBehaviour.ResurrectType.Corpse);
    }

    /// <summary>
    /// The unit rises from under the road at the given point.
    /// </summary>
    public void SpawnUnitOnRoad(CreatureTemplate.CreatureType type, float x, float z)
    {
        RequestSpawn(type, x, z, TeamToDir(Team), Colors.DefaultUnitColor, CommonUnitBehaviour.ResurrectType.Corpse);
    }

    /// <summary>
    /// Every enemy killed can bring the player Rage; the event's battle counts them.
    /// </summary>
    protected virtual void RequestSpawn(CreatureTemplate.CreatureType visualType, float startXPos, float posZ, int spawnLookDirectionX,
        Color overrideColor, CommonUnitBehaviour.ResurrectType resurrectType = CommonUnitBehaviour.ResurrectType.None, int resurrectCounter = 0, bool fromStartWave = false, bool fromFinalWave = false)
    {
        var unit = SpawnUnit(visualType, startXPos, posZ, spawnLookDirectionX, overrideColor, resurrectType, resurrectCounter, fromStartWave, fromFinalWave);
        if (unit != null)
        {
            unit.Died += u => GameController.Instance.LeftTeam.WaterManager.EnemyKilled();
            if (GameController.Settings.Mission.IsEvent)
            {
                unit.Died += u => GameController.Instance.MenuManager.ZombiesCounter.ZombiesKilled++;
            }
        }
    }

    private static float RandomRoadZ()
    {
        return Random.Range(RoadMinZ, RoadMaxZ);
    }
}
