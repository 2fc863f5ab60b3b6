/*
 * Reads typed values by key from a save's flat JSON object, handing back the caller's default
 * whenever a key is absent or holds JSON null, so loading an older or partial save falls back to
 * defaults key by key.
 */
using Newtonsoft.Json.Linq;

namespace SaveGame
{
    /// <summary>
    /// Reads items from a save's flat JSON object (key to value).
    /// </summary>
    public class SaveGameJsonLoader : ILoader
    {
        private readonly JObject jobject;

        private SaveGameJsonLoader(JObject jobject)
        {
            this.jobject = jobject;
        }

        public static SaveGameJsonLoader FromJsonObject(JObject jobject)
        {
            // A null object becomes an empty one, so every later load returns its default instead
            // of failing.
            return new SaveGameJsonLoader(jobject ?? new JObject());
        }

        public T LoadItem<T>(string key, T defaultValue)
        {
            T value;
            LoadItem(key, out value, defaultValue);
            return value;
        }

        public bool LoadItem<T>(string key, out T value, T defaultValue)
        {
            JToken token;
            // A null value written by SaveGameJsonSaver is stored as JSON null, and it reads back
            // as missing.
            if (!jobject.TryGetValue(key, out token) || token.Type == JTokenType.Null)
            {
                value = defaultValue;
                return false;
            }
            // A date saved as DateTime.ToBinary reads back as that date.
            value = typeof(T) == typeof(System.DateTime) && token.Type == JTokenType.Integer
                ? (T)(object)System.DateTime.FromBinary((long)token)
                : token.ToObject<T>();
            return true;
        }
    }
}
