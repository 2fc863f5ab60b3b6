using UnityEngine;

/// <summary>
/// Notes which version of the game ran before this one, before the save is loaded.
/// </summary>
public class Migration
{
    private const string LastVersionKey = "Migration.LastVersion";

    private static readonly Migration instance = new Migration();

    public static Migration Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Packs bought in a version before the packs changed, which the player gets back, and whether
    /// the player had paid for any: set when such a save is migrated, which no version of the save
    /// in this build needs.
    /// </summary>
    public int PacksToRefund { get; private set; }

    public bool IsPayingUser { get; private set; }

    public void ReadData()
    {
        var previousVersion = PlayerPrefs.GetString(LastVersionKey, string.Empty);
        if (previousVersion != Game.ApplicationVersionLong)
        {
            Debug.Log("Migration from version '" + previousVersion + "' to " + Game.ApplicationVersionLong);
            PlayerPrefs.SetString(LastVersionKey, Game.ApplicationVersionLong);
        }
    }
}
