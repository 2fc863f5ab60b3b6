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
