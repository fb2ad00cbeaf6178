// Stands in for the community EncryptedPlayerPrefs script (with its PlayerPrefsX-style bool and array
// methods): every value is kept as a plain string in UnityEngine.PlayerPrefs, arrays as JSON arrays.
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

    public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }

    public static void DeleteAll() { PlayerPrefs.DeleteAll(); }

    public static string GetString(string key) { return GetString(key, ""); }

    public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }

    public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        // Ints are read from the same plain string store, so text that is not an invariant-culture
        // integer gives defaultValue.
        return int.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value) { PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

    public static bool GetBool(string key, bool defaultValue) { return GetInt(key, defaultValue ? 1 : 0) != 0; }

    public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }

    /// <summary>A missing key gives defaultSize copies of defaultValue.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize) { return GetArray(key, defaultValue, defaultSize); }

    public static void SetIntArray(string key, int[] value) { PlayerPrefs.SetString(key, JsonSerializer.Serialize(value)); }

    public static string[] GetStringArray(string key, string defaultValue, int defaultSize) { return GetArray(key, defaultValue, defaultSize); }

    public static void SetStringArray(string key, string[] value) { PlayerPrefs.SetString(key, JsonSerializer.Serialize(value)); }

    private static T[] GetArray<T>(string key, T defaultValue, int defaultSize)
    {
        if (!PlayerPrefs.HasKey(key))
            return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
        return JsonSerializer.Deserialize<T[]>(PlayerPrefs.GetString(key, "null"));
    }
}
