// Stand-in for the Unity engine: player preferences kept in a file, and the device id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedPath;

        internal static string DefaultPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityEngine.Player", "PlayerPrefs.txt");
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            if (Values.TryGetValue(key, out value) && value is string)
            {
                return (string)value;
            }
            return defaultValue;
        }

        public static int GetInt(string key)
        {
            object value;
            if (Values.TryGetValue(key, out value) && value is int)
            {
                return (int)value;
            }
            return 0;
        }

        public static float GetFloat(string key)
        {
            object value;
            if (Values.TryGetValue(key, out value) && value is float)
            {
                return (float)value;
            }
            return 0f;
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        /// <summary>
        /// Each set, each DeleteAll and each DeleteKey that removes a key rewrites the whole file
        /// at once in this stub, unlike Unity, which keeps changes in memory until PlayerPrefs.Save
        /// is called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = Player.PlayerPrefsPath;
                if (values == null || loadedPath != path)
                {
                    values = Load(path);
                    loadedPath = path;
                }
                return values;
            }
        }

        private static Dictionary<string, object> Load(string path)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return result;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                if (parts[0] == "i")
                {
                    result[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "f")
                {
                    result[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                }
                else
                {
                    result[key] = Unescape(parts[2]);
                }
            }
            return result;
        }

        private static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "i" : (pair.Value is float ? "f" : "s");
                string value = type == "s" ? Escape((string)pair.Value) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(value).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedPath)));
            File.WriteAllText(loadedPath, text.ToString());
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    c = s[i] == 't' ? '\t' : (s[i] == 'n' ? '\n' : (s[i] == 'r' ? '\r' : s[i]));
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub gives a random GUID kept in a file beside the prefs file, so a deleted file or
        /// another Player.PlayerPrefsPath gives a new id, unlike Unity, which derives the
        /// identifier from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Player.PlayerPrefsPath + ".device";
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }
}
