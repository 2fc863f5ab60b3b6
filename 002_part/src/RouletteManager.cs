/*
 * A singleton reader for "roulette_" keys that keeps no data: clearing does nothing and loading
 * always reports success.
 */
using System.Collections.Generic;

public class RouletteManager : CommonReader
{
    private static readonly RouletteManager instance = new RouletteManager();

    private RouletteManager() : base("roulette_")
    {
    }

    public static RouletteManager Instance
    {
        get { return instance; }
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }
}
