using AppsFlyerSDK;

/// <summary>
/// Starts AppsFlyer and reports the App Store's in-app purchases to it.
/// </summary>
public class AppsFlyerManager
{
    private static AppsFlyerManager instance = new AppsFlyerManager();

    public static AppsFlyerManager Instance
    {
        get { return instance; }
    }

    public void Init()
    {
        AppsFlyer.initSDK("YOUR_APPSFLYER_DEV_KEY", "YOUR_APP_STORE_ID");
    }

    public void TrackIapIos(string productId, string price, string currency, string transactionId)
    {
        AppsFlyer.validateAndSendInAppPurchase(productId, price, currency, transactionId, null, null);
    }
}
