/*
 * Fills one single-item store offer from a SingleAppStorePopUpItemInfo and raises a static event
 * when it is tapped. Configure stores the payment id and free flag that Purchase sends, and sets
 * the title, amount, image, price and any badges, promotion and offer text the prefab has.
 * StoreWindowLogic listens to the event to start the purchase.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine.UI;
using TMPro;

public class SingleStoreItemPopUpButton : MonoBehaviour
{
    public static event System.Action<string, bool> OnStoreItemButtonPushed;

    public LocalizeNonRomanicSelector title;
    public TextMeshProUGUI amount;
    public Image image;
    public Text price;

    public GameObject bestOffer;
    public GameObject mostPopular;

    public GameObject promotion;
    public LocalizeNonRomanicSelector promotionSubText;
    public TextMeshProUGUI promotionText;

    public TextMeshProUGUI offerText;

    private bool isFree;
    private string paymentId;

    /// <summary>
    /// title, amount, image and price are written without null checks, so the prefab must assign
    /// them; the other widgets are optional.
    /// </summary>
    public void Configure(SingleAppStorePopUpItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        paymentId = itemInfo.paymentId;
        isFree = itemInfo.isFree;
        title.text = itemInfo.descrition;
        // The amount is formatted by the app's localization rather than shown raw.
        amount.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(itemInfo.amount);
        image.sprite = itemInfo.image;
        price.text = itemInfo.formatedPrice;

        if (bestOffer != null)
        {
            bestOffer.SetActive (itemInfo.bestOffer);
        }
        if (mostPopular != null)
        {
            mostPopular.SetActive (itemInfo.mostPopular);
        }
        // The promotion badge follows promotionOffer, and its texts are looked up as localization
        // keys. The subtext is set only when the main promotion text is also present.
        if (promotion != null)
        {
            promotion.SetActive (itemInfo.promotionOffer);
            if (promotionText != null && !string.IsNullOrEmpty (itemInfo.promotionOfferText)){
                promotionText.text = Singleton<DordaTo>.Instance.localization.Get (itemInfo.promotionOfferText);
                if(promotionSubText != null && !string.IsNullOrEmpty(itemInfo.promotionOfferSubText)) {
                    promotionSubText.text = Singleton<DordaTo>.Instance.localization.Get (itemInfo.promotionOfferSubText);
                }
            }
        }
        if (offerText != null)
        {
            if (!string.IsNullOrEmpty(itemInfo.offerText))
            {
                offerText.text = itemInfo.offerText;
                // The offer banner, the label's parent, is visible only while there is offer text.
                offerText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                offerText.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sends nothing when no listener is subscribed, or before Configure when the payment id is
    /// still null.
    /// </summary>
    public void Purchase()
    {
        if (OnStoreItemButtonPushed != null)
        {
            OnStoreItemButtonPushed(paymentId, isFree);
        }
    }
}
