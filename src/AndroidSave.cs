/*
 * Every setter records its key in a newline-joined list under "CloudSave_KEYS" before writing the
 * prefixed value. The getters read the prefixed key directly and return the caller's default when
 * it is absent. ResetAllValues walks that list to delete the values, then deletes the list itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Android back end of PM.CloudSave: a key/value store kept in PlayerPrefs under a "CloudSave_"
/// prefix, with the list of its keys, so ResetAllValues removes only what it stored.
/// </summary>
public static class AndroidSave
{
    private const string prefix = "CloudSave_";
    private const string keysKey = prefix + "KEYS";
    private const char keySeparator = '\n';

    public static bool isAvalible
    {
        get { return true; }
    }

    public static void SetInt(string key, int value)
    {
        Remember(key);
        PlayerPrefs.SetInt(prefix + key, value);
    }

    public static void SetString(string key, string value)
    {
        Remember(key);
        PlayerPrefs.SetString(prefix + key, value);
    }

    public static void SetFloat(string key, float value)
    {
        Remember(key);
        PlayerPrefs.SetFloat(prefix + key, value);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(prefix + key, defaultValue);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(prefix + key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(prefix + key, defaultValue);
    }

    public static void Synchronize()
    {
        PlayerPrefs.Save();
    }

    public static void ResetAllValues()
    {
        // Only keys that went through a setter are found here, so other PlayerPrefs entries stay
        // untouched.
        foreach (string key in StoredKeys())
        {
            PlayerPrefs.DeleteKey(prefix + key);
        }
        PlayerPrefs.DeleteKey(keysKey);
        // Persists the deletions to disk, as Synchronize does.
        PlayerPrefs.Save();
    }

    private static List<string> StoredKeys()
    {
        string joined = PlayerPrefs.GetString(keysKey, string.Empty);
        // An empty string gives an empty list, because Split would return one empty entry.
        return joined.Length == 0 ? new List<string>() : new List<string>(joined.Split(keySeparator));
    }

    private static void Remember(string key)
    {
        List<string> keys = StoredKeys();
        // The list is rewritten only when the key is new, so setting "a" twice leaves "a" in the
        // list once.
        if (!keys.Contains(key))
        {
            keys.Add(key);
            PlayerPrefs.SetString(keysKey, string.Join(keySeparator.ToString(), keys));
        }
    }
}
