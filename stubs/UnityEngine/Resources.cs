// Stand-in for UnityEngine's Resources, TextAsset, Texture2D and Sprite (not Unity's code): assets read from the Resources folder beside the program, and prefabs the host puts there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine;

public class TextAsset : Object
{
    private readonly byte[] _bytes;

    public TextAsset() : this("")
    {
    }

    public TextAsset(string text) => _bytes = Encoding.UTF8.GetBytes(text ?? "");

    internal TextAsset(string name, byte[] bytes)
    {
        this.name = name;
        _bytes = bytes;
    }

    public string text
    {
        get
        {
            int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
        }
    }

    public byte[] bytes => _bytes;

    public override string ToString() => text;
}

public sealed class Sprite : Object
{
    internal Sprite(string name) => this.name = name;
}

public static class Resources
{
    private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
    private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

    private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

    public static Object Load(string path) => Load(path, typeof(Object));

    public static T Load<T>(string path) where T : Object
    {
        return Load(path, typeof(T)) as T;
    }

    internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

    public static Object Load(string path, Type systemTypeInstance)
    {
        if (s_assets.TryGetValue(path.Trim('/'), out Object set) && set && systemTypeInstance.IsInstanceOfType(set))
        {
            return set;
        }
        string dir = Path.Combine(Root, Path.GetDirectoryName(path.Trim('/')) ?? "");
        string file = Path.GetFileName(path.Trim('/'));
        if (!Directory.Exists(dir))
        {
            return null;
        }
        foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
        {
            if (string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase))
            {
                Object asset = FromFile(f, systemTypeInstance);
                if (asset != null)
                {
                    return asset;
                }
            }
        }
        return null;
    }

    public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

    public static T[] LoadAll<T>(string path) where T : Object
    {
        return LoadAll(path, typeof(T)).Cast<T>().ToArray();
    }

    public static Object[] LoadAll(string path, Type systemTypeInstance)
    {
        string dir = Path.Combine(Root, path.Trim('/'));
        if (!Directory.Exists(dir))
        {
            Object single = Load(path, systemTypeInstance);
            return single == null ? new Object[0] : new[] { single };
        }
        var found = new List<Object>();
        foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            Object asset = FromFile(f, systemTypeInstance);
            if (asset != null)
            {
                found.Add(asset);
            }
        }
        return found.ToArray();
    }

    private static Object FromFile(string file, Type type)
    {
        string ext = Path.GetExtension(file).ToLowerInvariant();
        // Only the listed text extensions and .png yield assets here, and a .png becomes a Sprite
        // that holds nothing but its name, whereas Unity loads an image as a Texture2D as its main
        // asset.
        Type kind = TextExtensions.Contains(ext) ? typeof(TextAsset) : ext == ".png" ? typeof(Sprite) : null;
        if (kind == null || !type.IsAssignableFrom(kind))
        {
            return null;
        }
        if (!s_cache.TryGetValue(file, out Object asset) || !asset)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            asset = kind == typeof(Sprite) ? new Sprite(name) : new TextAsset(name, File.ReadAllBytes(file));
            s_cache[file] = asset;
        }
        return asset;
    }
}
