using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, from Resources/Localization/&lt;language&gt;.json, with English for a
/// language that has no file. A missing key gives the key itself.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager instance;

    private readonly Dictionary<string, string> texts;

    private LocalizationManager()
    {
        var asset = Resources.Load<TextAsset>("Localization/" + Application.systemLanguage) ?? Resources.Load<TextAsset>("Localization/" + SystemLanguage.English);
        texts = asset != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) : new Dictionary<string, string>();
    }

    public static LocalizationManager Instance
    {
        get { return instance ?? (instance = new LocalizationManager()); }
    }

    public string Get(string key)
    {
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
