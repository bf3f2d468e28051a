using System;
using UnityEngine;

/// <summary>
/// The texts of the current language. They come from the "Texts/&lt;language&gt;" resource, a JSON
/// object with one entry per LangElement. The language starts as the one saved in the user
/// options, so UserDataHolder.LoadOptions must run before the first text is asked for.
/// </summary>
public static class LangManager
{
    private const string TEXTS_PATH = "Texts/";
    private const string FONTS_PATH = "Fonts/";

    public static event Action OnLanguageChanged;

    private static JsonObject.JSON _texts;
    private static LangType _currentLanguage;
    private static Font _currentFont;

    public static LangType CurrentLanguage
    {
        get
        {
            LoadIfNeeded();
            return _currentLanguage;
        }
    }

    public static LangType GetCurrentLanguage()
    {
        return CurrentLanguage;
    }

    /// <summary>
    /// Loads the language's texts and tells the listeners. Saving the choice is the caller's job.
    /// </summary>
    public static void ChangeLanguage(LangType language)
    {
        Load(language);
        if (OnLanguageChanged != null)
        {
            OnLanguageChanged();
        }
    }

    public static string GetText(LangElement element)
    {
        LoadIfNeeded();
        return _texts.ToString(element.ToString());
    }

    public static Font GetCurrentFont()
    {
        LoadIfNeeded();
        return _currentFont;
    }

    /// <summary>
    /// The ISO 639-1 code, used in sprite names such as "flag_de".
    /// </summary>
    public static string GetLanguageISO(LangType language)
    {
        switch (language)
        {
            case LangType.RU:
                return "ru";
            case LangType.EN:
                return "en";
            case LangType.CN:
                return "zh";
            case LangType.DE:
                return "de";
            case LangType.ES:
                return "es";
            case LangType.PT:
                return "pt";
            case LangType.FR:
                return "fr";
            case LangType.JP:
                return "ja";
            case LangType.IT:
                return "it";
            case LangType.TR:
                return "tr";
            case LangType.KR:
                return "ko";
            case LangType.AR:
                return "ar";
            default:
                return language.ToString().ToLower();
        }
    }

    private static void LoadIfNeeded()
    {
        if (_texts == null)
        {
            Load(UserDataHolder.Options.Language);
        }
    }

    private static void Load(LangType language)
    {
        TextAsset textAsset = Resources.Load(TEXTS_PATH + language) as TextAsset;
        _texts = new JsonObject.JSON(textAsset.text);
        _currentLanguage = language;
        _currentFont = Resources.Load(FONTS_PATH + language) as Font;
    }
}
