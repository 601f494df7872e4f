/*
 * Extends Localize by decorating the looked-up text. The prefix, suffix, upper-casing and color
 * tag are applied in that order, so the tag wraps the already upper-cased text with its prefix and
 * suffix.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class SpecialLocalize : Localize
{
    public bool platformDependant;

    public string keyCursor;


    public bool addPrefix;
    public string prefix;

    public bool addSufix;
    public string sufix;

    public bool capitalize;

    public string colorrgbaInHex;

    public bool changeColor;

    /// <summary>
    /// Example: key "Title" looked up as "title" gives "Play". With prefix "&gt; ", capitalize and
    /// color "FF0000FF", the result is "&lt;color=#FF0000FF&gt;&gt; PLAY&lt;/color&gt;".
    /// </summary>
    public override string GetTranslation(string key)
    {
        string text = string.Empty;
        if (!platformDependant)
        {
            text = DordaTo.Instance.localization.Get(key.ToLowerInvariant());
        }
        else
        {
            text = DordaTo.Instance.localization.Get(key.ToLowerInvariant());
        }

        if (addPrefix && !string.IsNullOrEmpty(prefix))
        {
            text = prefix + text;
        }

        if (addSufix && !string.IsNullOrEmpty(sufix))
        {
            text = text + sufix;
        }

        // Runs after the prefix and suffix, so they are upper-cased too.
        if(capitalize)
        {
            text = text.ToUpperInvariant();
        }

        if(changeColor)
        {
            // Only a UI Text has rich text switched on here; the other text types are left as they
            // are.
            if(myText != null)
            {
                myText.supportRichText = true;
            }
            //color=#RRGGBBAA 
            text = "<color=#" + colorrgbaInHex + ">" + text + "</color>";
        }

        return text;
    }
}
