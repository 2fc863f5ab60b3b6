using UnityEngine;

/// <summary>
/// The weekly event's menu. WeeklyEventManager only looks it up among the menus; its screen comes
/// with the UI.
/// </summary>
public class WeeklyEventMenu : CommonMenu
{
}
