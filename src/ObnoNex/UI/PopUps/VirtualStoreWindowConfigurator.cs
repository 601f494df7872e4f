namespace ObnoNex.UI.PopUps
{
	using ElmeNex.Core.Utils;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Virtual store window configurator.
	/// </summary>
	public class VirtualStoreWindowConfigurator : WindowViewConfigurator
	{
		/// <summary>
		/// The index of the store info in the window configuration parameters array.
		/// </summary>
		private const int STORE_INFO = 0;

		/// <summary>
		/// A reference to the view's title.
		/// </summary>
		[Header("PopUp References")]
		public TextMeshProUGUI titleTextMeshPro;
		/// <summary>
		/// Shown instead of the TextMeshPro title when the current language is not Romanic; both
		/// fields must be assigned when the TextMeshPro one is.
		/// </summary>
		public Text titleTextNonRomanic;

		/// <summary>
		/// A reference to the view's description.
		/// </summary>
		public TextMeshProUGUI descriptionTextMeshPro;
		/// <summary>
		/// Used only when the TextMeshPro description is not assigned.
		/// </summary>
		public Text descriptionText;

		/// <summary>
		/// A reference to the view's image.
		/// </summary>
		public Image image;

		/// <summary>
		/// A reference to the budle shop item prefab used to instance individual view instances.
		/// </summary>
		[Header("Items References")]
		public GameObject bundleShopItemPrefab;

		/// <summary>
		/// A reference to the transform that contains the shop items rendered.
		/// </summary>
		public RectTransform bundleShopItemsContent;

		/// <summary>
		/// A reference to the items being rendered on screen.
		/// </summary>
		private List<GameObject> singleItemStoreInstances = new List<GameObject>();

		/// <summary>
		/// Only this list is filled; both lists are cleared before each regeneration.
		/// </summary>
		private List<GameObject> bundleItemStoreInstances = new List<GameObject>();

		/// <summary>
		/// Configures the view with the details provided.
		/// </summary>
		/// <param name="configuration">All necessary information that can be shown in the view.</param>
		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			if (configuration == null || configuration.parameters == null)
			{
				return;
			}

			// The store info must sit in slot 0; anything else there is ignored.
			if (configuration.parameters.Count > STORE_INFO)
			{
				VirtualStorePopUpInfo popupInfo = configuration.parameters[STORE_INFO] as VirtualStorePopUpInfo;
				if (popupInfo == null)
				{
					return;
				}

				this.ConfigurePopUpInfo(popupInfo);

				List<VirtualStorePopUpItemInfo> storeItems = popupInfo.itemsInfo;
				this.GenerateStoreItems(storeItems);
			}
		}

		/// <summary>
		/// Configures the pop up's descriptive information about this window.
		/// </summary>
		/// <param name="popupInfo">The pop up's provided information.</param>
		private void ConfigurePopUpInfo(VirtualStorePopUpInfo popupInfo)
		{
			if (popupInfo == null)
			{
				return;
			}

			if (this.titleTextMeshPro != null)
			{
				if (Singleton<AppManager.DordaTo>.Instance.localization.IsRomanic)
				{
					titleTextMeshPro.text = popupInfo.title;
					titleTextNonRomanic.gameObject.SetActive(false);
				}
				else
                {
					titleTextNonRomanic.text = popupInfo.title;
					titleTextMeshPro.gameObject.SetActive(false);
				}
			}

			if (this.descriptionTextMeshPro != null)
			{
				this.descriptionTextMeshPro.text = popupInfo.description;
			}
			else if (this.descriptionText != null)
			{
				this.descriptionText.text = popupInfo.description;
			}

			if (this.image != null)
			{
				this.image.sprite = popupInfo.image;
			}
		}

		/// <summary>
		/// Generates the item view nodes which will belong to the store.
		/// </summary>
		/// <param name="itemsInfo">The list containing all the items description.</param>
		private void GenerateStoreItems(List<VirtualStorePopUpItemInfo> itemsInfo)
		{
			if (itemsInfo == null)
			{
				return;
			}

			// Old items are destroyed before new ones are built so repeated configuration does not
			// stack duplicates.
			this.CleanStoreItems();

			for (int i = 0; i < itemsInfo.Count; i++)
			{
				this.GenerateBundleStoreItem(itemsInfo[i]);
			}
		}

		/// <summary>
		/// Generates a bundle item view.
		/// </summary>
		/// <param name="itemInfo">The item's description.</param>
		private void GenerateBundleStoreItem(VirtualStorePopUpItemInfo itemInfo)
		{
			// The prefab and content must be assigned; unlike sub items there is no null check
			// here.
			GameObject itemInstance = Object.Instantiate<GameObject>(this.bundleShopItemPrefab);
			itemInstance.transform.SetParent(this.bundleShopItemsContent);
			itemInstance.transform.localScale = new Vector3(1, 1, 1);

			VirtualBundleStoreItemPopUpButton buttonView = itemInstance.GetComponent<VirtualBundleStoreItemPopUpButton>();
			if (buttonView == null)
			{
				// An instance without the button component stays in the content but is not
				// tracked, so cleaning will not remove it.
				return;
			}

			buttonView.Configure(itemInfo);

			this.bundleItemStoreInstances.Add(itemInstance);
		}

		/// <summary>
		/// Cleans all the views instances.
		/// </summary>
		private void CleanStoreItems()
		{
			GameObject instance;
			for (int i = 0; i < this.singleItemStoreInstances.Count; i++)
			{
				instance = this.singleItemStoreInstances[i];
				if (instance == null)
				{
					continue;
				}

				// DestroyImmediate removes the object at once, so the new items are laid out
				// without the old ones for a frame.
				DestroyImmediate(instance);
			}

			this.singleItemStoreInstances.Clear();

			for (int i = 0; i < this.bundleItemStoreInstances.Count; i++)
			{
				instance = this.bundleItemStoreInstances[i];
				if (instance == null)
				{
					continue;
				}

				DestroyImmediate(instance);
			}

			this.bundleItemStoreInstances.Clear();
		}
	}
}
