using UnityEngine;

/// <summary>
/// The game's languages. LANGUAGE_LIST holds the Localization language names in the order of
/// ClickToSwitchLanguage.eLang; a language's index picks its code (folder names, server locale)
/// and its thousands separator. English, the first, is the base language of the bundled assets.
/// </summary>
public static class LocalizationModule
{
	/// <summary>
	/// PlayerPrefs key of the chosen language, the one Localization reads at start.
	/// </summary>
	public const string LANGUAGE = "Language";
	public static readonly string[] LANGUAGE_LIST = { "English", "French", "German", "Italian", "Portuguese", "Russian", "Spanish" };
	private static readonly string[] CODE_LIST = { "en", "fr", "de", "it", "pt", "ru", "es" };
	private static readonly string[] COMMA_LIST = { ",", " ", ".", ".", ".", " ", "." };

	/// <summary>
	/// Index of the current language; a language not in the list counts as the base one.
	/// </summary>
	public static int GetLanguageIdx()
	{
		return Mathf.Max(0, System.Array.IndexOf(LANGUAGE_LIST, Localization.instance.currentLanguage));
	}

	public static string GetLanguageCode()
	{
		return CODE_LIST[GetLanguageIdx()];
	}

	public static string GetLanguageComma()
	{
		return COMMA_LIST[GetLanguageIdx()];
	}

	/// <summary>
	/// Code of a language name, e.g. "Russian" gives "ru".
	/// </summary>
	public static string GetLanguageToCode(string language)
	{
		return CODE_LIST[Mathf.Max(0, System.Array.IndexOf(LANGUAGE_LIST, language))];
	}

	public static bool IsBaseLanguage()
	{
		return GetLanguageIdx() == 0;
	}

	public static string Get(string key)
	{
		return Localization.Localize(key);
	}
}
