/*
 * Holds two labels: a TextMeshPro UI label for romanic languages and a UI Text for the others. It
 * routes text and color to whichever matches Localization.IsRomanic at each access. Writing text
 * fills and shows the matching label and hides the other. Localize writes through this component
 * when an object has it instead of a text component.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine.UI;

public class LocalizeNonRomanicSelector : MonoBehaviour
{
    public TMPro.TextMeshProUGUI romanic;
    public Text nonRomanic;

    public string text
    {
        get
        {
            // IsRomanic is read on every access, so the first access can run
            // Localization.UpdateLanguage.
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    return romanic.text;
                }
                // An unassigned matching label reads as empty, even when the other label holds
                // text.
                return string.Empty;
            }
            else
            {
                if (nonRomanic != null)
                {
                    return nonRomanic.text;
                }
                return string.Empty;
            }
        }
        set
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    romanic.text = value;
                    romanic.gameObject.SetActive(true);
                }

                if (nonRomanic != null)
                {
                    nonRomanic.gameObject.SetActive(false);
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    nonRomanic.text = value;
                    nonRomanic.gameObject.SetActive(true);
                }

                if (romanic != null)
                {
                    romanic.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Setting the color hides the unused label but, unlike text, does not show the matching one.
    /// </summary>
    public Color color
    {
        get
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    return romanic.color;
                }
                // With the matching label unassigned, reads fall back to white.
                return Color.white;
            }
            else
            {
                if (nonRomanic != null)
                {
                    return nonRomanic.color;
                }
                return Color.white;
            }
        }
        set
        {
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    romanic.color = value;
                }

                if(nonRomanic != null)
                {
                    nonRomanic.gameObject.SetActive(false);
                }
            }
            else
            {
                if (nonRomanic != null)
                {
                    nonRomanic.color = value;
                }

                if (romanic != null)
                {
                    romanic.gameObject.SetActive(false);
                }
            }
        }
    }
}
