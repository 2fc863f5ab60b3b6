using System.Collections.Generic;

/// <summary>
/// The weekly event's barricade levels (WeeklyEventManager.BarricadeLevels): each level's enemy
/// wave, from the config's "barricadeLevel_&lt;n&gt;" keys, level 1 first.
/// </summary>
public class WeeklyEventBarricadeLevelsStorage
{
    private readonly List<string> waves = new List<string>();

    public List<string> Waves
    {
        get { return waves; }
    }

    /// <summary>
    /// The wave of the first level not passed yet; past the last level, the last level's.
    /// </summary>
    public string GetWave()
    {
        int level = System.Math.Min(WeeklyEventManager.Instance.BarricadeLevelsPassed, waves.Count - 1);
        return waves[level];
    }
}
