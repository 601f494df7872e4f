/*
 * Builds the store window's item lists from configuration data. DynamicConfigure reads the item
 * list and the header's asset name and bundle, then GenerateStoreItems clears old rows and sorts
 * each item: single items get a row at once, bundles are collected and laid out afterwards. The
 * first bundle is shown on its own with a button that swaps in a panel holding every bundle. The
 * header prefab is loaded from Resources or from an asset bundle and copied under headerTransform.
 * Once configured, the next Update moves the scroll view back to the top.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows.Store
{
	public class StoreWindowConfigurator : WindowViewConfigurator
	{
        /// <summary>
        /// Positions of the values in configuration.parameters.
        /// </summary>
        private const int STORE_ITEMS_INFO = 0;
        private const int HEADER_NAME = 1;
        private const int HEADER_BUNDLE = 2;

		[Header ("References")]
		public GameObject singleShopItemPrefab;
		public RectTransform singleShopItemsContent;
		public GameObject bundleShopItemPrefab;
		public RectTransform firstBundleShopItemsContent;
		public RectTransform bundleShopItemsContent;
		public Button moreBundleButton;
        public RectTransform headerTransform;
        public RectTransform scrollRectTransform;

        private string headerName;
        private string headerBundle;
        
        /// <summary>
        /// Set at the end of DynamicConfigure and read by Update.
        /// </summary>
        private bool isConfigured;
        /// <summary>
        /// Never cleared, so the scroll reset runs only once in this component's life.
        /// </summary>
        private bool isLaunched;

        /// <summary>
        /// Refilled on each GenerateStoreItems call; CleanStoreItems clears it first.
        /// </summary>
        private List<BundleAppStorePopUpItemInfo> bundlesStoreInfoList = new List<BundleAppStorePopUpItemInfo>();
        
		/// <summary>
		/// Instances kept so that CleanStoreItems can destroy them on the next rebuild.
		/// </summary>
		private List<GameObject> singleItemStoreInstances = new List<GameObject> ();
		private List<GameObject> bundleItemStoreInstances = new List<GameObject> ();
        
        private void Awake()
        {
            if (moreBundleButton != null)
            {
                moreBundleButton.onClick.AddListener(HandleMoreBundleButtonClicked);
            }
        }
        private void OnDestroy()
        {
            if (moreBundleButton != null)
            {
                moreBundleButton.onClick.RemoveListener(HandleMoreBundleButtonClicked);
            }
            StopAllCoroutines();
        }

        /// <summary>
        /// The vertical scroll position is reset one frame after configuration rather than inside
        /// DynamicConfigure.
        /// </summary>
        private void Update()
        {
            if (isConfigured && !isLaunched)
            {
                scrollRectTransform.localPosition = new Vector3(scrollRectTransform.localPosition.x, 0.0f, scrollRectTransform.localPosition.z);
                isLaunched = true;
            }
        }

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (configuration == null || configuration.parameters == null)
            {
                return;
            }
            // Any non-empty list is read at indices 0, 1 and 2, so it needs at least three
            // entries; a value of the wrong type becomes null through "as".
            if (configuration.parameters.Count > 0)
            {
                List<AppStorePopUpItemInfo> itemsInfo = configuration.parameters[STORE_ITEMS_INFO] as List<AppStorePopUpItemInfo>;
                headerName = configuration.parameters[HEADER_NAME] as string;
                headerBundle = configuration.parameters[HEADER_BUNDLE] as string;

                GenerateStoreItems(itemsInfo);
            }

            // Runs even when the list is empty, using whatever header names were stored before.
            LoadHeader();

            isConfigured = true;
        }
		
        /// <summary>
        /// Public so StoreWindowLogic can rebuild the lists after a purchase; a null list returns
        /// before anything is cleared.
        /// </summary>
        public void GenerateStoreItems(List<AppStorePopUpItemInfo> itemsInfo)
		{
			if (itemsInfo == null)
			{
				return;
			}

			CleanStoreItems ();

			for (int i = 0; i < itemsInfo.Count; i++)
			{
				ManageStoreItemInfo(itemsInfo[i]);
			}

			// Bundles are laid out only after the loop, once every item has been sorted.
			ManageBundleStoreItemGeneration();
		}
		
        private void LoadHeader() {
            // When the bundle's prefabs are excluded, the header is loaded from Resources
            // synchronously; otherwise it comes asynchronously from the asset bundle and is added
            // once the callback runs.
            if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(headerBundle))
            {
                GameObject header = Resources.Load<GameObject>(headerName);
                if (header != null)
                {
                    UpdateHeader(header);
                }
            }
            else
            {
                Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<GameObject>(headerBundle, headerName,
                    (GameObject go) =>
                    {
                        if (go != null)
                        {
                            UpdateHeader(go);
                        }
                    }
                );
            }
        }
        private void UpdateHeader(GameObject header)
        {
            // The instance is parented at creation, then gets the prefab's anchored position, size
            // and scale.
            GameObject headerInstance = Instantiate(header, headerTransform);
            (headerInstance.transform as RectTransform).anchoredPosition3D = (header.transform as RectTransform).anchoredPosition3D;
            (headerInstance.transform as RectTransform).sizeDelta = (header.transform as RectTransform).sizeDelta;
            headerInstance.transform.localScale = (header.transform as RectTransform).localScale;
            // Promotion data is passed to the header only while a promotion is running and the
            // header has an InfoConfigurator.
            if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
            {
                InfoConfigurator infoConfigurator = headerInstance.GetComponent<InfoConfigurator>();
                if (infoConfigurator != null)
                {
                    infoConfigurator.InitComponent(
                        Singleton<DordaTo>.Instance.promotionsController.CurrentPromotionData
                        );
                }
            }
        }

		private void ManageStoreItemInfo(AppStorePopUpItemInfo itemInfo)
		{
			// This check runs before the type check, so bundle entries are also skipped when the
			// single-item prefab or content is unassigned.
			if (itemInfo == null || singleShopItemPrefab == null || singleShopItemsContent == null)
			{
				return;
			}
			if (itemInfo is SingleAppStorePopUpItemInfo)
			{
				GenerateSingleStoreItem (itemInfo as SingleAppStorePopUpItemInfo);
			}
			else if (itemInfo is BundleAppStorePopUpItemInfo)
			{
                bundlesStoreInfoList.Add(itemInfo as BundleAppStorePopUpItemInfo);
			}
		}

		private void GenerateSingleStoreItem(SingleAppStorePopUpItemInfo itemInfo)
		{
			GameObject instanceObject = Instantiate(singleShopItemPrefab);
			instanceObject.transform.SetParent(singleShopItemsContent);
			// SetParent keeps the world transform, so the scale is set back to 1 in the parent's
			// space.
			instanceObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			SingleStoreItemPopUpButton itemButton = instanceObject.GetComponent<SingleStoreItemPopUpButton>();
			if (itemButton == null)
			{
				return;
			}
			itemButton.Configure(itemInfo);

			singleItemStoreInstances.Add(instanceObject);
		}

        /// <summary>
        /// With 3 bundles, bundle 0 gets a row under firstBundleShopItemsContent, and all 3,
        /// including bundle 0 again, get rows under bundleShopItemsContent: 4 rows in all. The
        /// first panel is visible and the full panel hidden.
        /// </summary>
        private void ManageBundleStoreItemGeneration()
        {
            if (bundlesStoreInfoList == null || bundlesStoreInfoList.Count == 0)
            {
                if (moreBundleButton != null)
                {
                    moreBundleButton.gameObject.SetActive(false);
                }
                return;
            }
            GenerateBundleStoreItem(bundlesStoreInfoList[0], firstBundleShopItemsContent);

            // The "more" button shows only when the full panel would hold more than the first
            // panel does.
            if (bundlesStoreInfoList.Count > 1)
            {
                if (moreBundleButton != null)
                {
                    moreBundleButton.gameObject.SetActive(true);
                }
            }
            else if (moreBundleButton != null)
            {
                moreBundleButton.gameObject.SetActive(false);
            }

            for (int index = 0; index < bundlesStoreInfoList.Count; index++)
            {
                GenerateBundleStoreItem(bundlesStoreInfoList[index], bundleShopItemsContent);
            }
            bundleShopItemsContent.gameObject.SetActive(false);
            firstBundleShopItemsContent.gameObject.SetActive(true);
        }
        /// <summary>
        /// Swaps the single-bundle panel for the full list and hides the button, which is not shown
        /// again until the next rebuild.
        /// </summary>
        private void ShowAllBundlesButtons()
        {
            firstBundleShopItemsContent.gameObject.SetActive(false);
            bundleShopItemsContent.gameObject.SetActive(true);
            moreBundleButton.gameObject.SetActive(false);
        }

        private void GenerateBundleStoreItem(BundleAppStorePopUpItemInfo itemInfo, RectTransform parent)
        {
            GameObject instanceObject = Instantiate(bundleShopItemPrefab);
            instanceObject.transform.SetParent(parent);
            instanceObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            BundleStoreItemPopUpButton itemButton = instanceObject.GetComponent<BundleStoreItemPopUpButton>();
            if (itemButton == null)
            {
                return;
            }
            itemButton.Configure(itemInfo);

            bundleItemStoreInstances.Add(instanceObject);
        }

        /// <summary>
        /// DestroyImmediate removes old rows from their parents at once, before new rows are added
        /// in the same call. Null entries, such as objects already destroyed, are skipped.
        /// </summary>
        private void CleanStoreItems()
		{
			bundlesStoreInfoList.Clear();

			for (int i = 0; i < singleItemStoreInstances.Count; ++i)
			{
				GameObject instance = singleItemStoreInstances[i];
				if (instance == null)
				{
					continue;
				}
				DestroyImmediate(instance);
			}
			singleItemStoreInstances.Clear ();

			for (int i = 0; i < bundleItemStoreInstances.Count; ++i)
			{
				GameObject instance = bundleItemStoreInstances[i];
				if (instance == null)
				{
					continue;
				}
				DestroyImmediate(instance);
			}
			bundleItemStoreInstances.Clear ();
		}

        public void HandleMoreBundleButtonClicked()
        {
            ShowAllBundlesButtons();
        }
	}
}
