/*
 * Takes saved values by key; SaveGameJsonSaver stores them as JSON.
 */
namespace SaveGame
{
    public interface ISaver
    {
        void SaveItem<T>(string key, T value);
    }
}
