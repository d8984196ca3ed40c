/*
 * Converts between the game's Language enum, Unity's detected SystemLanguage and a display name
 * for each language. GetName and ToLanguage are separate extension methods that share no state,
 * and both fall back to English for anything they don't list.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;
using Object = UnityEngine.Object;

public static class LanguageExtensions
{
    //Return a language name if the enum value is passed in
    public static string GetName(this Language lang)
    {
        // Each name is written in its own language rather than in English, so a player can find
        // theirs whatever the current setting.
        switch (lang)
        {
            case Language.DE:
                return "Deutsch";
            case Language.EN:
                return "English";
            case Language.ES:
                return "Español";
            case Language.FR:
                return "Français";
            case Language.IT:
                return "Italiano";
            case Language.PT_BR:
                return "Português (BR)";
            case Language.RU:
                return "русский язык";
            case Language.TR:
                return "Türkçe";
            default:
                return "English";
        }
    }

    /// <summary>
    /// The single SystemLanguage.Portuguese value is mapped to the Brazilian variant PT_BR.
    /// </summary>
    public static Language ToLanguage(this SystemLanguage systemLang)
    {
        switch (systemLang)
        {
            case SystemLanguage.German:
                return Language.DE;
            case SystemLanguage.English:
                return Language.EN;
            case SystemLanguage.Spanish:
                return Language.ES;
            case SystemLanguage.French:
                return Language.FR;
            case SystemLanguage.Italian:
                return Language.IT;
            case SystemLanguage.Portuguese:
                return Language.PT_BR;
            case SystemLanguage.Russian:
                return Language.RU;
            case SystemLanguage.Turkish:
                return Language.TR;
            // Any unlisted system language, such as SystemLanguage.Japanese, becomes EN, so
            // GetName always has a match for the result.
            default:
                return Language.EN;
        }
    }
}
