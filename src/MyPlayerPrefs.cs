/*
 * Wraps PlayerPrefs and records each key name with a type tag, "I", "F" or "S", so keys can be
 * enumerated later. Reads register keys too, not only writes. The registry is loaded lazily by
 * Init and stored under "KeysList" as JsonUtility JSON per key, joined with "|".
 */
using System.Collections.Generic;
using UnityEngine;

public static class MyPlayerPrefs
{
    internal struct PrefKey
    {
        public string Key, Type;
    }

    static List<PrefKey> keys;

    /// <summary>
    /// Returns early if the key is already listed. Otherwise it appends the key and reserializes
    /// the whole list, so each new key costs a full rewrite of "KeysList".
    /// </summary>
    static void reg(string key, string typ)
    {
        Init();
        foreach (var k in keys)
        {
            if (k.Key == key)
            {
                return;
            }
        }
        PrefKey k1;
        k1 = new PrefKey();
        k1.Key = key;
        k1.Type = typ;
        keys.Add(k1);
        string data = string.Empty;
        foreach (var k in keys)
        {
            if (data != string.Empty)
            {
                data += "|";
            }
            data += JsonUtility.ToJson(k);
        }
        PlayerPrefs.SetString("KeysList", data);
    }

    internal static void Init()
    {
        // Loads the registry only once; later calls reuse the in-memory list.
        if (keys == null)
        {
            keys = new List<PrefKey>();
            var data = PlayerPrefs.GetString("KeysList", string.Empty);
            if (data != string.Empty)
            {
                var arr = data.Split('|');
                foreach (var k in arr)
                {
                    keys.Add(JsonUtility.FromJson<PrefKey>(k));
                }
            }
        }
    }

    internal static PrefKey[] GetKeyList()
    {
        Init();
        // Returns a copy of the list, so callers can delete prefs while iterating it.
        return keys.ToArray();
    }

    internal static void SetInt(string key, int val)
    {
        reg(key, "I");
        PlayerPrefs.SetInt(key, val);
    }

    internal static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    internal static int GetInt(string key, int val)
    {
        reg(key, "I");
        return PlayerPrefs.GetInt(key, val);
    }

    internal static void SetFloat(string key, float val)
    {
        reg(key, "F");
        PlayerPrefs.SetFloat(key, val);
    }

    internal static float GetFloat(string key)
    {
        return GetFloat(key, 0);
    }

    internal static float GetFloat(string key, float val)
    {
        reg(key, "F");
        return PlayerPrefs.GetFloat(key, val);
    }

    internal static void SetString(string key, string val)
    {
        reg(key, "S");
        PlayerPrefs.SetString(key, val);
    }

    internal static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    internal static string GetString(string key, string val)
    {
        reg(key, "S");
        return PlayerPrefs.GetString(key, val);
    }

    internal static bool HasKey(string key)
    {
        // Unlike the getters, this does not register the key.
        return PlayerPrefs.HasKey(key);
    }

    internal static void DeleteAll()
    {
        // The in-memory registry is cleared too; the stored "KeysList" is removed along with all
        // other prefs.
        PlayerPrefs.DeleteAll();
        if (keys != null)
        {
            keys.Clear();
        }
    }
}
