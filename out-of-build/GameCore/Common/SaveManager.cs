/*
 * Saves integers and strings for one player in PlayerPrefs by adding the current Player.id in
 * front of every key, so each id gets its own set of values. The setters write and flush to disk
 * at once. The getters check for the prefixed key first: a missing int gives back the caller's
 * default, and a missing string gives back an empty string.
 */
using GameCore.Common;
using GameCore.Data;
using UnityEngine;

namespace GameCore.Common
{
    public class SaveManager : MonoBehaviour
    {
        public class Keys
        {
            public static string PlayerName = "Player_Name";
            public static string SoundsBundle = "sounds_loaded_version_";

            public static string MusicOnOffValue = "MusicOnOffValue";
            public static string SoundOnOffValue = "SoundOnOffValue";
            public static string HighPerformanceMod = "HighPerformanceMod";

            public static string SettingsTab = "settings_tab";
        }

        void Awake()
        {
            BaseInitialization();
        }

        /// <summary>
        /// Save runs after every write, so the value reaches disk at once instead of waiting for
        /// the application to quit.
        /// </summary>
        public static void SetSaveInt(string key, int value)
        {
            PlayerPrefs.SetInt(PlayerKey(key), value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The HasKey check is what returns def for a missing key; without it, GetInt would give
        /// back PlayerPrefs' own default of zero.
        /// </summary>
        public static int GetSaveInt(string key, int def)
        {
            if (!PlayerPrefs.HasKey(PlayerKey(key)))
                return def;

            return PlayerPrefs.GetInt(PlayerKey(key));
        }

        public static void SetSaveString(string key, string value)
        {
            PlayerPrefs.SetString(PlayerKey(key), value);
            PlayerPrefs.Save();
        }

        public static string GetSaveString(string key)
        {
            if (!PlayerPrefs.HasKey(PlayerKey(key)))
                return string.Empty;

            return PlayerPrefs.GetString(PlayerKey(key));
        }

        /// <summary>
        /// The stored key is the id, an underscore, then the key. For example, Player.id 7 with
        /// "settings_tab" becomes "7_settings_tab", so values saved under one id are not seen under
        /// another.
        /// </summary>
        public static string PlayerKey(string key)
        {
            return string.Format("{0}_{1}", Player.id.ToString(), key);
        }
        public void BaseInitialization() { }
    }
}
