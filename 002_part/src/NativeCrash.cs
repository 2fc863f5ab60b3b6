using System;

/// <summary>
/// Crashes the app on purpose, to test crash reporting.
/// </summary>
public class NativeCrash
{
    private static readonly NativeCrash instance = new NativeCrash();

    public static NativeCrash Instance
    {
        get { return instance; }
    }

    public void Crash()
    {
        Environment.FailFast("NativeCrash.Crash");
    }
}
