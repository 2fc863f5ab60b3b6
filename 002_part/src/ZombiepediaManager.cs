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

    private bool allZombiesUnlocked;

    public void UnlockAllZombies()
    {
        allZombiesUnlocked = true;
    }
}
