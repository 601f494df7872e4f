/*
 * Translates keys through a CSV table and picks the language that the lookup uses. LoadCSV stores
 * each row as key to one string per language column. The header row is kept under "KEY", so
 * SelectLanguage can find a language's column index in it. UpdateLanguage chooses a language from
 * DordaTo's forced setting or from the device locale. It also sets isRomanic and the CultureInfo
 * used for numbers, then assigns the language property, which parses the CSV if needed. Get runs
 * UpdateLanguage on first use and again after the forced language changes, so callers need no
 * explicit setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System.Globalization;

public class Localization : MonoBehaviour
{
	public enum ForceLanguagesEnum
	{
		English,
		Spanish,
		French,
		German,
		Portuguese,
		Italian,
		Russian,
		Korean,
		Japanese,
		CHINESEsimple,
		CHINESEtraditional,
		SpanishCastilian
	}

    
    /// <summary>
    /// Language names from the header row, columns 2 onward, in the same order as every dictionary
    /// array.
    /// </summary>
    public string[] knownLanguages;
    /// <summary>
    /// Raised at the end of every UpdateLanguage with the name actually selected, which may be
    /// English after a fallback.
    /// </summary>
    public static System.Action<string> OnLanguageSetted;

    /// <summary>
    /// Maps a key to one string per language column. The header itself is stored here under "KEY".
    /// </summary>
    private Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
    private string mLanguage;

    /// <summary>
    /// Column index into each dictionary array; -1 means no language is selected, and Get then
    /// returns keys unchanged.
    /// </summary>
    private int mLanguageIndex = -1;
    private bool isRomanic = false;

    private string loadedText = string.Empty;
    /// <summary>
    /// False makes the next Get rerun UpdateLanguage.
    /// </summary>
    private bool localizationHasBeenSet;

    private CultureInfo currentCultureInfo;

    /// <summary>
    /// Name of the ForceLanguagesEnum member last chosen; empty until UpdateLanguage runs.
    /// </summary>
    public string systemLanguage = string.Empty;
    public bool IsRomanic
    {
        get
        {
            // Empty means no language has been resolved yet, so isRomanic would still hold its
            // default false.
            if (string.IsNullOrEmpty(systemLanguage))
            {
                UpdateLanguage();
            }

            return isRomanic;
        }
    }

    public bool isDebug = false;

    public string LoadedText
    {
        get
        {
            // Loads the Resources asset only when nothing was supplied through InitComponent or
            // SetLoadedText. A null supplied there is returned as is, and the language setter then
            // skips parsing.
            if (loadedText == string.Empty)
            {
                loadedText = (Resources.Load("Localization/translations") as TextAsset).text;
            }
            return loadedText;
        }
    }

    void OnDisable()
    {
        // Only debug builds clear the tables on disable, so the next Get parses the CSV and
        // selects the language again.
        if (Debug.isDebugBuild)
            Reset();
    }

    /// <summary>
    /// Clears the parsed table and selection but keeps loadedText, so the reload parses the same
    /// text.
    /// </summary>
    public void Reset()
    {
        localizationHasBeenSet = false;
        mLanguageIndex = -1;
        mDictionary.Clear();
        mLanguage = string.Empty;
    }

    public string language
    {
        get
        {
            return mLanguage;
        }
        set
        {
            if (mLanguage != value)
            {
                // Parsing happens only while the dictionary is empty: on the first selection or
                // after Reset.
                if (mDictionary.Count == 0)
                {
                    string text = LoadedText;

                    if (text != null)
                        LoadCSV(text);
                }

                // On failure mLanguageIndex stays -1 and Get returns raw keys. The flag is still
                // set, so Get does not retry on every call.
                bool selectLanguage = SelectLanguage(value);

                if (!selectLanguage)
                {
                    Debug.LogError("Algo gordo ha fallado en la selección del lenguaje.");
                }
                localizationHasBeenSet = true;
            }
        }
    }

    public void InitComponent(bool _isDebug)
    {
        isDebug = _isDebug;
    }

    public void InitComponent(bool _isDebug, string _loadedText)
    {
        InitComponent(_isDebug);
        loadedText = _loadedText;
    }

    public void SetLoadedText(string _loadedText)
    {
        loadedText = _loadedText;
    }

    private void LoadCSV(string asset)
    {
        // ByteReader is built from bytes, so the text is encoded to UTF-8 first.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(asset);
        ByteReader reader = new ByteReader(bytes);
        BetterList<string> csvLine = reader.ReadCSV();

        // The first line should always contain keys
        if (csvLine.size < 2)
        {
            Debug.LogError("El archivo de traducciones no es válido.");
            return;
        }
        // The header row passes through AddCSV in the loop below like any row, so renaming its
        // first cell stores it under "KEY" whatever the file calls that column.
        csvLine[0] = "KEY";

        // Column 0 is the key and column 1 is the fallback text; the rest are languages. Example:
        // header "id,source,English,Spanish" gives knownLanguages {English, Spanish}.
        knownLanguages = new string[csvLine.size - 2];
        for (int i = 2; i < csvLine.size; ++i)
            knownLanguages[i - 2] = csvLine[i];

        // Parse all other keys
        while (csvLine != null)
        {
            // Add this key
            AddCSV(csvLine);

            // Continue on to the next line
            csvLine = reader.ReadCSV();
        }
    }

    private void AddCSV(BetterList<string> csvLine)
    {
        // Rows with fewer than three cells have no language column and are skipped.
        if (csvLine.size < 3)
            return;

        string[] langs = new string[knownLanguages.Length];

        for (int i = 0; i < knownLanguages.Length; ++i)
        {
            // A row shorter than the header treats its missing cells as empty.
            if (i + 2 < csvLine.size && !string.IsNullOrEmpty(csvLine[i + 2]))
            {
                // CSV-escaped doubled quotes are turned back into single ones.
                langs[i] = csvLine[i + 2].Replace("\"\"", "\"");
            }
            else
            {
                // Example: row "hello,Hello there,,Hola" stores English as "NT: Hello there" and
                // Spanish as "Hola".
                langs[i] = string.Format("NT: {0}", csvLine[1].Replace("\"\"", "\""));
            }
        }

        // On a duplicate key the first row wins; later rows are dropped with no message.
        if (mDictionary.ContainsKey(csvLine[0]) == false)
            mDictionary.Add(csvLine[0], langs);
    }

    private bool SelectLanguage(string language)
    {
        // Reset first so every failing path leaves no language selected.
        mLanguageIndex = -1;

        if (mDictionary.Count == 0)
            return false;

        string[] langs;

        // The "KEY" row holds the language names in column order, so a name's position there is
        // its index in every other row.
        if (mDictionary.TryGetValue("KEY", out langs))
        {
            for (int i = 0; i < langs.Length; ++i)
            {
                if (langs[i] == language)
                {
                    mLanguageIndex = i;
                    mLanguage = language;
                    return true;
                }
            }

            // With no exact column, an English column is used if present; mLanguage then reads
            // English, not the requested name.
            for (int i = 0; i < langs.Length; ++i)
            {
                if (langs[i] == ForceLanguagesEnum.English.ToString())
                {
                    mLanguageIndex = i;
                    mLanguage = ForceLanguagesEnum.English.ToString();
                    return true;
                }
            }
        }

        return false;
    }

    public string Get(string key)
    {
        // Debug mode returns the same placeholder for every key, before any language work.
        if(isDebug)
        {
            return "####";
        }

        // A forced language that differs from the one last applied clears the flag, so
        // UpdateLanguage below applies the change without a Reset.
        if (DordaTo.Instance.forceLanguage && systemLanguage != DordaTo.Instance.languangesAvailables.ToString())
        {
            systemLanguage = DordaTo.Instance.languangesAvailables.ToString();
            localizationHasBeenSet = false;
        }

        if (!localizationHasBeenSet)
        {
            UpdateLanguage();
        }

        string[] langs;
        // A missing key, no selected column, or a row shorter than the index all fall through to
        // returning the key itself.
        if (mLanguageIndex != -1 && mDictionary.TryGetValue(key, out langs))
        {
            if(mLanguageIndex < langs.Length)
            {
                return langs[mLanguageIndex];
            }
        }

        return key;
    }
    
    public void UpdateLanguage()
    {
        // The forced setting wins over the device locale. Each case sets the culture used by
        // GetNumberFormatted and the isRomanic flag.
        if (DordaTo.Instance.forceLanguage)
        {
            systemLanguage = DordaTo.Instance.languangesAvailables.ToString();
            string cultureName = string.Empty;
            switch (DordaTo.Instance.languangesAvailables)
            {
                case ForceLanguagesEnum.Russian:
                    {
                        cultureName = "ru-Ru";
                        isRomanic = false;
                        break;
                    }

                case ForceLanguagesEnum.Korean:
                    {
                        cultureName = "ko-KR";
                        isRomanic = false;
                        break;
                    }

                case ForceLanguagesEnum.Japanese:
                    {
                        cultureName = "ja-JP";
                        isRomanic = false;
                        break;
                    }

                case ForceLanguagesEnum.CHINESEsimple:
                    {
                        cultureName = "zh-CN";
                        isRomanic = false;
                        break;
                    }

                case ForceLanguagesEnum.CHINESEtraditional:
                    {
                        cultureName = "zh-HK";
                        isRomanic = false;
                        break;
                    }

                case ForceLanguagesEnum.English:
                    {
                        cultureName = "en-US";
                        isRomanic = true;
                        break;
                    }

                case ForceLanguagesEnum.French:
                    {
                        cultureName = "fr-FR";
                        isRomanic = true;
                        break;
                    }

                case ForceLanguagesEnum.German:
                    {
                        cultureName = "de-DE";
                        isRomanic = true;
                        break;
                    }

                case ForceLanguagesEnum.Italian:
                    {
                        cultureName = "it-IT";
                        isRomanic = true;
                        break;
                    }

                case ForceLanguagesEnum.Portuguese:
                    {
                        cultureName = "pt-PT";
                        isRomanic = true;
                        break;
                    }

                case ForceLanguagesEnum.Spanish:
                    {
                        cultureName = "es-MX";
                        isRomanic = true;
                        break;
                    }

                case ForceLanguagesEnum.SpanishCastilian:
                    {
                        cultureName = "es-ES";
                        isRomanic = true;
                        break;
                    }
            }

            currentCultureInfo = new CultureInfo(cultureName);
        }
        else
        {
            // Also sets isRomanic through the out parameter and currentCultureInfo inside the
            // method.
            systemLanguage = GetCurrentLanguage(out isRomanic);
        }

        string newLanguage;

        // An empty name or the name of SystemLanguage.Unknown becomes English.
        if (string.IsNullOrEmpty(systemLanguage) || systemLanguage == SystemLanguage.Unknown.ToString())
        {
            newLanguage = ForceLanguagesEnum.English.ToString();
        }
        else
        {
            newLanguage = systemLanguage;
        }

        // Goes through the language setter, which parses the CSV if needed and selects the column.
        // The setter does nothing when the name is unchanged.
        language = newLanguage;

        if(OnLanguageSetted != null)
        {
            OnLanguageSetted(language);
        }
    }

    /// <summary>
    /// Maps PreciseLocale's lowercased language code to a ForceLanguagesEnum name. The lowercased
    /// language id, compared in underscore form, splits the Spanish and Chinese variants.
    /// </summary>
    private string GetCurrentLanguage(out bool isRomanic)
    {
        ForceLanguagesEnum forceLanguage = ForceLanguagesEnum.English ;
        string lan = PreciseLocale.GetLanguage().ToLower();
        string languageID = PreciseLocale.GetLanguageID().ToLower();
        string cultureName = string.Empty;

        switch(lan)
        {
            case "en":
            {
                    forceLanguage = ForceLanguagesEnum.English;
                    isRomanic = true;
                    cultureName = "en-US";
                    break;
            }

            case "es":
            {
                // Only "es_es" gives Castilian; any other Spanish id, for example "es_ar", gives
                // Spanish with the es-MX culture.
                if(languageID == "es_es")
                {
                    forceLanguage = ForceLanguagesEnum.SpanishCastilian;
                    cultureName = "es-ES";
                }
                else
                {
                    forceLanguage = ForceLanguagesEnum.Spanish;
                    cultureName = "es-MX";
                }
                isRomanic = true;
                break;
            }

            case "fr":
            {
                    forceLanguage = ForceLanguagesEnum.French;
                    cultureName = "fr-FR";
                    isRomanic = true;
                    break;
            }

            case "de":
            {
                    forceLanguage = ForceLanguagesEnum.German;
                    cultureName = "de-DE";
                    isRomanic = true;
                    break;
            }

            case "pt":
            {
                    forceLanguage = ForceLanguagesEnum.Portuguese;
                    cultureName = "pt-PT";
                    isRomanic = true;
                    break;
            }

            case "it":
            {
                    forceLanguage = ForceLanguagesEnum.Italian;
                    cultureName = "it-IT";
                    isRomanic = true;
                    break;
            }

            case "ru":
            {
                    forceLanguage = ForceLanguagesEnum.Russian;
                    cultureName = "ru-Ru";
                    isRomanic = false;
                    break;
            }

            case "ko":
            {
                    forceLanguage = ForceLanguagesEnum.Korean;
                    cultureName = "ko-KR";
                    isRomanic = false;
                    break;
            }
            case "ja":
            {
                    forceLanguage = ForceLanguagesEnum.Japanese;
                    cultureName = "ja-JP";
                    isRomanic = false;
                    break;
            }

            case "zh":
            {
                // Taiwan, Hong Kong or any id containing "zh_hant" gives Traditional; any other,
                // for example "zh_cn", gives Simplified.
                if (languageID == "zh_tw" || languageID.Contains("zh_hant") || languageID == "zh_hk")
                {
                    forceLanguage = ForceLanguagesEnum.CHINESEtraditional;
                    cultureName = "zh-HK";
                }
                else
                {
                    forceLanguage = ForceLanguagesEnum.CHINESEsimple;
                    cultureName = "zh-CN";
                }

                    isRomanic = false;
                    break;
            }

            // cultureName stays empty here, so the culture built below is the invariant culture
            // rather than en-US.
            default:
            {
                    forceLanguage = ForceLanguagesEnum.English ;
                    isRomanic = true;
                    break;
            }
        }

        currentCultureInfo = new CultureInfo(cultureName);

        return forceLanguage.ToString();
    }

    /// <summary>
    /// In debug mode the placeholder keeps the {0} slot, so the argument still shows next to the
    /// marker.
    /// </summary>
    public string GetFormatted(string key, object arg1)
    {
        string originalText = Get(key);
        if(isDebug)
        {
            originalText = "#### {0}";
        }

        // string.Format throws FormatException if the translated text has a slot beyond {0}.
        return string.Format(originalText, arg1);
    }

    /// <summary>
    /// The culture is built by UpdateLanguage, so the first call may trigger a full language
    /// update. Example: 1234567 gives "1,234,567" under en-US and "1.234.567" under de-DE.
    /// </summary>
    public string GetNumberFormatted(int number)
    {
        if(currentCultureInfo == null)
        {
            UpdateLanguage();
        }

        return number.ToString("N0", currentCultureInfo.NumberFormat);
    }

    public string GetFormatted(string key, object arg1, object arg2)
    {
        string originalText = Get(key);
        if (isDebug)
        {
            originalText = "#### {0} {1}";
        }

        return string.Format(originalText, arg1, arg2);
    }

    public string GetFormatted(string key, object arg1, object arg2, object arg3)
    {
        string originalText = Get(key);
        if (isDebug)
        {
            originalText = "#### {0} {1} {2}";
        }

        return string.Format(originalText, arg1, arg2, arg3);
    }

    /// <summary>
    /// Unlike the fixed-count overloads, debug mode here returns a bare placeholder without the
    /// arguments.
    /// </summary>
    public string GetFormatted(string key, params object[] args)
    {
        if (isDebug)
        {
            return "####";
        }

        string originalText = Get(key);
        return string.Format(originalText, args);
    }

    /// <summary>
    /// The argument is treated as a key and translated before substitution; an argument with no row
    /// is inserted as its own text.
    /// </summary>
    public string GetFormattedWithParamsLocalization(string key, object arg1)
    {
        string originalText = Get(key);
        string text1 = Get(arg1.ToString());

        if (isDebug)
        {
            originalText = "#### {0}";
        }

        return string.Format(originalText, text1);
    }

    public string GetFormattedWithParamsLocalization(string key, object arg1, object arg2)
    {
        string originalText = Get(key);
        string text1 = Get(arg1.ToString());
        string text2 = Get(arg2.ToString());

        if (isDebug)
        {
            originalText = "#### {0} {1}";
        }

        return string.Format(originalText, text1, text2);
    }

    public string GetFormattedWithParamsLocalization(string key, object arg1, object arg2, object arg3)
    {
        string originalText = Get(key);
        string text1 = Get(arg1.ToString());
        string text2 = Get(arg2.ToString());
        string text3 = Get(arg3.ToString());

        if (isDebug)
        {
            originalText = "#### {0} {1} {2}";
        }

        return string.Format(originalText, text1, text2, text3);
    }

    /// <summary>
    /// Returns false until a language has been set, even for keys in the file, because the
    /// dictionary may not be parsed yet.
    /// </summary>
    public bool ExistsKey(string key)
    {
        bool localizationFound = false;
        if (localizationHasBeenSet)
        {
            localizationFound = mDictionary.ContainsKey(key);
        }
        return localizationFound;
    }
}
