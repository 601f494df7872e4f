// Stand-in for the Precise Locale plug-in: the device's language and locale, read from the current UI
// culture (English, en_US, when that is the invariant culture).
using System.Globalization;

public static class PreciseLocale
{
	/// <summary>
	/// The two-letter language code, e.g. "es".
	/// </summary>
	public static string GetLanguage()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		return culture.Name.Length == 0 ? "en" : culture.TwoLetterISOLanguageName;
	}

	/// <summary>
	/// The locale with underscores, e.g. "es_ES" or "zh_Hant_TW".
	/// </summary>
	public static string GetLanguageID()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		return culture.Name.Length == 0 ? "en_US" : culture.Name.Replace('-', '_');
	}
}
