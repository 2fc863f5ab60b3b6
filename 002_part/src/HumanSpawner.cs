/*
 * Spawns the player's units from the battle bus door and places the player's field items, paying
 * for both through WaterManager. Units bought with SpawnFromDoorAndPay are paid for at once, then
 * wait in the door queue from CarsDoorSpawner until the bus door's animation event releases them.
 * Field items go through PickAction and PlaceAction, which check cooldown and cost, restart the
 * cooldown and create the item at the tapped point. Instance holds the live spawner between Awake
 * and OnDestroy.
 */
using UnityEngine;

public class HumanSpawner : CarsDoorSpawner<BattleBus>
{
    [SerializeField]
	private AudioSource doorAudioSource;


    public static HumanSpawner Instance { get; private set; }

    public override float XPosUnderShooterFire
    {
        get
        {
            // The player side's shooter line is 156 units to the +X side of this spawner.
            return transform.position.x + 156f;
        }
    }

    public WaterManager WaterManager { get; private set; }

    private CreatureTemplate.CreatureType pickedAction;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void InitHumanSpawner(UnitTeam team, BattleBus bus, WaterManager waterManager)
    {
        WaterManager = waterManager;
        InitDoorSpawner(team, bus);
    }

    protected override void StartStateControlCoroutine()
    {
        StartCoroutine(CoMain());
    }

    protected override void SubscribeOnDoorAnimationEvent()
    {
        CarController.Door.OnAnimationEvent += DoorEvent;
    }

    private void DoorEvent(RepaintableAnimation door)
    {
        SoundManager.Instance.TryPlayOn((SoundsBattle m) => { m.PlayBusDoors(doorAudioSource, false); });
        DoorTriggered();
    }

    protected override bool IsDoorClipEnded()
    {
        return CarController.Door.Ended;
    }

    protected override void PlayDoorAnimator()
    {
        CarController.Door.Restart();
        // The door sound plays with true when the animation starts, and with false at the
        // animation event in DoorEvent.
        SoundManager.Instance.TryPlayOn((SoundsBattle m) => { m.PlayBusDoors(doorAudioSource, true); });
    }

    protected override void ResetDoorAnimator()
    {
        CarController.Door.Reset();
    }

    protected override Vector2 GetDoorSpawnXZ()
    {
        int dir = GetLookDirection();
        const float underWheelDist = 13f;
        const float maxDist = 30f;

        // Spawn X is picked within 30 units, starting 13 units behind the door in the look
        // direction. A Left team (dir 1) with the door at x 200 gets x between 187 and 217. Z is
        // always between 52 and 64.
        float cx = CarController.Door.transform.position.x - underWheelDist * dir;
        float x = Random.Range(cx, cx + maxDist * dir);
        float z = Random.Range(52f, 64f);

        return new Vector2(x, z);
    }

    private void SpendResources(CreatureTemplate.CreatureType unitId)
    {
        WaterManager.SpendResources(UnitsManager.Instance.GetUnitCost(unitId));
    }

    public void SpawnFromDoorAndPay(CreatureTemplate.CreatureType unitId)
    {
        SpendResources(unitId);
        AutoSpawn(unitId);
    }

    /// <summary>
    /// The unit's cooldown is over and its cost can be paid.
    /// </summary>
    public bool CanSend(CreatureTemplate.CreatureType unitId)
    {
        return GameController.Instance.CooldownManager.IsCooldownOver(unitId) && WaterManager.HasResources(UnitsManager.Instance.GetUnitCost(unitId));
    }

    /// <summary>
    /// An item's button picks the item; the player's next tap on the field places it (PlaceAction).
    /// </summary>
    public void PickAction(CreatureTemplate.CreatureType unitId)
    {
        pickedAction = unitId;
    }

    /// <summary>
    /// The player's tap on the field at pos: the picked item is placed there if it can still be
    /// sent, and the pick is dropped.
    /// </summary>
    public void PlaceAction(Vector3 pos)
    {
        var unitId = pickedAction;
        pickedAction = CreatureTemplate.CreatureType.None;
        if (unitId == CreatureTemplate.CreatureType.None || !CanSend(unitId))
        {
            return;
        }
        GameController.Instance.CooldownManager.UpdateLastCallTime(unitId);
        SpawnAction(unitId, pos);
    }

    public void SpawnAction(CreatureTemplate.CreatureType unitId, Vector3 pos)
    {
        // SpawnAction pays but does not check CanSend itself; PlaceAction does that check before
        // calling it.
        SpendResources(unitId);
        var unitIdString = unitId.ToString();
        if (unitId == CreatureTemplate.CreatureType.item_generator)
        {
            // The generator and the turret are built from their own prefabs and always set to the
            // Left team.
            var obj = Instantiate(GameController.Instance.GeneratorPrefab, pos, Quaternion.identity);
            obj.Init(UnitTeam.Left);
        }
        else if (unitId == CreatureTemplate.CreatureType.item_turret)
        {
            var obj = Instantiate(GameController.Instance.TurretPrefab, pos, Quaternion.identity);
            obj.Init(UnitTeam.Left);
        }
        else
        {
            // Other items are looked up by their enum name, and the new instance gets that same
            // name.
            var prefab = GameController.Instance.HolderActionDrops.GetPrefab(unitIdString);
            var obj = Instantiate(prefab, pos, Quaternion.identity);
            obj.name = unitIdString;
        }
    }
}
