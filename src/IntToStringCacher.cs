using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Whole numbers as text, each made once, so counters redrawn every frame allocate nothing.
/// </summary>
public static class IntToStringCacher
{
    private static readonly Dictionary<int, string> _cache = new Dictionary<int, string>();

    public static string GetString(int value)
    {
        if (!_cache.TryGetValue(value, out var text))
        {
            text = value.ToString(CultureInfo.InvariantCulture);
            _cache.Add(value, text);
        }
        return text;
    }

    public static string GetString(float value)
    {
        return GetString((int) value);
    }
}
