// Stand-in for the Unity engine: PlayerPrefs, values kept by key in the file PlayerPrefs.txt under
// Application.persistentDataPath (Save writes it; the first Get after a fresh world reads it back).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        /// <summary>The values, read from the file the first time.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            string key = Uri.UnescapeDataString(parts[0]);
                            string value = Uri.UnescapeDataString(parts[2]);
                            values[key] = parts[1] == "int" ? (object)int.Parse(value) : value;
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int intValue ? intValue : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object value) && value is string stringValue ? stringValue : defaultValue;
        }

        /// <summary>
        /// Only Save writes the file here; Unity also writes its prefs to disk when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + (pair.Value is int ? "int" : "string") + "\t" + Uri.EscapeDataString(pair.Value.ToString()));
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// Not part of Unity's API: dropping the cache makes the next access read the file again,
        /// as a fresh start does.
        /// </summary>
        internal static void Reset()
        {
            values = null;
        }
    }
}
