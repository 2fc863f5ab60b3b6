using UnityEngine;

/// <summary>
/// The battle scene's controller: the player's side (the left team) and its base.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance { get; private set; }

    public Team LeftTeam { get; private set; }

    private void Awake()
    {
        Instance = this;
        LeftTeam = new Team();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public class Team
    {
        /// <summary>
        /// The unit the side defends; the battle ends when its health is gone.
        /// </summary>
        public TeamBase Base { get; set; }
    }

    public class TeamBase
    {
        public HealthPoints HealthPoints { get; set; }
    }
}
