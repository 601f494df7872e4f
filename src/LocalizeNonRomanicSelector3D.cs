/*
 * Routes text and color between two world-space labels. A TextMeshPro label is used for romanic
 * languages and a TextMesh for the others. The choice follows Localization.IsRomanic on each
 * access. Reads return empty text or white when the matching label is unassigned. This matches the
 * UI selector, with 3D text types in place of the UI ones.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine.UI;

public class LocalizeNonRomanicSelector3D : MonoBehaviour
{
    public TMPro.TextMeshPro romanic;
    public TextMesh nonRomanic;

    /// <summary>
    /// The label that is not in use is hidden on every write, and the one in use is shown, so a
    /// language switch changes which label is seen.
    /// </summary>
    public string text
    {
        get
        {
            // Reading IsRomanic can itself run Localization.UpdateLanguage on first access.
            if (DordaTo.Instance.localization.IsRomanic)
            {
                if (romanic != null)
                {
                    return romanic.text;
                }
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
    /// Setting the color hides the unused label but does not reactivate the matching one; only the
    /// text setter shows it.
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
                // Unassigned matching label: white is returned so callers always get a color.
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

                if (nonRomanic != null)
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
