/*
 * Reads and writes the game's settings straight through PlayerPrefs, with defaults for absent
 * keys; nothing is cached, so every getter reads the stored value anew.
 */
using UnityEngine;

/// <summary>
/// The game's settings over PlayerPrefs. Booleans are stored as 1 or 0; a true third argument on
/// a setter writes the settings to disk at once.
/// </summary>
public static class Prefs
{
    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        // Any nonzero stored int reads as true; for an absent key the default is first mapped to 1
        // or 0 and returned as the same bool.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetInt(string key, int value, bool save = false)
    {
        PlayerPrefs.SetInt(key, value);
        Save(save);
    }

    public static void SetFloat(string key, float value, bool save = false)
    {
        PlayerPrefs.SetFloat(key, value);
        Save(save);
    }

    public static void SetString(string key, string value, bool save = false)
    {
        PlayerPrefs.SetString(key, value);
        Save(save);
    }

    public static void SetBool(string key, bool value, bool save = false)
    {
        SetInt(key, value ? 1 : 0, save);
    }

    public static void IncrementInt(string key, int amount)
    {
        // An absent key counts as 0, so adding 2 to it stores 2; this write is not saved to disk
        // at once.
        SetInt(key, GetInt(key) + amount);
    }

    private static void Save(bool save)
    {
        // Without save, the change is held until PlayerPrefs next writes to disk.
        if (save)
        {
            PlayerPrefs.Save();
        }
    }
}
