using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interim: the prefabs of the items HumanSpawner.SpawnAction drops on the field (barrels, bombs,
/// ...), by name; the items come with their issue.
/// </summary>
public class HolderActionDrops : MonoBehaviour
{
    [SerializeField] private List<GameObject> prefabs = new List<GameObject>();

    public GameObject GetPrefab(string name)
    {
        return prefabs.Find(p => p.name == name);
    }
}
