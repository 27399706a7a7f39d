/*
 * Wraps PlayerPrefs. Get returns the stored value, or the given default when the key has none, and
 * each Set writes to disk at once through PlayerPrefs.Save.
 */
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Saved values, kept across runs in PlayerPrefs.
    /// </summary>
    public static class Record
    {
        public static int Get(string key, int def)
        {
            return PlayerPrefs.GetInt(key, def);
        }

        public static string Get(string key, string def)
        {
            return PlayerPrefs.GetString(key, def);
        }

        public static void Set(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public static void Set(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
