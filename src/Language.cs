/*
 * Localizes a UI Text once, when its component wakes. It loads the current language's string table
 * and font settings into static state. It then applies the font, style, line spacing, color or
 * outline chosen by the inspector fields, fills the text from a key and removes itself. The static
 * side works out the current language from the saved preference, the system language or a
 * fallback. It parses that language's file, merges in platform-specific texts, and reads the
 * numbered Config.Font entries as JSON into parallel arrays indexed by FontType value. Initialize
 * must run before any lookup: Awake calls it, and setting CurrentLanguage makes the next call
 * reload.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[AddComponentMenu("Brarolia/Language")]
[RequireComponent(typeof(UnityEngine.UI.Text))]
public class Language : MonoBehaviour
{
    /// <summary>
    /// Accepted values of the "style" field in each font config; Awake compares by string, so the
    /// constant values, not the member names, must match the config text.
    /// </summary>
    private static class FontSytleType
    {
        public const string DoNotChange = "DoNotChange";
        public const string AlwaysNormal = "AlwaysNormal";
        public const string AlwaysBlod = "AlwaysBold";
    }
    /// <summary>
    /// Font name that Initialize turns into a null slot, which tells Awake to keep the Text's
    /// current font.
    /// </summary>
    public static string defaultFontName = "Arial";
    /// <summary>
    /// Fonts loaded by name, kept across language changes so a font named by several configs or
    /// reloads is loaded from Resources only once.
    /// </summary>
    private static Dictionary<string, Font> loadedFont = new Dictionary<string, Font>();
    /// <summary>
    /// Each value is an index into the font arrays built from Config.Font0, Config.Font1 and so on;
    /// DoNotChange is 10, so it falls outside the arrays unless there are at least eleven configs.
    /// </summary>
    public enum FontType
    {
        DefaultFont = 0,
        LightFont = 1,
        NumberFont = 2,
        InputFont = 3,
        DoNotChange = 10,
    }

    /// <summary>
    /// Outline presets; each named value has a fixed outline color in SetEffect and, through
    /// textColorMap, a text color.
    /// </summary>
    public enum TextEffectType
    {
        None = 0,
        Brown = 101,
        Green = 102,
        Orange = 103,
        Blue = 104,
        DarkBrown = 105,
        Red = 106,
        Custom = 10000,
    }

    public enum TextColorType
    {
        Default = 0,
        Brown = 101,
        Green = 102,
        Orange = 103,
        Black = 104,
        DarkBrown = 105,
        Red = 106,
        Custom = 10000,
    }

    /// <summary>
    /// Parallel arrays filled by Initialize, one slot per Config.Font entry, indexed by FontType
    /// value.
    /// </summary>
    private static Font[] fonts;
    private static string[] styleTypes;
    private static float[] outlineRates;
    private static float[] lineSpacingRates;

    [Tooltip("key只能为语言包中的key.")]
    public string key;
    public FontType font;
    public TextEffectType effect;
    public bool wrap;

    [Tooltip("仅在没有设置字体时有效.")]
    public bool effectEnabled;

    /// <summary>
    /// Read only when effect is Custom: as the outline color, or, with the default font and effects
    /// disabled, as the text color with alpha forced to 1.
    /// </summary>
    public Color color = Color.black;
    public TextColorType textColor;

    private UnityEngine.UI.Text text;
    /// <summary>
    /// Key to translated text for the current language; replaced by a new empty table whenever
    /// CurrentLanguage is set.
    /// </summary>
    private static Dictionary<string, string> dictionary = new Dictionary<string, string>();
    /// <summary>
    /// Effect-to-color pairs used when a colored outline is turned into plain text color.
    /// </summary>
    private static Dictionary<TextEffectType, TextColorType> textColorMap = new Dictionary<TextEffectType, TextColorType>();

    /// <summary>
    /// Initialize comes first because the font arrays it fills are read below, and the outline
    /// distance uses the Text's font size as authored.
    /// </summary>
    void Awake()
    {
        Initialize();

        text = gameObject.GetComponent<UnityEngine.UI.Text>();
        // Stays 1 when the font index is outside the arrays, so the outline then uses the unscaled
        // distance.
        float outlineRate = 1;

        int fontNameIndex = (int)font;
        // Example: with four font configs, DoNotChange (10) skips this whole block, leaving font,
        // style and spacing as authored.
        if (fontNameIndex < fonts.Length && fontNameIndex >= 0)
        {
            // Multiplies instead of assigning, so the authored spacing is scaled by the config's
            // lineSpacing rate.
            text.lineSpacing *= lineSpacingRates[fontNameIndex];
            if (fonts[fontNameIndex] != null)
            {
                text.font = fonts[fontNameIndex];
            }
            else
            {
                // 处理字体使用默认字体的情况
                if (!effectEnabled && effect != TextEffectType.None)
                {
                    // With the default font and effects disabled, the outline preset becomes a
                    // text color instead; effect is then cleared so no Outline is added below.
                    if (effect == TextEffectType.Custom)
                    {
                        color.a = 1;
                        text.color = color;
                    }
                    else
                    {
                        TextColorType colorType;
                        // Blue maps to Black here; None never reaches this lookup and Custom is
                        // handled above.
                        if (textColorMap.TryGetValue(effect, out colorType))
                        {
                            text.color = GetTextColor(colorType);
                        }
                        else
                        {
                            Debug.LogError("Unknow effect type:" + (int)effect);
                        }
                    }
                    effect = TextEffectType.None;
                }
            }

            // A config without a "style" field stores an empty string, which lands in the default
            // branch and is logged.
            switch (styleTypes[fontNameIndex])
            {
                case FontSytleType.AlwaysNormal:
                    text.fontStyle = FontStyle.Normal;
                    break;
                case FontSytleType.AlwaysBlod:
                    text.fontStyle = FontStyle.Bold;
                    break;
                case FontSytleType.DoNotChange:
                    break;
                default:
                    Debug.LogError(styleTypes[fontNameIndex] + "拼写有误, 请检查语言包.");
                    break;
            }
            outlineRate = outlineRates[fontNameIndex];
        }

        // Custom uses the inspector color; every other value picks a preset, and None adds no
        // component.
        if (effect == TextEffectType.Custom)
        {
            SetEffect(gameObject, color, text.fontSize, outlineRate);
        }
        else
        {
            SetEffect(gameObject, effect, text.fontSize, outlineRate);
        }

        // Trimming comes before the overflow and lookup checks, so a key of only spaces counts as
        // empty.
        if (key != null)
        {
            key = key.Trim();
        }

        // Wrapped text wraps and truncates; unwrapped localized text overflows horizontally so
        // longer translations are not cut; with neither, the authored overflow settings stay.
        if (wrap)
        {
            this.text.horizontalOverflow = UnityEngine.HorizontalWrapMode.Wrap;
            this.text.verticalOverflow = UnityEngine.VerticalWrapMode.Truncate;
        }
        else if (!string.IsNullOrEmpty(key))
        {
            this.text.horizontalOverflow = UnityEngine.HorizontalWrapMode.Overflow;
            this.text.verticalOverflow = UnityEngine.VerticalWrapMode.Truncate;
        }

        if (!string.IsNullOrEmpty(key))
        {
            string text = GetText(key);
            // A translation inside a size tag also sets the font size, e.g. "<size=24>Hi</size>":
            // Substring(6, 2) reads "24", so the tag must hold exactly two digits.
            if (text.StartsWith("<size=") && text.EndsWith("</size>"))
            {
                var size = Convert.ToInt32(text.Substring(6, 2));
                var value = text.Substring(9, text.Length - 16);
                this.text.fontSize = size;
            }
            
            this.text.text = text;

        }

        // Removes only this component once setup is done; the Text and any Outline added here
        // stay.
        Destroy(this);
    }

    /// <summary>
    /// Set before loading, so a failed load is not retried; cleared by the CurrentLanguage setter.
    /// </summary>
    static bool isInitialized = false;
    /// <summary>
    /// Loads the table from Resources at Localization/&lt;language&gt;/Language, applying platform
    /// word replacements to the raw text before parsing, then merges in the platform's extra texts.
    /// The merge must come before reading the Config.Font entries so that platform-supplied font
    /// configs are seen by GetArray.
    /// </summary>
    public static void Initialize()
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;

        Debug.Log("[Localization]：当前语言为:" + CurrentLanguage);

        // 加载翻译文件
        TextAsset languageAsset = Resources.Load<TextAsset>("Localization/" + CurrentLanguage + "/Language");
        if (languageAsset != null)
        {
            string filetext = SpecialLanguage.ReplaceTexts(languageAsset.text);
            TextParser.Parse(filetext, ref dictionary, false);
            // 增加特殊渠道
            Utils.MergeDictionary(dictionary, SpecialLanguage.GetTexts(), true);
        }
        else
        {
            Debug.LogError("读取资源失败.");
        }
        Resources.UnloadAsset(languageAsset);
        languageAsset = null;

        // 加载字体配置
        string[] fontConfigs = GetArray("Config.Font");
        // No Config.Font0 gives zero-length arrays, and every FontType then falls outside them in
        // Awake.
        int fontConfigCount = fontConfigs.Length;
        fonts = new Font[fontConfigCount];
        styleTypes = new string[fontConfigCount];
        outlineRates = new float[fontConfigCount];
        lineSpacingRates = new float[fontConfigCount];
        for (int i = 0; i < fontConfigCount; i++)
        {
            // Each entry is a JSON object with name, style, outline and lineSpacing; absent fields
            // default to an empty string or 0.
            var jsonData = JsonMapper.ToObject(fontConfigs[i]);
            var fontName = JsonUtils.GetString(jsonData, "name", string.Empty);

            // The cache is checked before the default name, and the default name is never cached,
            // so it always yields a null slot.
            if (loadedFont.ContainsKey(fontName))
            {
                fonts[i] = loadedFont[fontName];
            }
            else if (fontName == defaultFontName)
            {
                fonts[i] = null;
            }
            else
            {
                fonts[i] = loadedFont[fontName] = Resources.Load<Font>("Fonts/" + fontName);

                // Requests the current language's glyph set into a newly loaded font's texture, so
                // those characters are ready before first use; fonts taken from the cache skip
                // this.
                var allChars = SupportedLanguages.GetAllChars(CurrentLanguage);
                if (!string.IsNullOrEmpty(allChars))
                {
                    // 自定义字体增加
                    fonts[i].RequestCharactersInTexture(allChars);
                    Debug.Log(fontName + " RequestCharactersInTexture" + fonts[i].material.mainTexture.width + "," + fonts[i].material.mainTexture.height);
                }
            }

            styleTypes[i] = JsonUtils.GetString(jsonData, "style", string.Empty);
            outlineRates[i] = JsonUtils.GetFloat(jsonData, "outline", 0);
            lineSpacingRates[i] = JsonUtils.GetFloat(jsonData, "lineSpacing", 0);
        }

        // 文本颜色对应
        InitColorMap();
    }

    /// <summary>
    /// 获取某一个Key的翻译
    /// </summary>
    public static string GetText(string key)
    {
        // Never returns null: a missing key or an empty value gives string.Empty and logs a
        // warning.
        string value;
        if (!dictionary.TryGetValue(key, out value) || string.IsNullOrEmpty(value))
        {
            Debug.LogWarning("The key \"" + key + "\"doesn't exist or is empty.");
            value = string.Empty;
        }
        return value;
    }

    /// <summary>
    /// 尝试获取翻译
    /// </summary>
    public static bool TryGetText(string key, out string text)
    {
        // Tests presence only, so a key mapped to an empty string returns true with empty text,
        // and GetText also logs a warning.
        if (ContainsKey(key))
        {
            text = GetText(key);
            return true;
        }
        else
        {
            text = null;
            return false;
        }
    }

    /// <summary>
    /// 获取某类Key的翻译
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string[] GetArray(string key)
    {
        // Probes key+"0", key+"1", and so on, stopping at the first absent index; e.g. with only
        // Config.Font0, Config.Font1 and Config.Font3 present, the result has two entries.
        List<string> values = new List<string>();

        int count = 0;
        string Key = key + count;
        while (ContainsKey(Key))
        {
            values.Add(GetText(Key));
            count++;
            Key = key + count;
        }

        return values.ToArray();
    }

    public static bool ContainsKey(string key)
    {
        return dictionary.ContainsKey(key);
    }

    static string mCurrentLanauage;
    /// <summary>
    /// Resolved lazily and cached. A saved "User.Language" preference wins and is used as stored.
    /// Otherwise the system language, asked of NativeInterface when Unity reports Unknown, goes
    /// through SystemMap and is kept only if it is in SupportedLanguages.List; failing that,
    /// English if listed, else the first listed language.
    /// </summary>
    public static string CurrentLanguage
    {
        get
        {
            if (string.IsNullOrEmpty(mCurrentLanauage))
            {
                mCurrentLanauage = PlayerPrefs.GetString("User.Language", string.Empty);
                if (string.IsNullOrEmpty(mCurrentLanauage))
                {
                    SystemLanguage language = Application.systemLanguage;

                    if (language == SystemLanguage.Unknown)
                    {
                        language = NativeInterface.GetSystemLanguage();
                    }

                    // 根据SystemLanguage获取相应的语言, 否则返回List[0]
                    if (!SupportedLanguages.SystemMap.TryGetValue(language, out mCurrentLanauage) || Array.IndexOf(SupportedLanguages.List, mCurrentLanauage) < 0)
                    {
                        // 默认英语
                        if (Array.IndexOf(SupportedLanguages.List, SupportedLanguages.English) >= 0)
                        {
                            mCurrentLanauage = SupportedLanguages.English;
                        }
                        else
                        {
                            mCurrentLanauage = SupportedLanguages.List[0];
                        }
                    }
                }
            }
            return mCurrentLanauage;
        }

        set
        {
            // Clears the table and the init flag so the next Initialize loads the new language,
            // and saves the choice; the font arrays and the font cache stay until that reload.
            mCurrentLanauage = value;
            isInitialized = false;
            dictionary = new Dictionary<string, string>();
            PlayerPrefs.SetString("User.Language", mCurrentLanauage);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Adds a new Outline on every call, so two calls on one object stack two outlines; None,
    /// Custom and any unlisted value add nothing.
    /// </summary>
    public static void SetEffect(GameObject target, TextEffectType effect, int fontSize, float rate)
    {
        var effectDistance = GetEffectDistance(fontSize, rate);
        switch (effect)
        {
            case TextEffectType.Brown:
                var outline0 = target.AddComponent<UnityEngine.UI.Outline>();
                outline0.effectColor = new Color32(185, 81, 0, 255);
                outline0.effectDistance = effectDistance;
                break;
            case TextEffectType.Green:
                var outline1 = target.AddComponent<UnityEngine.UI.Outline>();
                outline1.effectColor = new Color32(70, 124, 19, 255);
                outline1.effectDistance = effectDistance;
                break;
            case TextEffectType.Orange:
                var outline2 = target.AddComponent<UnityEngine.UI.Outline>();
                outline2.effectColor = new Color32(215, 106, 18, 255);
                outline2.effectDistance = effectDistance;
                break;
            case TextEffectType.Blue:
                var outline3 = target.AddComponent<UnityEngine.UI.Outline>();
                outline3.effectColor = new Color32(26, 89, 155, 255);
                outline3.effectDistance = effectDistance;
                break;
            case TextEffectType.DarkBrown:
                var outline4 = target.AddComponent<UnityEngine.UI.Outline>();
                outline4.effectColor = new Color32(138, 91, 35, 255);
                outline4.effectDistance = effectDistance;
                break;
            case TextEffectType.Red:
                var outline5 = target.AddComponent<UnityEngine.UI.Outline>();
                outline5.effectColor = new Color32(243, 81, 2, 255);
                outline5.effectDistance = effectDistance;
                break;
            case TextEffectType.None:
            default:
                break;
        }
    }

    // for AdvancedText.cs only
    public Color GetTextColor(TextColorType type)
    {
        // Colors match the SetEffect outline colors of the same name; Default and any unlisted
        // value both give white, and only the unlisted case is logged.
        switch (type)
        {
            case TextColorType.Brown:
                return new Color32(185, 81, 0, 255);
            case TextColorType.Green:
                return new Color32(70, 124, 19, 255);
            case TextColorType.Orange:
                return new Color32(215, 106, 18, 255);
            case TextColorType.Black:
                return UnityEngine.Color.black;
            case TextColorType.DarkBrown:
                return new Color32(138, 91, 35, 255);
            case TextColorType.Red:
                return new Color32(243, 81, 2, 255);
            default:
                Debug.LogError("Unkown Text color:" + (int)type);
                return UnityEngine.Color.white;
            case TextColorType.Default:
                return UnityEngine.Color.white;
        }
    }

    /// <summary>
    /// Custom-color variant: always adds one Outline with the given color unchanged.
    /// </summary>
    public static void SetEffect(GameObject target, Color color, int fontSize, float rate)
    {
        var effectDistance = GetEffectDistance(fontSize, rate);

        var outline = target.AddComponent<UnityEngine.UI.Outline>();
        outline.effectColor = color;
        outline.effectDistance = effectDistance;
    }

    /// <summary>
    /// The distance grows with font size within 1.5 to 4 and is then scaled by the config rate.
    /// Size 40 with rate 0.6 gives 2 × 0.6 = 1.2 on both axes; size 20 is clamped up to 1.5 and
    /// size 100 down to 4.
    /// </summary>
    public static Vector2 GetEffectDistance(int fontSize, float rate)
    {
        return Vector2.one * Mathf.Clamp(fontSize / 20f, 1.5f, 4f) * rate;
    }

    /// <summary>
    /// Uses indexer writes, so repeated Initialize calls overwrite entries instead of throwing on
    /// duplicate keys.
    /// </summary>
    static void InitColorMap()
    {
        textColorMap[Language.TextEffectType.None] = Language.TextColorType.Default;
        textColorMap[Language.TextEffectType.Brown] = Language.TextColorType.Brown;
        textColorMap[Language.TextEffectType.Green] = Language.TextColorType.Green;
        textColorMap[Language.TextEffectType.Orange] = Language.TextColorType.Orange;
        textColorMap[Language.TextEffectType.Blue] = Language.TextColorType.Black;
        textColorMap[Language.TextEffectType.DarkBrown] = Language.TextColorType.DarkBrown;
        textColorMap[Language.TextEffectType.Red] = Language.TextColorType.Red;
    }
}
