using System;
using System.Collections.Generic;

/// <summary>
/// The zombie waves a sand storm brings, by variant (MissionInfo.SandWavesVariants names them):
/// battleparam_sandWave_&lt;variant&gt; holds the wave's deck.
/// </summary>
public class SandWaveStorage
{
    private const string KeyPrefix = "battleparam_sandWave_";

    private readonly Dictionary<int, string> waves = new Dictionary<int, string>();

    public SandWaveStorage(Dictionary<string, object> dict)
    {
        foreach (var item in dict)
        {
            if (item.Key.StartsWith(KeyPrefix, StringComparison.Ordinal))
            {
                waves[Convert.ToInt32(item.Key.Substring(KeyPrefix.Length))] = item.Value.ToString();
            }
        }
    }

    public string GetWave(int variant)
    {
        return waves[variant];
    }
}
