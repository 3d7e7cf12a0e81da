// Replacement for the PlayerPrefsX helper, written from the game's callers: bools as ints 1/0,
// arrays as comma separated invariant-culture text, each under its own PlayerPrefs key.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

    public static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) != 0; }

    /// <summary>
    /// The array setters return nothing here, where PlayerPrefsX returns a bool, and arrays it
    /// saved as base64 bytes do not read back here.
    /// </summary>
    public static void SetBoolArray(string key, bool[] values) { Set(key, values, v => v ? "1" : "0"); }

    public static bool[] GetBoolArray(string key) { return Get(key, s => s == "1"); }

    public static void SetIntArray(string key, int[] values) { Set(key, values, v => v.ToString(CultureInfo.InvariantCulture)); }

    public static int[] GetIntArray(string key) { return Get(key, s => int.Parse(s, CultureInfo.InvariantCulture)); }

    public static void SetFloatArray(string key, float[] values) { Set(key, values, v => v.ToString("R", CultureInfo.InvariantCulture)); }

    public static float[] GetFloatArray(string key) { return Get(key, s => float.Parse(s, CultureInfo.InvariantCulture)); }

    static void Set<T>(string key, T[] values, Func<T, string> format)
    {
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => format(v))));
    }

    static T[] Get<T>(string key, Func<string, T> parse)
    {
        string text = PlayerPrefs.GetString(key, "");
        return text.Length == 0 ? new T[0] : Array.ConvertAll(text.Split(','), s => parse(s));
    }
}
