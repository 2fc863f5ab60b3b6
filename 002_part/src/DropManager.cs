using System.Collections.Generic;

/// <summary>
/// Random numbers for drops, one stream a purpose, so the draws of one purpose don't shift those
/// of another.
/// </summary>
public class DropManager
{
    public enum RandomSeed
    {
        Common,
        PackRewards,
        LegBoxRewards
    }

    private static readonly DropManager instance = new DropManager();

    private readonly Dictionary<RandomSeed, System.Random> randoms = new Dictionary<RandomSeed, System.Random>();

    public static DropManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// One of count entries, each picked with a chance in proportion to its weight.
    /// </summary>
    public static T GenerateDrop<T>(int count, System.Func<int, T> item, System.Func<int, int> weight)
    {
        int total = 0;
        for (int i = 0; i < count; i++)
        {
            total += weight(i);
        }

        int random = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < count; i++)
        {
            random -= weight(i);
            if (random < 0)
            {
                return item(i);
            }
        }
        return item(count - 1);
    }

    /// <summary>
    /// min inclusive, max exclusive. A stream starts from the engine's random on its first use.
    /// </summary>
    public int RandomInt(int min, int max, RandomSeed seed)
    {
        System.Random random;
        if (!randoms.TryGetValue(seed, out random))
        {
            random = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            randoms.Add(seed, random);
        }
        return random.Next(min, max);
    }
}
