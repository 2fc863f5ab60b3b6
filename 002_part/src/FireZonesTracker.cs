/// <summary>
/// The burning zones of the battle field that units walk around.
/// </summary>
public class FireZonesTracker
{
}
