/*
 * Serves per-language config values from Resources at Localization/<language>/Config, parsed once
 * into a static table on first access. Every accessor calls Initialize itself, so no separate
 * setup call is needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationConfig
{
    static bool isInitialized = false;
    static Dictionary<string, string> dictionary = new Dictionary<string, string>();

    public static string GetString(string key)
    {
        Initialize();
        string result;
        // A missing or empty value logs an error and returns string.Empty, which makes GetInt's
        // Convert.ToInt32 throw a FormatException.
        if (!dictionary.TryGetValue(key, out result) || string.IsNullOrEmpty(result))
        {
            Debug.LogError("The key \"" + key + "\"doesn't exist or is empty.");
            result = string.Empty;
        }
        return result;
    }

    public static int GetInt(string key)
    {
        return Convert.ToInt32(GetString(key));
    }

    public static bool ContainsKey(string key)
    {
        Initialize();
        return dictionary.ContainsKey(key);
    }
    #region ReadTRBFile

    public static void Initialize()
    {
        if (isInitialized)
        {
            return;
        }
        // Set before loading, so a failed load is logged once and later calls see an empty table.
        isInitialized = true;

        TextAsset languageAsset = Resources.Load<TextAsset>("Localization/" + Language.CurrentLanguage + "/Config");
        if (languageAsset != null)
        {
            TextParser.Parse(languageAsset.text, ref dictionary, false);
        }
        else
        {
            Debug.LogError("Load config asset failed.");
        }
        Resources.UnloadAsset(languageAsset);
        languageAsset = null;
    }

    #endregion

}
