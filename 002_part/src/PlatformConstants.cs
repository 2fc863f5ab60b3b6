using System.Collections.Generic;

/// <summary>
/// Values that differ by the build's platform. A key without a value on this platform is absent.
/// </summary>
public static class PlatformConstants
{
    public enum Keys
    {
        SourceAppDA,
        DownloadDAZW
    }

    private static readonly Dictionary<Keys, string> values = new Dictionary<Keys, string>();

    public static string SourceAppDA
    {
        get { return values[Keys.SourceAppDA]; }
    }

    public static string DownloadDAZW
    {
        get { return values[Keys.DownloadDAZW]; }
    }

    public static bool HaveValue(Keys key)
    {
        return values.ContainsKey(key);
    }
}
