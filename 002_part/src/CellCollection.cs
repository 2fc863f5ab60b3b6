using System.Collections.Generic;

/// <summary>
/// The map's tiles the player has tapped open, by their missions.
/// </summary>
public class CellCollection
{
    private readonly HashSet<int> tappedMissionIds = new HashSet<int>();

    public void AddTappedTileByMissionId(int missionId)
    {
        tappedMissionIds.Add(missionId);
    }

    public bool IsTapped(int missionId)
    {
        return tappedMissionIds.Contains(missionId);
    }
}
