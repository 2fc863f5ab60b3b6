/*
 * Keeps two things per buff type: the config's values, read from keys "buff_<Type>" that each hold
 * a dictionary, and the count the player has in storage. LoadItems tries every value of Type,
 * including None and Count, and keeps each key that holds a dictionary. It returns true, so the
 * per-key LoadItem path is never asked for. ClearLoadedItems drops only the config values; storage
 * counts outlive a config reload.
 */
using System.Collections.Generic;

public class BuffManager : CommonReader
{
    private static readonly BuffManager instance = new BuffManager();

    private BuffManager() : base("buff_")
    {
    }

    public static BuffManager Instance
    {
        get { return instance; }
    }

    public enum Type
    {
        None = 0,
        EnergyDrink,
        EnhancedTeam,
        ImprovedGenerator,
        Count
    }

    public enum RankDependentType
    {
        None = 0,
        Value
    }

    /// <summary>
    /// "buff_&lt;Type&gt;": { "&lt;RankDependentType&gt;": number }.
    /// </summary>
    private readonly Dictionary<Type, Dictionary<string, object>> buffs = new Dictionary<Type, Dictionary<string, object>>();

    private readonly Dictionary<Type, int> storage = new Dictionary<Type, int>();

    public event System.Action BuffStorageChanged = delegate { };

    public int GetBuffCount(Type type)
    {
        int count;
        // A type never added leaves count at 0.
        storage.TryGetValue(type, out count);
        return count;
    }

    public void AddBuffToStorage(Type type, int count)
    {
        // Counts add up, e.g. 2 stored plus 3 gives 5; the event fires on every call.
        storage[type] = GetBuffCount(type) + count;
        BuffStorageChanged();
    }

    /// <summary>
    /// The buff's value of that kind; 0 when the config has none. The config gives one value for
    /// every rank.
    /// </summary>
    public float GetBuffRankDependentValue(Type type, RankDependentType valueType, int rank)
    {
        Dictionary<string, object> buff;
        object value;
        if (buffs.TryGetValue(type, out buff) && buff.TryGetValue(valueType.ToString(), out value))
        {
            // Config numbers arrive as long or double, and Convert.ToSingle takes both.
            return System.Convert.ToSingle(value);
        }
        return 0f;
    }

    public override void ClearLoadedItems()
    {
        buffs.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        foreach (Type type in System.Enum.GetValues(typeof(Type)))
        {
            // A key that is missing, or holds a value that isn't a dictionary, gives null and is
            // skipped.
            var buff = GetPrefixedValue(dict, type.ToString()) as Dictionary<string, object>;
            if (buff != null)
            {
                buffs[type] = buff;
            }
        }
        return true;
    }
}
