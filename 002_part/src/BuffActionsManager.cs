using System.Collections.Generic;

/// <summary>
/// The battle's buff actions: how many times each was used in this battle.
/// </summary>
public class BuffActionsManager
{
    public BuffActionsManager()
    {
        UsedBattleBuffs = new Dictionary<string, int>();
    }

    public Dictionary<string, int> UsedBattleBuffs { get; private set; }
}
