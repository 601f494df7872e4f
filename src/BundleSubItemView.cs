/*
 * Shows one entry of a bundle's contents: its icon and a quantity. When formattedAmount holds
 * text, that text is shown as is. Otherwise the numeric amount is formatted by the app's
 * localization. The same string goes to whichever of the two text widgets is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class BundleSubItemView : MonoBehaviour
{
    public Image image;
    public LocalizeNonRomanicSelector amount;
    public Text amountText;

    public void Configure(BundlePopUpSubItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        // Prepared text takes priority; for example an empty formattedAmount with amount 1500
        // falls back to the localized number format.
        if (!string.IsNullOrEmpty(itemInfo.formattedAmount))
        {
            if (amount != null)
            {
                amount.text = itemInfo.formattedAmount;
            }
            if (amountText != null)
            {
                amountText.text = itemInfo.formattedAmount;
            }
        }
        else
        {
            if (amount != null)
            {
                amount.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(itemInfo.amount);
            }
            if (amountText != null)
            {
                amountText.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(itemInfo.amount);
            }
        }
            
        // image has no null check, unlike the text widgets, so it must be assigned.
        image.sprite = itemInfo.image;
    }
}
