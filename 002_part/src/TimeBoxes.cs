/*
 * Registered as a reader under the timeBox_ prefix, but it keeps nothing: LoadItems returns true
 * without reading the dictionary, and IsFeatureAvailable always reports the feature off.
 */
using System.Collections.Generic;

public class TimeBoxes : CommonReader
{
    private static readonly TimeBoxes instance = new TimeBoxes();

    private TimeBoxes() : base("timeBox_")
    {
    }

    public static TimeBoxes Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The time boxes are off.
    /// </summary>
    public bool IsFeatureAvailable
    {
        get { return false; }
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }
}
