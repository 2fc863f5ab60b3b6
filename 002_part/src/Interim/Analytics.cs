/// <summary>
/// Interim: stands in for the first-commit Analytics.cs, which stays out of the build until its
/// services (Kinesis Firehose, AppsFlyer, Facebook) are in. Delete this file when Analytics.cs builds.
/// </summary>
public class Analytics
{
    private static Analytics instance = new Analytics();

    public static Analytics Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Analytics.cs sends the event only for a mission whose stats it collects (CurrentMissionStats);
    /// nothing in the build starts collecting them yet, so nothing is sent.
    /// </summary>
    /// <summary>
    /// Analytics.cs counts the sessions in its save; until it builds no session is counted.
    /// </summary>
    public int SessionCount { get; private set; }

    public void EndEventLevelAchieved(MissionsStorage.MissionResult result, int humanBaseHP)
    {
    }

    /// <summary>
    /// Analytics.cs logs these to its services, which aren't in the build yet.
    /// </summary>
    public void LogRewardReceived(string source, QuestReward reward)
    {
    }

    public void LogBoughtShopBundle(Shop.ShopBundleType shopBundle, ProductId productId, string shopProductId)
    {
    }

    public void LogEventCrossPromoShowed(CrossPromoQuest.PromoType promoType)
    {
    }

    public void LogEventOpenCrossPromoLink(CrossPromoQuest.PromoType promoType)
    {
    }
}
