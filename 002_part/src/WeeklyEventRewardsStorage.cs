/// <summary>
/// The weekly event's rewards (WeeklyEventManager.EventRewards). Nothing reads them yet: their
/// entries come with the reward screens.
/// </summary>
public class WeeklyEventRewardsStorage
{
}
