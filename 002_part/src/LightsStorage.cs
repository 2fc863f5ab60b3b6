using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lights shown behind loot, one an item type (in the enum's order).
/// </summary>
public class LightsStorage : ScriptableObject
{
    [SerializeField] private List<Sprite> lights;

    public Sprite Get(ItemType type)
    {
        return lights[(int)type];
    }
}
