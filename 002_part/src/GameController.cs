/*
 * Runs one battle scene from set-up to result. Awake builds the per-battle helpers and the two
 * Team records. Start reads the static Settings, sets the bases' health and the resources, and
 * then either places both PvP decks or starts the campaign's spawners, Bill, unit buttons, waves
 * and optional van. Update watches the bases, and in PvP the unit counts, until one side loses.
 * EndBattle then stops both sides and sends the result to mission storage, the weekly event or the
 * PvP menus, and LeaveFor loads the map or this battle again with the same Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle scene's controller: it sets the two sides up for the mission (the player's is the
/// left team: the bus, its door spawner, Bill and the resources; the enemy's the right team: the
/// waves and their base) and decides the outcome from the bases' health.
/// </summary>
public class GameController : SceneController
{
    [SerializeField] private BattleEffects battleEffects;
    [SerializeField] private CameraController cameraController;
    [SerializeField] private Transform effectsParent;
    [SerializeField] private BattleBus battleBus;
    [SerializeField] private WaterManager waterManager;
    [SerializeField] private HumanSpawner humanSpawner;
    [SerializeField] private ZombieSpawner zombieSpawner;
    [SerializeField] private BaseBehaviour humanBase;
    [SerializeField] private BaseBehaviour zombieBase;
    [SerializeField] private BattleUnit billUnit;
    [SerializeField] private SkeletonSpawner skeletonSpawner;
    [SerializeField] private UnitButton unitButtonPrefab;
    [SerializeField] private Transform unitButtonsParent;
    [SerializeField] private AoeStorage_Templates aoeTemplates;
    [SerializeField] private BackgroundManager backgroundManager;
    [SerializeField] private Explosions explosions;
    [SerializeField] private Generator generatorPrefab;
    [SerializeField] private Turret turretPrefab;
    [SerializeField] private HolderActionDrops holderActionDrops;
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private Van van;

    /// <summary>
    /// Backs IsBattlePaused; it is changed through the setter so that Time.timeScale stays in step
    /// with it.
    /// </summary>
    private bool isBattlePaused;

    /// <summary>
    /// What the battle is played for, set before the battle scene loads.
    /// </summary>
    public static BattleSettings Settings { get; set; } = new BattleSettings();

    public static GameController Instance { get; private set; }

    public BuffActionsManager BuffActionsManager { get; private set; }

    public event Action BattleEnded = delegate { };

    public Team LeftTeam { get; private set; }
    public Team RightTeam { get; private set; }
    public BattleStateEnum BattleState { get; set; }
    public UnitRegister UnitRegister { get; private set; }
    public FireZonesTracker FireZonesTracker { get; private set; }
    public FireManager FireManager { get; private set; }
    public FreezeManager FreezeManager { get; private set; }
    public CooldownManager CooldownManager { get; private set; }
    public BattleLoot BattleLoot { get; private set; }

    /// <summary>
    /// Set once the battle is being left, for the map or a retry.
    /// </summary>
    public bool ExitProcessStarted { get; private set; }

    /// <summary>
    /// A paused battle stands still: the game's time stops.
    /// </summary>
    public bool IsBattlePaused
    {
        get { return isBattlePaused; }
        set
        {
            isBattlePaused = value;
            // Time.timeScale is global, so a pause also stops the scaled Time.time clocks that
            // FireManager and FreezeManager use for burns and freezes.
            Time.timeScale = value ? 0f : 1f;
        }
    }

    public MenuManager MenuManager
    {
        get { return menuManager; }
    }

    public BattleEffects BattleEffects
    {
        get { return battleEffects; }
    }

    public CameraController CameraController
    {
        get { return cameraController; }
    }

    public Transform EffectsParent
    {
        get { return effectsParent; }
    }

    public ZombieSpawner ZombieSpawner
    {
        get { return zombieSpawner; }
    }

    public BaseBehaviour HumanBase
    {
        get { return humanBase; }
    }

    public BaseBehaviour ZombieBase
    {
        get { return zombieBase; }
    }

    public AoeStorage_Templates AoeTemplates
    {
        get { return aoeTemplates; }
    }

    public BackgroundManager BackgroundManager
    {
        get { return backgroundManager; }
    }

    public Explosions Explosions
    {
        get { return explosions; }
    }

    public Generator GeneratorPrefab
    {
        get { return generatorPrefab; }
    }

    public Turret TurretPrefab
    {
        get { return turretPrefab; }
    }

    public HolderActionDrops HolderActionDrops
    {
        get { return holderActionDrops; }
    }

    public enum Mode
    {
        None = 0,
        Campaign,
        PvP
    }

    public enum BattleStateEnum
    {
        None = 0,
        Battle,
        LeftTeamWon,
        RightTeamWon
    }

    protected override void Awake()
    {
        // Unity runs the Awake of every object in the loaded scene before any Start, so the
        // registers, trackers and teams made here exist when those objects start.
        base.Awake();
        Instance = this;
        UnitRegister = new UnitRegister();
        FireZonesTracker = new FireZonesTracker();
        BuffActionsManager = new BuffActionsManager();
        // Added as components so that Unity calls their Update each frame; they are destroyed
        // along with this object.
        FireManager = gameObject.AddComponent<FireManager>();
        FreezeManager = gameObject.AddComponent<FreezeManager>();
        LeftTeam = new Team { Base = humanBase, Spawner = humanSpawner, BattleBus = battleBus, WaterManager = waterManager };
        RightTeam = new Team { Base = zombieBase, Spawner = zombieSpawner };
    }

    /// <summary>
    /// Sets the mission's battle up and starts it.
    /// </summary>
    private void Start()
    {
        MissionInfo mission = Settings.Mission;
        Debug.Log("Battle: mission " + mission.Id);
        Analytics.Instance.BeginEventLevelAchieved(mission.Id);

        // The bus side's base takes its health from the bus's current level, and the enemy base
        // from the mission's HP, truncated to an int.
        humanBase.Init(UnitTeam.Left, BusManager.Instance.GetFeatureValue(BusManager.Feature.Health, BusManager.FeatureSource.BusLevel, BusManager.FeatureLevel.Current));
        zombieBase.Init(UnitTeam.Right, (int)mission.HP);

        aoeTemplates.Load(FireZonesTracker);
        battleBus.Presenter.InitParts();

        BattleParams battleParams = BattleParams.Instance;
        waterManager.Init(battleParams.WaterGainSpeedPer10Seconds, battleParams.StartingManaResource, battleParams.StartingRageResource);
        CooldownManager = new CooldownManager(UnitsManager.Instance.UnitsSelectedForBattle, battleParams.StartingCooldownSkipSeconds);
        BattleLoot = new BattleLoot(mission);

        // The human spawner is set up before the PvP branch because StartPvP spawns the player's
        // deck through it.
        humanSpawner.InitHumanSpawner(UnitTeam.Left, battleBus, waterManager);
        // A PvP battle returns here, with no door spawning, Bill, unit buttons, waves, skeletons
        // or van; only the two placed decks fight.
        if (Settings.Mode == Mode.PvP)
        {
            StartPvP();
            return;
        }
        humanSpawner.Activate();

        billUnit.gameObject.AddComponent<BillBehaviour>().InitBill(UnitTeam.Left, CreatureTemplate.CreatureType.h_bill, billUnit, battleBus, waterManager);

        // One battle button for each unit the player picked for this battle.
        foreach (var unit in UnitsManager.Instance.UnitsSelectedForBattle)
        {
            UnitButton button = Instantiate(unitButtonPrefab, unitButtonsParent, false);
            button.Init(unit, UnitButton.ButtonType.Battle, UnitButton.BackgroundType.Light, null, true);
        }

        // The spawner is initialised, then given the mission's waves and its opening wave, before
        // timed spawning begins.
        zombieSpawner.InitZombieSpawner(UnitTeam.Right, zombieSpawner.transform, false);
        zombieSpawner.InitMissionWaves(mission);
        zombieSpawner.SpawnStartWave(mission.ZombieStartWave);
        zombieSpawner.BeginSpawn();

        if (!string.IsNullOrEmpty(mission.SpawnUnderTheRoad))
        {
            skeletonSpawner.Init(mission.SpawnUnderTheRoad);
        }

        ExtraCarsManager.Instance.Init();
        // The van appears only when the mission names an extra car; whether it starts opened comes
        // from the saved mission data for that car.
        if (!string.IsNullOrEmpty(mission.ExtraCarInfo.Name))
        {
            van.transform.position = mission.ExtraCarInfo.Position;
            van.gameObject.SetActive(true);
            van.Init(MissionsStorage.Instance.IsExtraCarOpened(mission.Id, mission.ExtraCarInfo.Name), mission);
        }

        // Update's win checks run only while this is Battle; a PvP start sets it in StartPvP
        // instead.
        BattleState = BattleStateEnum.Battle;
    }

    /// <summary>
    /// A PvP battle: the player's deck and the rival's stand on their cells of the field and fight
    /// from the gong.
    /// </summary>
    private void StartPvP()
    {
        PVPBattleSettings pvp = Settings.PVPSettings;
        zombieSpawner.InitZombieSpawner(UnitTeam.Right, zombieSpawner.transform, false);
        // Cells are placed relative to the midpoint between the bases: bases at x -20 and 30 give
        // centerX 5, so a cell at x -3 spawns at x 2, while its z is used as is.
        float centerX = (humanBase.transform.position.x + zombieBase.transform.position.x) / 2f;
        foreach (PVPUnit unit in pvp.CurrentPlayerDeck)
        {
            Vector3 pos = PVPManager.Instance.GetUnitPosition(unit.Position, UnitTeam.Left);
            humanSpawner.SpawnUnit(unit.CreatureType, centerX + pos.x, pos.z, Spawner.TeamToDir(UnitTeam.Left), Colors.DefaultUnitColor);
        }
        foreach (PVPUnit unit in pvp.CurrentEnemy.Deck)
        {
            Vector3 pos = PVPManager.Instance.GetUnitPosition(unit.Position, UnitTeam.Right);
            zombieSpawner.SpawnUnit(unit.CreatureType, centerX + pos.x, pos.z, Spawner.TeamToDir(UnitTeam.Right), Colors.DefaultUnitColor);
        }
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PVPStartGong());
        BattleState = BattleStateEnum.Battle;
    }

    private bool HasUnits(UnitTeam team)
    {
        // Counts only living units of the team that are not bases, read from the shared
        // UnitRegister.
        return UnitRegister.Units.Any(u => u.Team == team && u.Type != UnitType.Base && !u.IsDead);
    }

    /// <summary>
    /// The side whose base falls loses; in PvP also the side with no units left.
    /// </summary>
    private void Update()
    {
        // EndBattle changes BattleState, so the result is decided only once.
        if (BattleState != BattleStateEnum.Battle)
        {
            return;
        }
        // Checks run in this order, so ties go to the right team: in PvP an empty left side is
        // tested before an empty right side, and a fallen human base before a fallen zombie base.
        if (Settings.Mode == Mode.PvP && !HasUnits(UnitTeam.Left))
        {
            EndBattle(BattleStateEnum.RightTeamWon);
        }
        else if (Settings.Mode == Mode.PvP && !HasUnits(UnitTeam.Right))
        {
            EndBattle(BattleStateEnum.LeftTeamWon);
        }
        else if (humanBase.IsDead)
        {
            EndBattle(BattleStateEnum.RightTeamWon);
        }
        else if (zombieBase.IsDead)
        {
            EndBattle(BattleStateEnum.LeftTeamWon);
        }
    }

    private void EndBattle(BattleStateEnum result)
    {
        BattleState = result;
        // Both sides stop spawning and the water resource stops before BattleEnded is raised and
        // the result is handled.
        humanSpawner.Stop();
        zombieSpawner.Stop();
        waterManager.enabled = false;
        Debug.Log("Battle ended: " + result);
        BattleEnded();

        if (Settings.Mode == Mode.PvP)
        {
            EndPvP(result);
            return;
        }
        // Modes other than PvP and Campaign end here, with nothing saved or shown.
        if (Settings.Mode != Mode.Campaign)
        {
            return;
        }
        MissionInfo mission = Settings.Mission;
        if (mission.IsEvent)
        {
            // Success and failure share one handler, so the player returns to the map whether or
            // not the kill count was posted.
            WeeklyEventManager.Instance.ResultsSuccessfullySent += OnEventResultsPosted;
            WeeklyEventManager.Instance.ResultsSendFail += OnEventResultsPosted;
            WeeklyEventManager.Instance.SendEventBattleResults(menuManager.ZombiesCounter.ZombiesKilled);
            return;
        }
        // The bus's remaining health as a whole percent, truncated, so 73.9 becomes 73.
        int busHP = (int)humanBase.HealthPoints.CurrentInPercent;
        if (result == BattleStateEnum.LeftTeamWon)
        {
            // A win records the stars earned for that health and shows the victory menu; a loss
            // records the attempt and returns straight to the map.
            MissionsStorage.Instance.AddMissionWin(mission.Id, MissionsStorage.Instance.GetStarCountForBusHP(humanBase.HealthPoints, mission), busHP);
            menuManager.Present<VictoryMenu>(m => m.Init());
        }
        else
        {
            MissionsStorage.Instance.AddMissionLoss(mission.Id, busHP);
            ExitFromBattle();
        }
    }

    /// <summary>
    /// The event battle's kills posted (or the post failed): back to the map, which shows the event's menu.
    /// </summary>
    private void OnEventResultsPosted()
    {
        // Both handlers are removed so that a later post from another battle cannot run this one
        // again.
        WeeklyEventManager.Instance.ResultsSuccessfullySent -= OnEventResultsPosted;
        WeeklyEventManager.Instance.ResultsSendFail -= OnEventResultsPosted;
        MapLoader.RequestMenu(MapLoader.RequestedMenu.LeaderboardMenu);
        ExitFromBattle();
    }

    /// <summary>
    /// EndPVPBattleMenu shows the result: a user fight's, or a room fight's rivals defeated. A room
    /// fight won goes on against the next rival not yet defeated, in the battle scene loaded again.
    /// </summary>
    private void EndPvP(BattleStateEnum result)
    {
        PVPBattleSettings pvp = Settings.PVPSettings;
        // A user fight always ends in its menu, won or lost.
        if (pvp.CurrentMode == PVPBattleSettings.BattleMode.User)
        {
            menuManager.Present<EndPVPBattleMenu>(m => m.UserFightInit(result, pvp.CurrentLeague));
            return;
        }
        if (result == BattleStateEnum.LeftTeamWon)
        {
            pvp.WonBattles.Add(pvp.CurrentEnemy);
            pvp.NewDefeatedUserIds.Add(pvp.CurrentEnemy.UserId);
            // Only rivals after the current one are searched. With four rivals, current number 1
            // and rival 2 already defeated, next is 3. When the current rival is the last, the
            // search starts at the list's end and gives -1.
            int next = pvp.Enemies.FindIndex(pvp.CurrentBattleNumber + 1, e => !e.Defeated);
            if (next != -1)
            {
                pvp.CurrentBattleNumber = next;
                // Settings is static, so the updated battle number survives the scene reload and
                // the next battle faces that rival.
                RetryBattle();
                return;
            }
        }
        // Reached on a loss, or on a win with no undefeated rival left after the current one.
        List<string> oldDefeated = pvp.Enemies.Where(e => e.Defeated).Select(e => e.UserId).ToList();
        // True only on a win, which at this point means no rival remains to fight.
        bool lastRivalDefeated = result == BattleStateEnum.LeftTeamWon;
        menuManager.Present<EndPVPBattleMenu>(m => m.RoomFightInit(oldDefeated, pvp.NewDefeatedUserIds, lastRivalDefeated, pvp.CurrentLeague));
    }

    /// <summary>
    /// Leaves the battle for the map.
    /// </summary>
    public void ExitFromBattle()
    {
        LeaveFor("Map", false);
    }

    /// <summary>
    /// Plays the battle again with the same settings.
    /// </summary>
    public void RetryBattle()
    {
        LeaveFor("Battle", true);
    }

    private void LeaveFor(string scene, bool allowReload)
    {
        ExitProcessStarted = true;
        // Unpausing sets Time.timeScale back to 1, which would otherwise carry into the loaded
        // scene because it is global.
        IsBattlePaused = false;
        // allowReload is true only for a retry, which loads the scene that is already open.
        SceneSwitcher.Instance.LoadScene(scene, null, allowReload);
    }

    private void OnDestroy()
    {
        // Cleared so that Instance no longer points at this controller once it is destroyed.
        Instance = null;
    }

    public Team GetTeam(UnitTeam team)
    {
        // Any team other than Left gives RightTeam.
        return team == UnitTeam.Left ? LeftTeam : RightTeam;
    }

    /// <summary>
    /// Held in a static property, these settings outlive the scene load that starts the battle.
    /// </summary>
    public class BattleSettings
    {
        public MissionInfo Mission { get; set; }
        public Mode Mode { get; set; }
        public PVPBattleSettings PVPSettings { get; set; }
    }

    public class Team
    {
        /// <summary>
        /// The unit the side defends; the battle ends when its health is gone.
        /// </summary>
        public BaseBehaviour Base { get; set; }
        public Spawner Spawner { get; set; }
        public BattleBus BattleBus { get; set; }
        public WaterManager WaterManager { get; set; }
    }
}
