using UnityEngine;

/// <summary>The turret item HumanSpawner.SpawnAction places; the config has no turret, so it does nothing.</summary>
public class Turret : MonoBehaviour
{
    public void Init(UnitTeam team)
    {
    }
}
