/*
 * Fills one bundle offer in the store from a BundleAppStorePopUpItemInfo and turns a tap into a
 * purchase request. Configure must run first, because it stores the payment id and free flag that
 * both purchase methods send. Each display field is checked for null and skipped if unassigned, so
 * one prefab can leave out any widget. The bundle's contents go either into sub-item views already
 * placed in the prefab, matched by index, or into copies of subItemPrefab created under
 * subItemsContent.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine.UI;
using TMPro;

public class BundleStoreItemPopUpButton : MonoBehaviour
{
    /// <summary>
    /// Raised with the payment id and free flag of the tapped bundle; StoreWindowLogic listens and
    /// starts the purchase.
    /// </summary>
    public static event System.Action<string, bool> OnStoreItemButtonPushed;

    public LocalizeNonRomanicSelector title;
    public LocalizeNonRomanicSelector titleShadow;
    public Image image;
    public Text price;
    public LocalizeNonRomanicSelector priceSelector;
    public bool isFree;
    
    public GameObject bestOffer;
    public GameObject mostPopular;

    public LocalizeNonRomanicSelector offerText;

    public GameObject subItemPrefab;
    public RectTransform subItemsContent;

    /// <summary>
    /// When this list has any entries, Configure fills these views and never creates copies of
    /// subItemPrefab.
    /// </summary>
    public List<BundleSubItemView> preconfiguredSubItems;

    /// <summary>
    /// Stays null until Configure receives a non-null info.
    /// </summary>
    private string paymentId;

    /// <summary>
    /// A null info returns at once and leaves every widget and the payment id as they were.
    /// </summary>
    public void Configure(BundleAppStorePopUpItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        paymentId = itemInfo.paymentId;
        if (title != null)
        {
            title.text = itemInfo.descrition;
        }
        if (titleShadow != null)
        {
            titleShadow.text = itemInfo.descrition;
        }
        if (image != null)
        {
            image.sprite = itemInfo.image;
        }
        if (price != null)
        {
            price.text = itemInfo.formatedPrice;
        }
        if (priceSelector != null)
        {
            priceSelector.text = itemInfo.formatedPrice;
        }
        // Stored even when no price widget exists, because Purchase sends it with the payment id.
        isFree = itemInfo.isFree;
        if (bestOffer != null)
        {
            bestOffer.SetActive (itemInfo.bestOffer);
        }
		if (mostPopular != null)
		{
			mostPopular.SetActive (itemInfo.mostPopular);
		}
        if (offerText != null)
        {
            if (!string.IsNullOrEmpty(itemInfo.offerText))
            {
                offerText.text = itemInfo.offerText;
                // The offer label's parent is shown only when there is offer text, so the whole
                // banner hides along with an empty label.
                offerText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                offerText.transform.parent.gameObject.SetActive(false);
            }
        }
        // A non-empty preconfigured list selects index matching; otherwise views are built from
        // the prefab.
        if (preconfiguredSubItems != null && preconfiguredSubItems.Count > 0)
        {
            ConfigureSubItems(itemInfo.subItems);
        }
        else
        {
            GenerateSubItems(itemInfo.subItems);
        }
    }

    /// <summary>
    /// Sends nothing when no listener is subscribed.
    /// </summary>
    public void Purchase()
    {
        if (OnStoreItemButtonPushed != null)
        {
            OnStoreItemButtonPushed(paymentId, isFree);
        }
    }

    /// <summary>
    /// Calls the payments manager directly instead of raising the event, and always passes false as
    /// the free flag, whatever isFree holds.
    /// </summary>
    public void PurchaseProduct()
    {
        Singleton<DordaTo>.Instance.paymentsManager.PurchaseStoreProduct(paymentId, false);
    }

    /// <summary>
    /// Pairs entries by position: with 3 views and 2 entries, views 0 and 1 are filled and view 2
    /// keeps what it showed before; entries past the last view are dropped. Null entries and null
    /// views are skipped.
    /// </summary>
    private void ConfigureSubItems(List<BundlePopUpSubItemInfo> subItems)
    {
        for (int index = 0; index < subItems.Count; index++)
        {
            BundlePopUpSubItemInfo item = subItems[index];
            if (item == null)
            {
                continue;
            }
            if (index < preconfiguredSubItems.Count &&
                preconfiguredSubItems[index] != null)
            {
                preconfiguredSubItems[index].Configure(item);
            }
        }
    }
    /// <summary>
    /// Each call adds new rows under subItemsContent and removes none that are already there.
    /// </summary>
    private void GenerateSubItems(List<BundlePopUpSubItemInfo> subItems)
    {
        if (subItems == null)
        {
            return;
        }
        for (int index = 0; index < subItems.Count; index++)
        {
            GenerateSubItem(subItems[index]);
        }
    }

    private void GenerateSubItem(BundlePopUpSubItemInfo itemInfo)
    {
        if (itemInfo == null || subItemPrefab == null || subItemsContent == null)
        {
            return;
        }
        GameObject instanceObject = Instantiate(subItemPrefab);
        // SetParent keeps the world transform by default, so the local scale is set back to 1
        // afterwards to stop the parent's scale from shrinking or stretching the row.
        instanceObject.transform.SetParent(subItemsContent);
        instanceObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // If the prefab lacks a BundleSubItemView, the row stays in the hierarchy but is never
        // configured.
        BundleSubItemView subItem = instanceObject.GetComponent<BundleSubItemView>();
        if (subItem == null)
        {
            return;
        }
        subItem.Configure(itemInfo);
    }
}
