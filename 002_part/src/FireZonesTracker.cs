using System.Collections.Generic;

/// <summary>
/// The burning zones of the battle field that units walk around.
/// </summary>
public class FireZonesTracker : IFireZonesTracker
{
    private readonly List<AoeObject> zones = new List<AoeObject>();

    public List<AoeObject> Zones
    {
        get { return zones; }
    }

    public void Track(AoeObject zone)
    {
        zones.Add(zone);
    }

    public void Untrack(AoeObject zone)
    {
        zones.Remove(zone);
    }
}
