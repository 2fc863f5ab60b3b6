using System;
using System.Collections.Generic;

/// <summary>
/// Base of the config readers. WebConfigLoader hands every reader the whole flat config (key to
/// value: long, double, string, bool, Dictionary&lt;string, object&gt; or List&lt;object&gt;); a
/// reader whose LoadItems returns false then gets each key that starts with its ItemPrefix.
/// </summary>
public abstract class CommonReader
{
    protected CommonReader(string itemPrefix)
    {
        ItemPrefix = itemPrefix;
    }

    public string ItemPrefix { get; private set; }

    public abstract void ClearLoadedItems();

    /// <summary>
    /// Reads the config; false asks for the prefixed keys one by one through LoadItem.
    /// </summary>
    public abstract bool LoadItems(Dictionary<string, object> dict);

    /// <summary>
    /// One prefixed key; false rejects the config.
    /// </summary>
    public virtual bool LoadItem(string unparsedKey, object value)
    {
        return false;
    }

    /// <summary>
    /// Runs after every reader has read a config that is applied.
    /// </summary>
    public virtual void PostLoadItems()
    {
    }

    /// <summary>
    /// The value of the key; a missing key gives defaultValue, or throws when it is required, which
    /// rejects the config.
    /// </summary>
    protected object GetValue(Dictionary<string, object> dict, string key, object defaultValue, bool required)
    {
        object value;
        if (dict.TryGetValue(key, out value))
        {
            return value;
        }
        if (required)
        {
            throw new KeyNotFoundException("Config key is missing: " + key);
        }
        return defaultValue;
    }

    protected object GetPrefixedValue(Dictionary<string, object> dict, string key, object defaultValue = null, bool required = false)
    {
        return GetValue(dict, ItemPrefix + key, defaultValue, required);
    }

    protected int GetPrefixedIntValue(Dictionary<string, object> dict, string key, int defaultValue, bool required)
    {
        return Convert.ToInt32(GetPrefixedValue(dict, key, defaultValue, required));
    }
}
