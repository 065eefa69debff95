// Stand-in for the game engine's device and storage services (UnityEngine): Application, Screen, Random,
// PlayerPrefs (a JSON file under persistentDataPath), JsonUtility and Handheld.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>Application paths; the host sets the data folder.</summary>
    public static class Application
    {
        /// <summary>
        /// This defaults to the system temp folder, whereas Unity gives a fixed folder per
        /// application.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = Path.GetTempPath();
    }

    /// <summary>Screen size in pixels; the host may set it.</summary>
    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, where Screen.width and height are read-only and follow the actual display,
        /// these can be set and start at fixed portrait values.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>Seeded random numbers.</summary>
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);

        /// <summary>Int in [min, max) (min when max &lt;= min).</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        /// <summary>Float in [min, max].</summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    /// <summary>Key-value store saved to persistentDataPath/prefs.json on every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Data
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Data data = new Data();

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        /// <summary>Clears (memory and file) or reloads from the file.</summary>
        internal static void Load(bool clear)
        {
            data = new Data();
            if (clear) File.Delete(FilePath);
            else if (File.Exists(FilePath)) data = JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath));
        }

        /// <summary>
        /// Every Set and DeleteKey rewrites the file at once, whereas Unity defers writes until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(data));

        static void Remove(string key)
        {
            data.Ints.Remove(key);
            data.Floats.Remove(key);
            data.Strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0) => data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => data.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => data.Ints.ContainsKey(key) || data.Floats.ContainsKey(key) || data.Strings.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Remove(key);
            data.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            data.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            data.Strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }
    }

    /// <summary>JSON of public fields (properties are left out).</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    ti =>
                    {
                        if (ti.Kind != JsonTypeInfoKind.Object) return;
                        for (int i = ti.Properties.Count - 1; i >= 0; i--)
                        {
                            if (ti.Properties[i].AttributeProvider is System.Reflection.PropertyInfo) ti.Properties.RemoveAt(i);
                        }
                    }
                }
            }
        };

        /// <summary>
        /// Private SerializeField fields, which Unity's JsonUtility writes, are left out here, and
        /// dictionaries, which Unity skips, are written.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>The device: vibration does nothing here.</summary>
    public static class Handheld
    {
        public static void Vibrate() { }
    }
}
