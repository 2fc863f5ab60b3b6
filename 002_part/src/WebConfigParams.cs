using System;
using System.Collections.Generic;

/// <summary>
/// The config's single game parameters (param_*).
/// </summary>
public class WebConfigParams : CommonReader
{
    private static readonly WebConfigParams instance = new WebConfigParams();

    private WebConfigParams() : base("param_")
    {
    }

    public static WebConfigParams Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Ids of the boss missions, separated by spaces.
    /// </summary>
    public string BossMissions { get; private set; }

    /// <summary>
    /// param_weeklyEventsUnlockStars: the stars that open the weekly event.
    /// </summary>
    public int WeeklyEventsUnlockStars { get; private set; }

    /// <summary>
    /// param_weeklyEventsTopRequestCooldown, in seconds: how long the event's top list is not asked
    /// for again.
    /// </summary>
    public TimeSpan WeeklyEventsTopRequestCooldown { get; private set; }

    /// <summary>
    /// param_staminaSpendBattle, param_staminaSpendSideBattle: the fuel a campaign battle costs, and a
    /// side battle.
    /// </summary>
    public int StaminaSpendBattle { get; private set; }

    public int StaminaSpendSideBattle { get; private set; }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        BossMissions = (string)GetPrefixedValue(dict, "bossMissions", string.Empty, required: true);
        WeeklyEventsUnlockStars = GetPrefixedIntValue(dict, "weeklyEventsUnlockStars", 0, true);
        WeeklyEventsTopRequestCooldown = TimeSpan.FromSeconds(GetPrefixedIntValue(dict, "weeklyEventsTopRequestCooldown", 0, true));
        StaminaSpendBattle = GetPrefixedIntValue(dict, "staminaSpendBattle", 0, true);
        StaminaSpendSideBattle = GetPrefixedIntValue(dict, "staminaSpendSideBattle", 0, true);
        return true;
    }
}
