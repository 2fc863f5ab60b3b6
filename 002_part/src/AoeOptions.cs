using System.Collections.Generic;

/// <summary>
/// Settings of an AoE template or effect, keyed by an option enum.
/// </summary>
public class AoeOptions<T>
{
    private readonly Dictionary<T, object> options = new Dictionary<T, object>();

    public object this[T option]
    {
        set { options[option] = value; }
    }

    public bool TryGetOption<TValue>(T option, out TValue value, TValue defaultValue)
    {
        object stored;
        if (options.TryGetValue(option, out stored) && stored is TValue)
        {
            value = (TValue)stored;
            return true;
        }
        value = defaultValue;
        return false;
    }
}
