/// <summary>
/// What a campaign battle gives besides the mission's reward: the mission's reward items rolled
/// when the battle starts, and the kinds of loot picked up on the road.
/// </summary>
public class BattleLoot
{
    public enum InBattleItemType
    {
        Coins,
        Fuel,
        Water,
        XmasBox
    }

    public BattleLoot(MissionInfo mission)
    {
        ActualMissionItemsReward = MissionsStorage.Instance.CalcActualMissionReward(mission);
    }

    public MissionsStorage.ActualMissionReward ActualMissionItemsReward { get; private set; }
}
