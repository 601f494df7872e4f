using ElmeNex.Core.Utils;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManager = ObnoNex.AppManager;

/// <summary>
/// Virtual bundle store item pop up button.
/// </summary>
public class VirtualBundleStoreItemPopUpButton : MonoBehaviour
{
	/// <summary>
	/// A reference to the view's description.
	/// </summary>
	public TextMeshProUGUI description;

	/// <summary>
	/// A reference to the view's image.
	/// </summary>
	public Image image;

	/// <summary>
	/// A reference to the view's price.
	/// </summary>
	public Text price;
	/// <summary>
	/// Used only when the legacy Text price field is not assigned.
	/// </summary>
	public TextMeshProUGUI priceTextMeshPro;

	/// <summary>
	/// References to the various panels used in this view to mark an item as best offer or the most popular.
	/// </summary>
	public GameObject bestOffer, mostPopular;
	public TextMeshProUGUI offerText;
	/// <summary>
	/// When the selector is assigned it takes priority and the plain offerText field is ignored.
	/// </summary>
	public LocalizeNonRomanicSelector offerTextSelector;

	/// <summary>
	/// References to the game object prefab that visually describe items that are part of this pack.
	/// </summary>
	[Header("SubItem generation from prefab")]
	public GameObject subItemPrefab;

	/// <summary>
	/// The reference to the transform that needs to have all sub items added as a child
	/// </summary>
	public RectTransform subItemsContent;

	/// <summary>
	/// Filling this array switches sub item display from prefab instancing to configuring these
	/// fixed objects in order.
	/// </summary>
	[Header("SubItem in game objet directly")]
	public GameObject[] subItemGameObject;

	/// <summary>
	/// An event that pops up when one of the buttons is pushed.
	/// </summary>
	public static event System.Action<string> OnVirtualStoreItemButtonPushed;

	/// <summary>
	/// The id of the virtual payment.
	/// </summary>
	private string virtualPaymentId;

	private string firstBuyAudioKey;

	/// <summary>
	/// Configures the view with the details provided.
	/// </summary>
	/// <param name="itemInfo">All necessary information that can be shown in the view.</param>
	public void Configure(VirtualStorePopUpItemInfo itemInfo)
	{
		if (itemInfo == null)
		{
			return;
		}

		// Kept so Purchase can report which payment was chosen.
		this.virtualPaymentId = itemInfo.virtualPaymentId;

		if (this.description != null)
		{
			this.description.text = itemInfo.descrition;
		}

		// Formatted through localization, so grouping separators follow the current language, for
		// example 1500 may show as "1,500".
		string priceText = Singleton<AppManager.DordaTo>.Instance.localization.GetNumberFormatted(itemInfo.coinCost);

		if (this.price != null)
		{
			this.price.text = priceText;
		}
		else if (this.priceTextMeshPro != null)
		{
			this.priceTextMeshPro.text = priceText;
		}

		if (this.bestOffer != null)
		{
			this.bestOffer.SetActive(itemInfo.bestOffer);
		}

		if (this.mostPopular != null)
		{
			this.mostPopular.SetActive(itemInfo.mostPopular);
		}
		// An empty or null offer text hides the label instead of showing a blank one.
		if (this.offerTextSelector != null)
		{
			if (!string.IsNullOrEmpty(itemInfo.offerText))
			{
				this.offerTextSelector.text = itemInfo.offerText;
				this.offerTextSelector.gameObject.SetActive(true);
			}
			else
			{
				this.offerTextSelector.gameObject.SetActive(false);
			}
		}
		else if (this.offerText != null)
		{
			if (!string.IsNullOrEmpty(itemInfo.offerText))
			{
				this.offerText.text = itemInfo.offerText;
				this.offerText.gameObject.gameObject.SetActive(true);
			}
			else
			{
				this.offerText.gameObject.gameObject.SetActive(false);
			}
		}
		// Sub items are added on every call; nothing here removes earlier instances, so configure
		// each button once.
		this.GenerateSubItems(itemInfo.items);
	}

	/// <summary>
	/// Invoked when a sub item purchase button is pressed.
	/// </summary>
	public void Purchase()
	{
		// Subscribing before raising the event means the handler is attached before the purchase
		// can add items; it removes itself after the first addition.
		PaymentsManager.OnVirtualItemAdded += this.PaymentsManager_OnVirtualItemAdded;
		if (OnVirtualStoreItemButtonPushed != null)
		{
			OnVirtualStoreItemButtonPushed(this.virtualPaymentId);
		}
	}

	/// <summary>
	/// Generates the sub items for this pack.
	/// </summary>
	/// <param name="subItems">Sub items.</param>
	private void GenerateSubItems(List<VirtualPopUpSubItemInfo> subItems)
	{
		if (subItems == null)
		{
			return;
		}

		// An empty or unassigned array means prefab mode.
		bool isPrefabMode = subItemGameObject == null || subItemGameObject.Length == 0;
		if (isPrefabMode) {
			for (int i = 0; i < subItems.Count; i++)
			{
				this.GenerateSubItem(subItems[i]);
			}
		}
		else {
			for (int i = 0; i < subItems.Count; i++)
			{
				// Sub items beyond the fixed object count are silently dropped, for example 4
				// items with 3 objects shows only the first 3.
				if (i < subItemGameObject.Length) {
					ConfigureSubItem(subItems[i], subItemGameObject[i]);
				}
			}
		}
	}

	/// <summary>
	/// Generates a sub view for an item for this pack.
	/// </summary>
	/// <param name="itemInfo">Item info.</param>
	private void GenerateSubItem(VirtualPopUpSubItemInfo itemInfo)
	{
		if (itemInfo == null || this.subItemPrefab == null || this.subItemsContent == null)
		{
			return;
		}

		GameObject subItemInstance = Object.Instantiate<GameObject>(this.subItemPrefab);
		subItemInstance.transform.SetParent(this.subItemsContent);
		// Reset scale after parenting, since SetParent keeps world scale by default and a scaled
		// canvas would distort the instance.
		subItemInstance.transform.localScale = new Vector3(1, 1, 1);

		this.ConfigureSubItem(itemInfo, subItemInstance);
	}

	/// <summary>
	/// Configures the sub item prefab with the information available.
	/// </summary>
	/// <param name="itemInfo">The provided information about this item.</param>
	/// <param name="subItemInstance">The sub item instance itself.</param>
	private void ConfigureSubItem(VirtualPopUpSubItemInfo itemInfo, GameObject subItemInstance)
	{
		if (itemInfo == null || subItemInstance == null)
		{
			return;
		}

		VirtualBundleSubItemView subItemView = subItemInstance.GetComponent<VirtualBundleSubItemView>();
		// Objects without the view component are left unconfigured.
		if (subItemView == null)
		{
			return;
		}

		subItemView.Configure(itemInfo);
	}

	/// <summary>
	/// Handles a purchase of the specified virtual item.
	/// </summary>
	/// <param name="itemId">The payment id of the virtual item.</param>
	/// <param name="amount">The amount of the virtual item.</param>
	private void PaymentsManager_OnVirtualItemAdded(VirtualItemData.VirtualItemIds itemId, int amount)
	{
		// Only unsubscribes; the handler exists to end the listening started by Purchase.
		PaymentsManager.OnVirtualItemAdded -= this.PaymentsManager_OnVirtualItemAdded;
	}
}
