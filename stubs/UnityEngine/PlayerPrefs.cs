// Stand-in for Unity's UnityEngine.PlayerPrefs (engine host, not rebuilt): a key/value store kept in a JSON file under persistentDataPath, written on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, JsonElement> values;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                string path = Path.Combine(Application.persistentDataPath, FileName);
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? new Dictionary<string, JsonElement>()
                    : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        static void Put(string key, object v) => Values[key] = JsonSerializer.SerializeToElement(v);

        public static void SetInt(string key, int value) => Put(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;

        public static void Save()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values));
        }

        // Drops the cache; the next call reads the file again.
        internal static void Reset() => values = null;
    }
}
