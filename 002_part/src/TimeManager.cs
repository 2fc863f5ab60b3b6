/// <summary>
/// Whether the debug local time (Settings' debug time offsets) is in use.
/// </summary>
public static class TimeManager
{
    public static bool IsDebugActive { get; private set; }

    public static void ActivateDebug()
    {
        IsDebugActive = true;
    }
}
