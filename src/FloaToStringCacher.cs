using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Numbers as text with one decimal, each made once.
/// </summary>
public static class FloaToStringCacher
{
    private static readonly Dictionary<float, string> _cache = new Dictionary<float, string>();

    public static string GetString(float value)
    {
        if (!_cache.TryGetValue(value, out var text))
        {
            text = value.ToString("0.0", CultureInfo.InvariantCulture);
            _cache.Add(value, text);
        }
        return text;
    }
}
