using System.Collections.Generic;
using UnityEngine;

/// <summary>The prefabs of the items HumanSpawner.SpawnAction drops on the field, found by the item's name.</summary>
public class HolderActionDrops : MonoBehaviour
{
    [SerializeField] private List<GameObject> prefabs = new List<GameObject>();

    public GameObject GetPrefab(string name)
    {
        return prefabs.Find(p => p.name == name);
    }
}
