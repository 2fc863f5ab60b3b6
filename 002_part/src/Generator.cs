using UnityEngine;

/// <summary>The generator item HumanSpawner.SpawnAction places; the config has no generator, so it does nothing.</summary>
public class Generator : MonoBehaviour
{
    public void Init(UnitTeam team)
    {
    }
}
