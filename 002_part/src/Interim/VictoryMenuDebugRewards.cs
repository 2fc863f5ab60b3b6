/// <summary>
/// Interim: stands in for the first-commit VictoryMenuDebugRewards.cs (a victory menu panel, out of
/// the build until the UI is in): only the text it collects. Delete this file when that file builds.
/// </summary>
public class VictoryMenuDebugRewards
{
    private static string textToLog;

    public static void Clear()
    {
        textToLog = string.Empty;
    }

    public static void Log(string text)
    {
        textToLog += text + System.Environment.NewLine;
    }
}
