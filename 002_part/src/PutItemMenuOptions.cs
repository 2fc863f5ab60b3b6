using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What PutItemMenu shows: the items, the holder their views go in, where its arrow points.
/// </summary>
public class PutItemMenuOptions
{
    public Dictionary<CollectableItem, int> Items { get; private set; }
    public Transform ItemsHolder { get; private set; }
    public Vector3 ArrowPosition { get; set; }

    public void SetItems(Dictionary<CollectableItem, int> items, Transform itemsHolder)
    {
        Items = items;
        ItemsHolder = itemsHolder;
    }
}
