using System;

public static class TimeUtils
{
    private static readonly string[] UnitKeys = { "time.days", "time.hours", "time.minutes", "time.seconds" };

    /// <summary>
    /// Unix seconds as a UTC date.
    /// </summary>
    public static DateTime ConvertToDateTime(long unixSeconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).UtcDateTime;
    }

    /// <summary>
    /// Hours, minutes and seconds as "hh:mm:ss", the hours counting whole days too: 1 day 2:03:04
    /// gives "26:03:04".
    /// </summary>
    public static string GetFormatTimerTextHMS(TimeSpan time)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// The duration in localized units, from its largest non-zero unit down, at most unitsCount
    /// of them: 1 day 2:03:04 with 2 units gives "1d 2h".
    /// </summary>
    public static string GetDurationText(TimeSpan time, int unitsCount)
    {
        int[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
        int first = Array.FindIndex(values, v => v != 0);
        if (first < 0)
        {
            first = values.Length - 1;
        }
        var parts = new string[Math.Min(unitsCount, values.Length - first)];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = string.Format(LocalizationManager.Instance.Get(UnitKeys[first + i]), values[first + i]);
        }
        return string.Join(" ", parts);
    }

    public static double ConvertToUnixTimestamp(DateTime date)
    {
        return (date - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    /// <summary>
    /// The device's offset from UTC.
    /// </summary>
    public static TimeSpan TimezoneOffset
    {
        get { return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now); }
    }
}
