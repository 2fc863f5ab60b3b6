using System.Collections.Generic;

/// <summary>
/// The zombies the player has opened in the zombiepedia.
/// </summary>
public class ZombiepediaManager
{
    private static readonly ZombiepediaManager instance = new ZombiepediaManager();

    public static ZombiepediaManager Instance
    {
        get { return instance; }
    }

    public bool AllZombiesUnlocked { get; private set; }

    public void UnlockAllZombies()
    {
        AllZombiesUnlocked = true;
    }
}
