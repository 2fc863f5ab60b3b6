using System.Collections.Generic;

/// <summary>
/// The map's sets of missions.
/// </summary>
public class SetManager : CommonReader
{
    private static readonly SetManager instance = new SetManager();

    private SetManager() : base("set_")
    {
        ActiveSet = 1;
    }

    public static SetManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Sets 1 to VisibleSetCount are shown on the map (set_visibleCount).
    /// </summary>
    public static int VisibleSetCount { get; private set; }

    /// <summary>
    /// The set the map shows: the first until the player moves on.
    /// </summary>
    public int ActiveSet { get; private set; }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        VisibleSetCount = GetPrefixedIntValue(dict, "visibleCount", 0, required: true);
        return true;
    }
}
