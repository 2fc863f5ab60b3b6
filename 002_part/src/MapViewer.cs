using System.Linq;
using System.Collections;
using UnityEngine;

/// <summary>
/// The map's view of the sets' tiles. The tiles' views and their animations come with the map's
/// tiles; until then there is nothing to animate and each animation ends at once.
/// </summary>
public class MapViewer : MonoBehaviour
{
    public bool IsAnimatingReward { get; private set; }

    /// <summary>
    /// Wins every mission of the map's set with all its stars.
    /// </summary>
    public void ForceOpenCurrentSet()
    {
        foreach (var mission in MissionsStorage.Instance.Missions.Values.Where(m => m.SetId == SetManager.Instance.ActiveSet).ToList())
        {
            MissionsStorage.Instance.AddMissionWin(mission.Id, MissionsStorage.MaxStars, 0);
        }
    }

    public IEnumerator CoAnimateCompletedMission()
    {
        yield break;
    }

    public IEnumerator CoAnimateCompleteEventBattle()
    {
        yield break;
    }

    public IEnumerator CoAnimateLastOpenedTile()
    {
        yield break;
    }

    public void GiveExpFromOpenedTiles()
    {
    }
}
