using Newtonsoft.Json.Linq;

namespace SaveGame
{
    /// <summary>
    /// Collects saved items into a flat JSON object (key to value).
    /// </summary>
    public class SaveGameJsonSaver : ISaver
    {
        public SaveGameJsonSaver()
        {
            Json = new JObject();
        }

        public JObject Json { get; private set; }

        public void SaveItem<T>(string key, T value)
        {
            Json[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
    }
}
