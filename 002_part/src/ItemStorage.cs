using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;

/// <summary>
/// The items of the config and the player's inventory of them.
/// </summary>
public class ItemStorage : CommonReader, ISaveable
{
    private static readonly ItemStorage instance = new ItemStorage();

    private readonly Dictionary<string, CollectableItem> items = new Dictionary<string, CollectableItem>();
    private SortedDictionary<string, int> inventory = new SortedDictionary<string, int>();

    private ItemStorage() : base("item_")
    {
        UnitReservedItems = new UnitReservedItems(this);
    }

    /// <summary>
    /// The items in the units' slots.
    /// </summary>
    public UnitReservedItems UnitReservedItems { get; private set; }

    public static ItemStorage Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The owned items, one entry an item.
    /// </summary>
    public event Action ItemChanged = delegate { };

    public IEnumerable<CollectableItem> AllItems
    {
        get { return items.Values; }
    }

    public int AvailableItemsCount
    {
        get { return inventory.Values.Sum(); }
    }

    public IEnumerable<InventoryItem> AvailableInventory
    {
        get { return inventory.Where(p => p.Value > 0).Select(p => new InventoryItem(items[p.Key])); }
    }

    public override void ClearLoadedItems()
    {
        items.Clear();
    }

    /// <summary>
    /// item_&lt;id&gt;: {"BuyPrice": n}, and for an item a unit's slot takes {"UpgradeType": a
    /// UnitUpgradeManager.UpgradeType, "Bonus": n}. Read here rather than key by key, so that the readers after
    /// this one find the items when they parse rewards.
    /// </summary>
    public override bool LoadItems(Dictionary<string, object> dict)
    {
        foreach (var pair in dict.Where(p => p.Key.StartsWith(ItemPrefix)))
        {
            var id = pair.Key.Substring(ItemPrefix.Length);
            var data = (Dictionary<string, object>)pair.Value;
            object upgradeType;
            data.TryGetValue("UpgradeType", out upgradeType);
            object bonus;
            data.TryGetValue("Bonus", out bonus);
            var type = upgradeType == null ? UnitUpgradeManager.UpgradeType.None : (UnitUpgradeManager.UpgradeType)System.Enum.Parse(typeof(UnitUpgradeManager.UpgradeType), (string)upgradeType);
            items.Add(id, new CollectableItem(id, System.Convert.ToInt32(data["BuyPrice"]), type, System.Convert.ToInt32(bonus)));
        }
        return true;
    }

    public bool IsValidItemId(string id)
    {
        return items.ContainsKey(id);
    }

    public CollectableItem GetAbstractItem(string id)
    {
        return items[id];
    }

    /// <summary>
    /// Any item of the config but the excluded ones (exclude may be null).
    /// </summary>
    public CollectableItem GetRandomItem(ICollection<CollectableItem> exclude, DropManager.RandomSeed seed)
    {
        var candidates = items.Values.Where(i => exclude == null || !exclude.Contains(i)).ToList();
        return candidates[DropManager.Instance.RandomInt(0, candidates.Count, seed)];
    }

    /// <summary>
    /// Any item of the pool (all items when null) but the excluded ones.
    /// </summary>
    public CollectableItem GetRandomItem(ICollection<CollectableItem> exclude, ICollection<CollectableItem> pool, DropManager.RandomSeed seed)
    {
        var candidates = (pool ?? items.Values).Where(i => exclude == null || !exclude.Contains(i)).ToList();
        return candidates[DropManager.Instance.RandomInt(0, candidates.Count, seed)];
    }

    public void AddItem(string id, int count)
    {
        int amount;
        inventory.TryGetValue(id, out amount);
        inventory[id] = amount + count;
        ItemChanged();
    }

    public void RemoveItem(string id, int count)
    {
        inventory[id] -= count;
        if (inventory[id] <= 0)
        {
            inventory.Remove(id);
        }
        ItemChanged();
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        UnitReservedItems.Clear();
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        inventory = loaderServer.LoadItem("ItemStorage.Inventory", new JObject()).ToObject<SortedDictionary<string, int>>();
        UnitReservedItems.Load(loaderServer);
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("ItemStorage.Inventory", JObject.FromObject(inventory));
        UnitReservedItems.Save(saverServer);
    }
}
