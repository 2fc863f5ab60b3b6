using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;

/// <summary>
/// Items put in the slots of a key (a unit); an item in a slot is taken from the inventory and goes
/// back to it when the slot is emptied or refilled. Saved by ItemStorage under the save key, one
/// list of item ids a key ("" for an empty slot).
/// </summary>
public abstract class ReservedItems<T>
{
    private readonly ItemStorage itemStorage;
    private readonly string saveKey;
    private readonly Dictionary<T, CollectableItem[]> slots = new Dictionary<T, CollectableItem[]>();

    protected ReservedItems(ItemStorage itemStorage, string saveKey)
    {
        this.itemStorage = itemStorage;
        this.saveKey = saveKey;
    }

    protected abstract bool ParseKey(string s, out T key);

    protected abstract int GetSlotCount(T key);

    /// <summary>
    /// One entry a slot; null for an empty slot.
    /// </summary>
    public CollectableItem[] GetItems(T key)
    {
        CollectableItem[] items;
        return slots.TryGetValue(key, out items) ? items : new CollectableItem[GetSlotCount(key)];
    }

    /// <summary>
    /// Puts the item (null empties the slot) in the slot; the item it held goes back to the inventory.
    /// </summary>
    public void SetItem(T key, int slotIndex, CollectableItem item)
    {
        var items = GetItems(key);
        slots[key] = items;
        if (items[slotIndex] != null)
        {
            itemStorage.AddItem(items[slotIndex].Id, 1);
        }
        if (item != null)
        {
            itemStorage.AddItem(item.Id, -1);
        }
        items[slotIndex] = item;
    }

    public void Clear()
    {
        slots.Clear();
    }

    public void Load(ILoader loader)
    {
        foreach (var pair in loader.LoadItem(saveKey, new JObject()))
        {
            T key;
            if (!ParseKey(pair.Key, out key))
            {
                continue;
            }
            var ids = pair.Value.ToObject<string[]>();
            var items = GetItems(key);
            slots[key] = items;
            for (var i = 0; i < items.Length && i < ids.Length; i++)
            {
                items[i] = ids[i] == string.Empty ? null : itemStorage.GetAbstractItem(ids[i]);
            }
        }
    }

    public void Save(ISaver saver)
    {
        var data = new JObject();
        foreach (var pair in slots)
        {
            data[pair.Key.ToString()] = new JArray(pair.Value.Select(i => i == null ? string.Empty : i.Id));
        }
        saver.SaveItem(saveKey, data);
    }
}
