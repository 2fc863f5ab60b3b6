using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;

/// <summary>
/// The map's sets of missions.
/// </summary>
public class SetManager : CommonReader, ISaveable
{
    private static readonly SetManager instance = new SetManager();

    /// <summary>
    /// The sets whose completed menu the player has seen.
    /// </summary>
    private readonly List<int> setCompletedMenuShowed = new List<int>();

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

    public IEnumerable<int> AllVisibleSetsIds
    {
        get { return Enumerable.Range(1, VisibleSetCount); }
    }

    public void ChangeSet(int set, Action onChanged)
    {
        ActiveSet = set;
        onChanged();
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        VisibleSetCount = GetPrefixedIntValue(dict, "visibleCount", 0, required: true);
        return true;
    }

    /// <summary>
    /// Every mission of the set has all its stars.
    /// </summary>
    public bool IsSetHaveMaxEarnedStars(int set)
    {
        return MissionsStorage.Instance.GetEarnedStars(set) == MissionsStorage.Instance.GetMaxStars(set);
    }

    public bool WasSetCompletedMenuShowed(int set)
    {
        return setCompletedMenuShowed.Contains(set);
    }

    public void OnSetCompletedMenuShowed(int set)
    {
        setCompletedMenuShowed.Add(set);
        SaveGameService.Instance.SaveUserData("Set completed menu showed");
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        setCompletedMenuShowed.Clear();
    }

    /// <summary>
    /// SetManager.setCompletedMenuShowed: the sets' numbers separated by spaces.
    /// </summary>
    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        setCompletedMenuShowed.AddRange(loaderServer.LoadItem("SetManager.setCompletedMenuShowed", string.Empty)
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("SetManager.setCompletedMenuShowed", string.Join(" ", setCompletedMenuShowed));
    }
}
