// Stand-in for UnityEngine.PlayerPrefs (Unity engine): values kept in "playerprefs.json" under
// Application.persistentDataPath, read on first use and written by Save (and on Application.Quit).
// Ints are JSON integers, floats JSON reals, strings JSON strings; a getter of another kind answers the
// default, as in Unity.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every getter and setter goes through one shared JObject, which is loaded lazily. Changes
    /// stay in memory until Save, and Forget makes the next access read the file again. If the file
    /// cannot be read, a warning is logged and the store starts empty, and the next Save writes
    /// over that file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static JObject s_Values;

        internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static JObject Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new JObject();
                string file = FilePath;
                if (File.Exists(file))
                {
                    try
                    {
                        using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { FloatParseHandling = FloatParseHandling.Double })
                        {
                            JObject read = JObject.Load(reader);
                            s_Values = read;
                        }
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
                    }
                }
                return s_Values;
            }
        }

        // forgets the values held in memory so that the file is read again (EngineLoop.Reset)
        internal static void Forget() { s_Values = null; }

        public static void SetInt(string key, int value) { Values[key] = new JValue((long)value); }
        public static void SetFloat(string key, float value) { Values[key] = new JValue((double)value); }
        public static void SetString(string key, string value) { Values[key] = new JValue(value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            JToken t;
            if (key != null && Values.TryGetValue(key, out t) && t.Type == JTokenType.Integer) return (int)(long)t;
            return defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            JToken t;
            if (key != null && Values.TryGetValue(key, out t) && t.Type == JTokenType.Float) return (float)(double)t;
            return defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            JToken t;
            if (key != null && Values.TryGetValue(key, out t) && t.Type == JTokenType.String) return (string)t;
            return defaultValue;
        }

        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (key != null) Values.Remove(key); }

        public static void DeleteAll() { Values.RemoveAll(); }

        public static void Save()
        {
            string file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, Values.ToString(Formatting.Indented));
        }
    }
}
