/*
 * Defines the language identifiers that serve as resource folder names and saved preference
 * values, and the languages offered on each platform. It also holds two lookup tables: identifier
 * to server locale tag, and Unity SystemLanguage to identifier. The static constructor picks List
 * from Global.platform and fills both tables. GetAllChars gives the glyph set that
 * Language.Initialize requests into newly loaded custom fonts.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SupportedLanguages
{
    // Represents the Chinese simplified language.
    public const string Chinese = "Chinese";
    // Represents the Chinese traditional language.
    public const string ChineseTraditional = "ChineseTraditional";
    // Represents the Dutch language.
    public const string Dutch = "Dutch";
    // Represents the English language.
    public const string English = "English";
    // Represents the French language.
    public const string French = "French";
    // Represents the German language.
    public const string German = "German";
    // Represents the Indonesian language.
    public const string Indonesian = "Indonesian";
    // Represents the Italian language.
    public const string Italian = "Italian";
    // Represents the Japanese language.
    public const string Japanese = "Japanese";
    // Represents the Korean language.
    public const string Korean = "Korean";
    // Represents the KoreanEA language.
    public const string KoreanEA = "KoreanEA";
    // Represents the Norwegian language.
    public const string Norwegian = "Norwegian";
    // Represents the Polish language.
    public const string Polish = "Polish";
    // Represents the Portuguese language.
    public const string Portuguese = "Portuguese";
    // Represents the Russian language.
    public const string Russian = "Russian";
    // Represents the Spanish language.
    public const string Spanish = "Spanish";
    // Represents the Swedish language.
    public const string Swedish = "Swedish";
    // Represents the Thai language.
    public const string Thai = "Thai";
    // Represents the Turkish language.
    public const string Turkish = "Turkish";
    // Represents the Vietnamese language.
    public const string Vietnamese = "Vietnamese";

    /// <summary>
    /// Per-platform lists; the lists that include English put it first, and CurrentLanguage falls
    /// back to English when listed, otherwise to the first entry.
    /// </summary>
    public static string[] BraroliaList = { English, Chinese, ChineseTraditional, Thai, Vietnamese, Indonesian };
    public static string[] IxnelixList = { English, Dutch, German, French, Italian, Japanese, Korean, Norwegian, Polish, Portuguese, Russian, Spanish, Swedish, Turkish };
    public static string[] LineList = { English, German, Turkish };
    public static string[] TencentList = { Chinese };
    public static string[] EveryAppsList = { KoreanEA };
    public static string[] OneStoreList = { KoreanEA };

    /// <summary>
    /// Assigned only in the static constructor, and only for the six platforms it lists;
    /// CurrentLanguage accepts a system language only if it appears here.
    /// </summary>
    public static string[] List;
    /// <summary>
    /// Every defined identifier, whatever the platform.
    /// </summary>
    public static string[] All = {English, Chinese, ChineseTraditional, Dutch, German, French, Indonesian, Italian, Japanese
                                             , Korean, KoreanEA, Norwegian, Polish, Portuguese, Russian, Spanish, Swedish, Turkish, Thai, Vietnamese};

    /// <summary>
    /// Two identifiers can share a tag: Korean and KoreanEA both map to ko-KR.
    /// </summary>
    public static Dictionary<string, string> ServerMap = new Dictionary<string, string>();
    /// <summary>
    /// Several system languages can map to one identifier: Chinese and ChineseSimplified both give
    /// Chinese.
    /// </summary>
    public static Dictionary<SystemLanguage, string> SystemMap = new Dictionary<SystemLanguage, string>();

    /// <summary>
    /// Runs once, before the first use of any member, so Global.platform must already hold its
    /// final value then; later changes to it are not seen.
    /// </summary>
    static SupportedLanguages()
    {
        switch (Global.platform)
        {
            case Platform.Brarolia:
                List = BraroliaList;
                break;
            case Platform.Ixnelix:
                List = IxnelixList;
                break;
            case Platform.Line:
                List = LineList;
                break;
            case Platform.Tencent:
                List = TencentList;
                break;
            case Platform.EveryApps:
                List = EveryAppsList;
                break;
            case Platform.OneStore:
                List = OneStoreList;
                break;
        }

        // Tags use the language-REGION form.
        ServerMap[English] = "en-US";
        ServerMap[Chinese] = "zh-CN";
        ServerMap[ChineseTraditional] = "zh-TW";
        ServerMap[Dutch] = "nl-NL";
        ServerMap[German] = "de-DE";
        ServerMap[French] = "fr-FR";
        ServerMap[Indonesian] = "id-ID";
        ServerMap[Italian] = "it-IT";
        ServerMap[Japanese] = "ja-JP";
        ServerMap[Korean] = "ko-KR";
        ServerMap[KoreanEA] = "ko-KR";
        ServerMap[Norwegian] = "no-NO";
        ServerMap[Polish] = "pl-PL";
        ServerMap[Portuguese] = "pt-PT";
        ServerMap[Russian] = "ru-RU";
        ServerMap[Spanish] = "es-ES";
        ServerMap[Swedish] = "sv-SE";
        ServerMap[Turkish] = "tr-TR";
        ServerMap[Thai] = "th-TH";
        ServerMap[Vietnamese] = "vi-VN";

        SystemMap[SystemLanguage.English] = English;
        SystemMap[SystemLanguage.Chinese] = Chinese;
        SystemMap[SystemLanguage.ChineseSimplified] = Chinese;
        SystemMap[SystemLanguage.ChineseTraditional] = ChineseTraditional;
        SystemMap[SystemLanguage.Dutch] = Dutch;
        SystemMap[SystemLanguage.German] = German;
        SystemMap[SystemLanguage.French] = French;
        SystemMap[SystemLanguage.Indonesian] = Indonesian;
        SystemMap[SystemLanguage.Italian] = Italian;
        SystemMap[SystemLanguage.Japanese] = Japanese;
        // Korean devices get KoreanEA on the two platforms whose lists hold only KoreanEA, so
        // CurrentLanguage finds a listed language for them.
        SystemMap[SystemLanguage.Korean] = Global.platform == Platform.EveryApps || Global.platform == Platform.OneStore ? KoreanEA : Korean;
        SystemMap[SystemLanguage.Norwegian] = Norwegian;
        SystemMap[SystemLanguage.Polish] = Polish;
        SystemMap[SystemLanguage.Portuguese] = Portuguese;
        SystemMap[SystemLanguage.Russian] = Russian;
        SystemMap[SystemLanguage.Spanish] = Spanish;
        SystemMap[SystemLanguage.Swedish] = Swedish;
        SystemMap[SystemLanguage.Turkish] = Turkish;
        SystemMap[SystemLanguage.Thai] = Thai;
        SystemMap[SystemLanguage.Vietnamese] = Vietnamese;
    }

    /// <summary>
    /// Starts from printable ASCII plus a few control characters and appends extras for some
    /// languages. The result is never empty, so Language.Initialize always requests glyphs for a
    /// newly loaded custom font. A language without a case here, such as Chinese, gets only the
    /// base set.
    /// </summary>
    public static string GetAllChars(string language)
    {
        string allChars = "\x07\b\t\n\v\f\r !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
        switch (language)
        {
            case English:
                allChars +=
                    "©";
                break;
            case German:
                allChars +=
@"©ÄÖÜäöüß";
                break;
            case Thai:
                allChars +=
@"";
                break;
            case Vietnamese:
                // Beyond its own letters, the Vietnamese set adds Latin-1 letters and signs, more
                // accented Latin letters, math and typographic symbols, and box-drawing shapes.
                allChars +=
"¡¢£¤¥¦§¨©ª«¬\u00AD®°±²³´¶¸¹º»¿ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõö÷øùúûüýþÿ" +
@"ĆćČčĐđĞğİıŁłŒœŞşŠšŸŽžƒˆˇˈˉ˘˙˚˛˜˝" +
@"∆Ωμπ" +
@"–—‘’‚“”„†‡•…‰‹›⁄₣™∂∏∑−√∞∫" +
@"╟╠╡╢╣╤╥╦╧╨╩╪╫" +
@"◊○●◘◙";

                // Add Vietnamese private area chars since it is not support superscript number chars.
                allChars +=
"\uF001\uF002₫\u00AD\u00A0·ĂăĨĩŨũƠơƯưẠạẢảẤấẦầẨẩẪẫẬậẮắẰằẲẳẴẵẶặẸẹẺẻẼẽẾếỀềỂểỄễỆệỈỉỊịỌọỎỏỐốỒồỔổỖỗỘộỚớỜờỞởỠỡỢợỤụỦủỨứỪừỬửỮữỰựỲỳỴỵỶỷỸỹ";
                break;
            case Indonesian:
                allChars +=
    @"©";
        break;
        default:
            allChars += string.Empty;
            break;
        }

        return allChars;
    }

}
