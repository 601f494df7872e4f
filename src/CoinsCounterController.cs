/*
 * Keeps a text label on the same GameObject showing the player's hard coin balance, formatted by
 * the localization service. Start finds the label, writes the current value and subscribes to the
 * currency change event. OnDestroy unsubscribes, so a destroyed counter no longer receives
 * updates.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine.UI;
using TMPro;
using ObnoNex.CurrencySystem;

public class CoinsCounterController : MonoBehaviour
{
    private TextMeshProUGUI textMeshProCoinsCounter;
    private Text unityTextCoinsCounter;
    private void Start()
    {
        GetTextComponent();
        UpdateCoinsCounter();
        CurrencyController.OnHardCoinsValueChanged += HandleOnCurrencyValueChanged;
    }
    private void OnDestroy()
    {
        CurrencyController.OnHardCoinsValueChanged -= HandleOnCurrencyValueChanged;
    }
    /// <summary>
    /// Both components are looked up; either may be missing.
    /// </summary>
    private void GetTextComponent()
    {
        textMeshProCoinsCounter = GetComponent<TextMeshProUGUI>();
        unityTextCoinsCounter = GetComponent<Text>();
    }
    /// <summary>
    /// The TextMeshPro label wins when both exist, and with neither the text is dropped.
    /// </summary>
    private void SetTextCounter(string text)
    {
        if (textMeshProCoinsCounter != null)
        {
            textMeshProCoinsCounter.text = text;
        }
        else if (unityTextCoinsCounter != null)
        {
            unityTextCoinsCounter.text = text;
        }
    }
	protected void UpdateCoinsCounter ()
	{
		SetTextCounter (Singleton<DordaTo>.Instance.localization.GetNumberFormatted (Singleton<DordaTo>.Instance.currencyController.HardCoins)) ;
	}

    /// <summary>
    /// The event carries no value, so the balance is read again from the currency controller.
    /// </summary>
    private void HandleOnCurrencyValueChanged()
    {
        UpdateCoinsCounter ();
    }
}
