using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's view of the active set's tiles: a button a mission, which starts the mission's battle
/// when its tile is clickable; the tile animations end at once. A won mission's reward is given when
/// the map loads (CoAnimateCompletedMission).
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

    /// <summary>
    /// Gives what VictoryMenu showed for the mission won last: its reward and xp for a first or a
    /// later win, the van's extra reward when it was opened, and the items rolled in the battle
    /// (marked given on the mission). Then clears the pending reward and saves.
    /// </summary>
    public IEnumerator CoAnimateCompletedMission()
    {
        var missions = MissionsStorage.Instance;
        if (missions.MissionIdToGiveReward == 0)
        {
            yield break;
        }
        IsAnimatingReward = true;
        var mission = missions.GetMission(missions.MissionIdToGiveReward);
        var data = missions.GetMissionData(mission.Id);
        var reward = mission.GetReward(data.Wins == 1);
        if (missions.NeedGiveExtraCarReward)
        {
            reward += QuestReward.Parse(mission.ExtraCarInfo.ExtraReward);
            missions.SetExtraCarOpen(mission.Id, mission.ExtraCarInfo.Name);
        }
        if (missions.ItemIndicesToGiveAfterMission != null)
        {
            var items = new MissionsStorage.ActualMissionReward(missions.CalcPossibleMissionReward(mission), missions.ItemIndicesToGiveAfterMission);
            reward += items.Reward;
            items.RegisterRewardItemsGiven(data);
        }
        reward.Give(true, true);
        RankStorage.Instance.AddXP(data.Wins == 1 ? mission.FirstXP : mission.NextXP);
        missions.MissionIdToGiveReward = 0;
        missions.NeedGiveExtraCarReward = false;
        missions.ItemIndicesToGiveAfterMission = null;
        SaveGame.SaveGameService.Instance.SaveUserData("Mission reward given");
        IsAnimatingReward = false;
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

    [SerializeField]
    private Map map;

    /// <summary>
    /// A tile: a button with its mission's number.
    /// </summary>
    [SerializeField]
    private Button tilePrefab;

    /// <summary>
    /// A tile a mission of the active set under the map's tiles; the clickable ones that the stars
    /// earned unlock can be tapped.
    /// </summary>
    private void Start()
    {
        List<int> clickable = TilesStorage.Instance.FindClickableMissionIds().ToList();
        foreach (int missionId in TilesStorage.Instance.GetMissions(SetManager.Instance.ActiveSet))
        {
            int id = missionId;
            Button tile = Instantiate(tilePrefab, map.Tiles, false);
            tile.GetComponentInChildren<TextV2>().text = id.ToString();
            tile.interactable = CanStart(MissionsStorage.Instance.GetMission(id), clickable);
            tile.onClick.AddListener(() => OnTileClicked(id));
        }
    }

    /// <summary>
    /// A tap starts the mission's battle while its tile is clickable and not locked by stars.
    /// </summary>
    private void OnTileClicked(int missionId)
    {
        MissionInfo mission = MissionsStorage.Instance.GetMission(missionId);
        if (CanStart(mission, TilesStorage.Instance.FindClickableMissionIds()))
        {
            MapController.Instance.LoadBattle(mission);
        }
    }

    /// <summary>
    /// Whether the mission's tile is clickable and the stars earned unlock it.
    /// </summary>
    private static bool CanStart(MissionInfo mission, IEnumerable<int> clickable)
    {
        return clickable.Contains(mission.Id) && !MissionsStorage.Instance.IsMissionLockedByStars(mission);
    }
}
