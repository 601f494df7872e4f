/*
 * Writes translations into the text component on its own object. Start translates at once, or
 * subscribes to DordaTo's ready event, unsubscribed in OnDestroy, and starts DordaTo.
 * GetTextComponent is re-run by every read, write and translation, so the target is found again
 * each time. Subclasses override GetTranslation to change the text that is written.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

/// <summary>
/// Translates its key once into whichever text component sits on the same object, waiting for
/// DordaTo if it is not ready yet.
/// </summary>
public class Localize : MonoBehaviour
{
    [Header("Data")]
    public string key;

    [Header("Settings")]
    public bool isNonRomanic;

    /// <summary>
    /// Set before any other work, so a run that finds no component still counts as done and later
    /// unforced calls do nothing.
    /// </summary>
    protected bool mTranslated;

    protected UnityEngine.UI.Text myText;

    protected TMPro.TextMeshProUGUI myTextMeshProUGUI;
    protected TextMesh myTextMesh;
    protected TMPro.TextMeshPro myTextMeshPro;
    protected LocalizeNonRomanicSelector myLocalizeNonRomanicSelector;

    bool textIsRomanic = true;
    /// <summary>
    /// Lets OnDestroy remove only a handler that Start actually added.
    /// </summary>
    private bool isDordaToRegistered;

    /// <summary>
    /// Raised after Translate, even when key is empty, and after TranslateKey.
    /// </summary>
    public System.Action OnTranslated;

    /// <summary>
    /// If DordaTo is not ready, subscribe to its ready event and start it; translation then runs
    /// in the handler.
    /// </summary>
    private void Start()
    {
        if (DordaTo.IsInstanceValid && DordaTo.isReady)
        {
            textIsRomanic = DordaTo.Instance.localization.IsRomanic;

            if (textIsRomanic && isNonRomanic)
            {
                gameObject.SetActive(false);
                return;
            }
            Translate();
        }
        else
        {
            isDordaToRegistered = true;
            DordaTo.OnDordaToReady += HandleOnDordaToReady;
            // Called after subscribing, so a ready event raised during initialisation still
            // reaches the handler.
            DordaTo.Instance.InitDordaTo();
        }
    }

    private void OnDestroy()
    {
        if(isDordaToRegistered)
        {
            DordaTo.OnDordaToReady -= HandleOnDordaToReady;
        }
    }

    void HandleOnDordaToReady()
    {
        textIsRomanic = DordaTo.Instance.localization.IsRomanic;

        if (textIsRomanic && isNonRomanic)
        {
            gameObject.SetActive(false);
            return;
        }
        Translate();
    }

    /// <summary>
    /// Looks for components in a fixed order: UI Text, TextMesh, then the TMP types and the
    /// selector. For non-Latin languages the object is hidden, unless it has the selector, before any
    /// TMP type is looked at, so TMP-only objects never show non-Latin text.
    /// </summary>
    bool GetTextComponent()
    {
        myText = this.GetComponent<UnityEngine.UI.Text>();

        if (myText != null)
        {
            return true;
        }

        myTextMesh = this.GetComponent<TextMesh>();
        if (myTextMesh != null)
        {
            return true;
        }

        if(!textIsRomanic)
        {
            myLocalizeNonRomanicSelector = this.GetComponent<LocalizeNonRomanicSelector>();
            if (myLocalizeNonRomanicSelector != null)
            {
                return true;
            }
            this.gameObject.SetActive(false);
            return false;
        }

        myTextMeshProUGUI = this.GetComponent<TMPro.TextMeshProUGUI>();
        if(myTextMeshProUGUI != null)
        {
            return true;
        }

        myTextMeshPro = this.GetComponent<TMPro.TextMeshPro>();
        if ((myTextMeshPro != null))
        {
            return true;
        }

        myLocalizeNonRomanicSelector = this.GetComponent<LocalizeNonRomanicSelector>();

        if (myLocalizeNonRomanicSelector != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads from the first non-null field in the order below; with no component found it logs and
    /// returns an empty string.
    /// </summary>
    public string GetText()
    {
        if (GetTextComponent())
        {
            if (myText != null)
            {
                return myText.text;
            }

            if (myTextMesh != null)
            {
                return myTextMesh.text;
            }

            if (myTextMeshProUGUI != null)
            {
                return myTextMeshProUGUI.text;
            }

            if (myTextMeshPro != null)
            {
                return myTextMeshPro.text;
            }

            if (myLocalizeNonRomanicSelector != null)
            {
                return myLocalizeNonRomanicSelector.text;
            }
            Debug.LogError("Text not found for key " + key);
            return string.Empty;
        }
        Debug.LogError("Text not found for key " + key);
        return string.Empty;
    }

    /// <summary>
    /// Returns whether some component took the value; writes to the first non-null field in the
    /// order below.
    /// </summary>
    public bool SetText(string value)
    {
        if (GetTextComponent())
        {
            if (myText != null)
            {
                myText.text = value;
                return true;
            }

            if (myTextMesh != null)
            {
                myTextMesh.text = value;
                return true;
            }

            if (myTextMeshProUGUI != null)
            {
                myTextMeshProUGUI.text = value;
                return true;
            }

            if (myTextMeshPro != null)
            {
                myTextMeshPro.text = value;
                return true;
            }

            if (myLocalizeNonRomanicSelector != null)
            {
                myLocalizeNonRomanicSelector.text = value;
                return true;
            }
            Debug.LogError("Text not found for key " + key);
            return false;
        }
        Debug.LogError("Text not found for key " + key);
        return false;
    }

    public virtual void Translate(bool forceTranslation = false)
    {
        // Passing true reapplies the key, for example after a language change; otherwise only the
        // first call has an effect.
        if (forceTranslation || !mTranslated)
        {
            mTranslated = true;

            if (!string.IsNullOrEmpty(key))
            {
                // When no component is found, including after the object was hidden for a
                // non-romanic language, this returns before OnTranslated fires.
                if (!GetTextComponent())
                {
                    return;
                }

                if (myText != null)
                {
                    myText.text = GetTranslation(key);
                }
                else if (myTextMeshProUGUI != null)
                {
                    myTextMeshProUGUI.text = GetTranslation(key);
                }
                else if (myTextMeshPro != null)
                {
                    myTextMeshPro.text = GetTranslation(key);
                }
                else if (myTextMesh != null)
                {
                    myTextMesh.text = GetTranslation(key);
                }
                else if(myLocalizeNonRomanicSelector != null)
                {
                    myLocalizeNonRomanicSelector.text = GetTranslation(key);
                }
            }

            if(OnTranslated != null)
            {
                OnTranslated();
            }

        }
    }

    /// <summary>
    /// Ignores mTranslated and leaves key unchanged. GetTextComponent's result is not checked, so
    /// the fields below decide what is written.
    /// </summary>
    public void TranslateKey(string manualKey)
    {
        if (!string.IsNullOrEmpty(manualKey))
        {
            GetTextComponent();

            if (myText != null)
            {
                myText.text = GetTranslation(manualKey);
            }
            else if (myTextMeshProUGUI != null)
            {
                myTextMeshProUGUI.text = GetTranslation(manualKey);
            }
            else if (myTextMeshPro != null)
            {
                myTextMeshPro.text = GetTranslation(manualKey);
            }
            else if (myTextMesh != null)
            {
                myTextMesh.text = GetTranslation(manualKey);
            }
            else if (myLocalizeNonRomanicSelector != null)
            {
                myLocalizeNonRomanicSelector.text = GetTranslation(manualKey);
            }

            if (OnTranslated != null)
            {
                OnTranslated();
            }

        }
    }

    public virtual string GetTranslation(string key)
    {
        // Keys are lowercased and the dictionary compares case-sensitively, so only lowercase CSV
        // keys are found here.
        return DordaTo.Instance.localization.Get(key.ToLowerInvariant());
    }
}
