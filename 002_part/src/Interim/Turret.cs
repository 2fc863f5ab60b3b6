using UnityEngine;

/// <summary>
/// Interim: the turret item HumanSpawner.SpawnAction places; the items come with their issue. Only
/// the call HumanSpawner makes.
/// </summary>
public class Turret : MonoBehaviour
{
    public void Init(UnitTeam team)
    {
    }
}
