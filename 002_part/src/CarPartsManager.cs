using System.Linq;
using System;
using System.Collections.Generic;
using SaveGame;

/// <summary>
/// The bus's parts: carPart_&lt;id&gt; gives a part's category and shield. The parts the player owns
/// are saved as "CarPartsManager.OwnedParts", ids separated by spaces.
/// </summary>
public class CarPartsManager : CommonReader, ISaveable
{
    private static readonly CarPartsManager instance = new CarPartsManager();

    private CarPartsManager() : base("carPart_")
    {
    }

    public static CarPartsManager Instance
    {
        get { return instance; }
    }

    private readonly Dictionary<CarPartId, CarPartInfo> infos = new Dictionary<CarPartId, CarPartInfo>();

    private readonly List<OwnedPart> ownedParts = new List<OwnedPart>();

    public event Action PartsChanged = delegate { };

    public IEnumerable<CarPartInfo> AllPartInfos
    {
        get { return infos.Values; }
    }

    public int OwnedPartsCount
    {
        get { return ownedParts.Count; }
    }

    public void AddOwnedPart(CarPartId id)
    {
        ownedParts.Add(new OwnedPart(id));
        PartsChanged();
    }

    /// <summary>
    /// Any part of the pool (all parts when null) but the excluded ones.
    /// </summary>
    public CarPartId GetRandomDetail(ICollection<CarPartId> exclude, ICollection<CarPartId> pool, DropManager.RandomSeed seed)
    {
        var candidates = (pool ?? infos.Keys).Where(i => exclude == null || !exclude.Contains(i)).ToList();
        return candidates[DropManager.Instance.RandomInt(0, candidates.Count, seed)];
    }

    public static CarPartCategory GetCategory(CarPartId id)
    {
        CarPartInfo info = Instance.GetCarPartInfo(id, true);
        return info == null ? CarPartCategory.None : info.Category;
    }

    public override void ClearLoadedItems()
    {
        infos.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        foreach (var pair in dict)
        {
            var data = pair.Value as Dictionary<string, object>;
            CarPartId id;
            if (data == null || !pair.Key.StartsWith(ItemPrefix) || !Enum.TryParse(pair.Key.Substring(ItemPrefix.Length), out id))
            {
                continue;
            }
            infos[id] = new CarPartInfo
            {
                Id = id,
                Category = (CarPartCategory)Enum.Parse(typeof(CarPartCategory), (string)data["category"]),
                Shield = Convert.ToInt32(data["shield"]),
            };
        }
        return true;
    }

    /// <summary>
    /// The owned parts that aren't on the bus, part to count.
    /// </summary>
    public IDictionary<CarPartId, int> GetStackFreeParts()
    {
        return new Dictionary<CarPartId, int>();
    }

    /// <summary>
    /// An unknown part gives null when allowMissing, else throws.
    /// </summary>
    public CarPartInfo GetCarPartInfo(CarPartId id, bool allowMissing)
    {
        CarPartInfo info;
        if (infos.TryGetValue(id, out info))
        {
            return info;
        }
        if (!allowMissing)
        {
            throw new KeyNotFoundException("CarPartsManager: no part " + id);
        }
        return null;
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        ownedParts.Clear();
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        foreach (var name in loaderServer.LoadItem("CarPartsManager.OwnedParts", string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            ownedParts.Add(new OwnedPart((CarPartId)Enum.Parse(typeof(CarPartId), name)));
        }
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("CarPartsManager.OwnedParts", string.Join(" ", ownedParts.Select(p => p.Id.ToString()).ToArray()));
    }

    public class CarPartInfo
    {
        public CarPartId Id { get; set; }

        /// <summary>
        /// What the seller pays the player for one.
        /// </summary>
        public int BuyPrice { get; private set; }

        public ItemType Type { get; private set; }

        public CarPartCategory Category { get; set; }

        /// <summary>
        /// The part's shield HP in battle; 0 for none.
        /// </summary>
        public int Shield { get; set; }
    }
}
