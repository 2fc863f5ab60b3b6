using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The map's tiles, one a mission, in the order the player opens them in each set.
/// </summary>
public class TilesStorage : CommonReader
{
    private static readonly TilesStorage instance = new TilesStorage();

    /// <summary>
    /// Set -> its missions' ids in order.
    /// </summary>
    private readonly SortedList<int, List<int>> missionsBySet = new SortedList<int, List<int>>();

    private TilesStorage() : base("tile_")
    {
        CellCollection = new CellCollection();
    }

    public static TilesStorage Instance
    {
        get { return instance; }
    }

    public CellCollection CellCollection { get; private set; }

    public IEnumerable<int> GetMissions(int set)
    {
        List<int> missions;
        return missionsBySet.TryGetValue(set, out missions) ? missions : Enumerable.Empty<int>();
    }

    /// <summary>
    /// In each visible set, the tapped tiles' missions and the first one not tapped yet.
    /// </summary>
    public IEnumerable<int> FindClickableMissionIds()
    {
        foreach (var set in missionsBySet.Where(s => s.Key <= SetManager.VisibleSetCount))
        {
            foreach (int missionId in set.Value)
            {
                yield return missionId;
                if (!CellCollection.IsTapped(missionId))
                {
                    break;
                }
            }
        }
    }

    public override void ClearLoadedItems()
    {
        missionsBySet.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return false;
    }

    /// <summary>
    /// tile_&lt;set&gt;: the set's mission ids in order, separated by spaces.
    /// </summary>
    public override bool LoadItem(string unparsedKey, object value)
    {
        int set = Convert.ToInt32(unparsedKey.Substring(ItemPrefix.Length));
        missionsBySet[set] = value.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        return true;
    }
}
