using System.Collections.Generic;

/// <summary>
/// The options of one hit; an option not set reads as the caller's default.
/// </summary>
public class AttackOptions
{
    private readonly Dictionary<AttackOption, object> values = new Dictionary<AttackOption, object>();

    public AttackOptions Set<T>(AttackOption option, T value)
    {
        values[option] = value;
        return this;
    }

    public T TryGet<T>(AttackOption option, T defaultValue)
    {
        object value;
        return values.TryGetValue(option, out value) ? (T)value : defaultValue;
    }
}
