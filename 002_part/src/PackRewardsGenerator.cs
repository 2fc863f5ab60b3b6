using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Draws count rows, each by weight among all rows, so a row can come more than once.
/// </summary>
public class PackRewardsGenerator : PossibleRewards.IGenerator
{
    public List<PossibleRewards.ConfigData> Generate(List<PossibleRewards.ConfigData> data, int count, DropManager.RandomSeed seed)
    {
        var result = new List<PossibleRewards.ConfigData>();
        var totalWeight = data.Sum(d => d.Weight);
        for (var i = 0; i < count; i++)
        {
            var roll = DropManager.Instance.RandomInt(0, totalWeight, seed);
            foreach (var row in data)
            {
                roll -= row.Weight;
                if (roll < 0)
                {
                    result.Add(row);
                    break;
                }
            }
        }
        return result;
    }
}
