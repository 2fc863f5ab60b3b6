namespace SaveGame
{
    public interface ILoader
    {
        /// <summary>
        /// The stored value, or defaultValue when the key is missing.
        /// </summary>
        T LoadItem<T>(string key, T defaultValue);

        /// <summary>
        /// Returns whether the key was stored; value gets defaultValue when it was not.
        /// </summary>
        bool LoadItem<T>(string key, out T value, T defaultValue);
    }
}
