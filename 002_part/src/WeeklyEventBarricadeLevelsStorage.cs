/// <summary>
/// The weekly event's barricade levels (WeeklyEventManager.BarricadeLevels). Nothing reads them
/// yet: their waves come with the event battle.
/// </summary>
public class WeeklyEventBarricadeLevelsStorage
{
}
