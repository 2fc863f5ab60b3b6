/// <summary>
/// Developer switches; all off.
/// </summary>
public static class DebugDefines
{
    public static bool SkipWebConfigDownload = false;

    public static bool EnableAWSSDKLogging = false;

    public static bool IsFreePurchases = false;
}
