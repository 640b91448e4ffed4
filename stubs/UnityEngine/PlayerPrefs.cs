// Stand-in for the Unity engine (services): PlayerPrefs, the small saved settings of the game. A dictionary of
// int, float and string values kept in a file under Application.persistentDataPath ("playerprefs.txt", one
// escaped "kind key value" line each), read when first used and written by Save (and Application.Quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";

        static readonly Dictionary<string, KeyValuePair<char, string>> s_Values = new Dictionary<string, KeyValuePair<char, string>>();
        static string s_LoadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        /// <summary>Reads the file of the current persistentDataPath, if not read yet.</summary>
        static void EnsureLoaded()
        {
            string path = FilePath;
            if (path == s_LoadedFrom)
                return;
            // This stub clears every value not yet saved when persistentDataPath changes, then
            // reads the new file. Unity's PlayerPrefs storage is not tied to that path.
            s_LoadedFrom = path;
            s_Values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3 || parts[0].Length != 1)
                    continue;
                s_Values[Uri.UnescapeDataString(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Uri.UnescapeDataString(parts[2]));
            }
        }

        static void Set(string key, char kind, string value)
        {
            EnsureLoaded();
            s_Values[key] = new KeyValuePair<char, string>(kind, value);
        }

        static bool TryGet(string key, char kind, out string value)
        {
            EnsureLoaded();
            KeyValuePair<char, string> entry;
            if (s_Values.TryGetValue(key, out entry) && entry.Key == kind)
            {
                value = entry.Value;
                return true;
            }
            value = null;
            return false;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            return TryGet(key, 'i', out s) ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            return TryGet(key, 'f', out s) ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value ?? "");
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        /// <summary>A null default comes back as "", as from Unity's native side.</summary>
        public static string GetString(string key, string defaultValue)
        {
            string s;
            return TryGet(key, 's', out s) ? s : defaultValue ?? "";
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return s_Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            s_Values.Remove(key);
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            s_Values.Clear();
        }

        public static void Save()
        {
            EnsureLoaded();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> pair in s_Values)
            {
                sb.Append(pair.Value.Key).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t')
                    .Append(Uri.EscapeDataString(pair.Value.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }
    }
}
