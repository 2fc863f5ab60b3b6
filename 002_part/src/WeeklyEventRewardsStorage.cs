/// <summary>
/// The weekly event's rewards (WeeklyEventManager.EventRewards). Nothing reads them, so it holds
/// nothing.
/// </summary>
public class WeeklyEventRewardsStorage
{
}
