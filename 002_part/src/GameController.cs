using UnityEngine;

/// <summary>
/// The battle scene's controller: the two sides (the player's is the left team) and their bases.
/// </summary>
public class GameController : MonoBehaviour
{
    [SerializeField] private BattleEffects battleEffects;

    /// <summary>
    /// What the battle is played for, set before the battle scene loads.
    /// </summary>
    public static BattleSettings Settings { get; set; } = new BattleSettings();

    public static GameController Instance { get; private set; }

    public Team LeftTeam { get; private set; }
    public Team RightTeam { get; private set; }
    public BattleStateEnum BattleState { get; set; }
    public UnitRegister UnitRegister { get; private set; }
    public FireZonesTracker FireZonesTracker { get; private set; }

    public BattleEffects BattleEffects
    {
        get { return battleEffects; }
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
        LeftTeamWon
    }

    private void Awake()
    {
        Instance = this;
        LeftTeam = new Team();
        RightTeam = new Team();
        UnitRegister = new UnitRegister();
        FireZonesTracker = new FireZonesTracker();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public Team GetTeam(UnitTeam team)
    {
        return team == UnitTeam.Left ? LeftTeam : RightTeam;
    }

    public class BattleSettings
    {
        public Mode Mode { get; set; }
        public PVPBattleSettings PVPSettings { get; set; }
    }

    public class Team
    {
        /// <summary>
        /// The unit the side defends; the battle ends when its health is gone.
        /// </summary>
        public TeamBase Base { get; set; }
        public Spawner Spawner { get; set; }
        public BattleBus BattleBus { get; set; }
    }

    public class TeamBase
    {
        public HealthPoints HealthPoints { get; set; }
    }
}
