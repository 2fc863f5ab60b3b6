/// <summary>
/// The build's date, shown by the debug menu.
/// </summary>
public static class BuildNumber
{
    public static string Date
    {
        get { return System.IO.File.GetLastWriteTimeUtc(typeof(BuildNumber).Assembly.Location).ToString("yyyy-MM-dd HH:mm"); }
    }
}
