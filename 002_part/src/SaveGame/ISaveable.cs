namespace SaveGame
{
    /// <summary>
    /// A part of the game that keeps state in the save. SaveGameService calls CleanupBeforeOnLoad on
    /// every registered saveable, then OnLoad on each; OnSave on a save.
    /// </summary>
    public interface ISaveable
    {
        void CleanupBeforeOnLoad();

        void OnLoad(ILoader loaderLocal, ILoader loaderServer);

        void OnSave(ISaver saverLocal, ISaver saverServer);
    }
}
