using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The guaranteed rows first, then the rest of count rows, each drawn by weight among the other
/// rows, so a row can come more than once.
/// </summary>
public class PackRewardsGenerator : PossibleRewards.IGenerator
{
    public List<PossibleRewards.ConfigData> Generate(List<PossibleRewards.ConfigData> data, int count, DropManager.RandomSeed seed)
    {
        var result = data.Where(d => d.Guaranteed).ToList();
        var drawn = data.Where(d => !d.Guaranteed).ToList();
        var totalWeight = drawn.Sum(d => d.Weight);
        for (var i = result.Count; i < count; i++)
        {
            var roll = DropManager.Instance.RandomInt(0, totalWeight, seed);
            foreach (var row in drawn)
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
