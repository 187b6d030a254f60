// Stand-in for UnityEngine.PlayerPrefs (not Unity's code): keys kept in PlayerPrefs.json in the working folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class PlayerPrefs
{
    private sealed class Store
    {
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
    }

    private static Store s_store;
    private static string s_path;
    private static DateTime s_stamp;

    private static string FilePath => Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.json");

    private static DateTime Stamp(string path) => File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;

    private static Store S
    {
        get
        {
            string path = FilePath;
            DateTime stamp = Stamp(path);
            // Unlike Unity, which serves calls from the preferences held in memory, this reloads
            // the JSON whenever the path or the file's write time changes, so values set but not
            // yet saved are dropped if the file is changed outside Save.
            if (s_store == null || path != s_path || stamp != s_stamp)
            {
                s_store = stamp == DateTime.MinValue ? new Store() : JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
                s_path = path;
                s_stamp = stamp;
            }
            return s_store;
        }
    }

    private static void Remove(string key)
    {
        Store s = S;
        s.Strings.Remove(key);
        s.Ints.Remove(key);
        s.Floats.Remove(key);
    }

    public static void SetString(string key, string value)
    {
        Remove(key);
        S.Strings[key] = value ?? "";
    }

    public static void SetInt(string key, int value)
    {
        Remove(key);
        S.Ints[key] = value;
    }

    public static void SetFloat(string key, float value)
    {
        Remove(key);
        S.Floats[key] = value;
    }

    public static string GetString(string key) => GetString(key, "");

    public static string GetString(string key, string defaultValue) => S.Strings.TryGetValue(key, out string v) ? v : defaultValue;

    public static int GetInt(string key) => GetInt(key, 0);

    public static int GetInt(string key, int defaultValue) => S.Ints.TryGetValue(key, out int v) ? v : defaultValue;

    public static float GetFloat(string key) => GetFloat(key, 0f);

    public static float GetFloat(string key, float defaultValue) => S.Floats.TryGetValue(key, out float v) ? v : defaultValue;

    public static bool HasKey(string key)
    {
        Store s = S;
        return s.Strings.ContainsKey(key) || s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key);
    }

    public static void DeleteKey(string key) => Remove(key);

    public static void DeleteAll()
    {
        Store s = S;
        s.Strings.Clear();
        s.Ints.Clear();
        s.Floats.Clear();
    }

    public static void Save()
    {
        Store s = S;
        File.WriteAllText(s_path, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
        s_stamp = Stamp(s_path);
    }
}
