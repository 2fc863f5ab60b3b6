using System.Collections.Generic;

/// <summary>
/// The bus's parts. No part exists yet: parts come with the bus (Van), so none is owned and none
/// has info.
/// </summary>
public class CarPartsManager : CommonReader
{
    private static readonly CarPartsManager instance = new CarPartsManager();

    private CarPartsManager() : base("carPart_")
    {
    }

    public static CarPartsManager Instance
    {
        get { return instance; }
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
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
        if (!allowMissing)
        {
            throw new KeyNotFoundException("CarPartsManager: no part " + id);
        }
        return null;
    }

    public class CarPartInfo
    {
        /// <summary>
        /// What the seller pays the player for one.
        /// </summary>
        public int BuyPrice { get; private set; }

        public ItemType Type { get; private set; }
    }
}
