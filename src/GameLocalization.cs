using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, read once from Resources/Localization/English; a key without a text
/// is shown as it is.
/// </summary>
public static class GameLocalization
{
    private const string LocalizationPath = "Localization/English";

    private static Dictionary<string, string> _texts;

    public static event Action OnLocalizationChanged;

    public static string Localize(string key)
    {
        if (_texts == null)
        {
            _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>(LocalizationPath).text);
        }
        return _texts.TryGetValue(key, out var text) ? text : key;
    }
}
