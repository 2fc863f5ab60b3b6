using System;
using SaveGame;

/// <summary>
/// The player's fuel, spent on battles. It is saved in the server save as "StaminaManager.stamina".
/// </summary>
public class StaminaManager : ISaveable
{
    private static StaminaManager instance = new StaminaManager();

    public static StaminaManager Instance
    {
        get { return instance; }
    }

    public event Action StaminaChanged = delegate { };

    public int Stamina { get; private set; }

    private int stash;

    public void AddToStash(int amount)
    {
        stash += amount;
    }

    /// <summary>
    /// Moves up to amount from the stash into the stamina.
    /// </summary>
    public void AddFromStash(int amount)
    {
        amount = Math.Min(amount, stash);
        stash -= amount;
        Add(amount);
    }

    public void Add(int amount)
    {
        Stamina += amount;
        StaminaChanged();
    }

    public void Remove(int amount)
    {
        Stamina -= amount;
        StaminaChanged();
    }

    void ISaveable.CleanupBeforeOnLoad()
    {
        Stamina = 0;
        stash = 0;
    }

    void ISaveable.OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        Stamina = loaderServer.LoadItem("StaminaManager.stamina", 0);
        stash = loaderServer.LoadItem("StaminaManager.stash", 0);
        StaminaChanged();
    }

    void ISaveable.OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem("StaminaManager.stamina", Stamina);
        saverServer.SaveItem("StaminaManager.stash", stash);
    }
}
