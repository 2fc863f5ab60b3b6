using UnityEngine;

/// <summary>
/// Interim: the generator item HumanSpawner.SpawnAction places; the items come with their issue.
/// Only the call HumanSpawner makes.
/// </summary>
public class Generator : MonoBehaviour
{
    public void Init(UnitTeam team)
    {
    }
}
