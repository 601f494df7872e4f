/*
 * Keeps a priority-sorted list of remote promotion definitions, decides which ones are live for
 * this player and scene, and loads and shows their prefabs. AddPromotions merges incoming
 * promotions by uid, starts their asset bundle downloads, re-sorts, and then CheckPromotions picks
 * the active promotion and the device-specific store config it brings. RequestMapPromotions and
 * RequestDroidBayPromotions count every map or droid bay element, filter each one through the show
 * rules, and load its prefab from Resources or a bundle. When the counter reaches zero, the events
 * controller populates the content and the popups, banners or buttons are shown. The store getters
 * at the end all read through the merged config held in currentStoreDevice. Initcomponent must run
 * first because it creates the lists and dictionaries that every other method uses.
 */
using Core.Json;
using ElmeNex;
using ElmeNex.Core.Utils;
using JsonFx.Json;
using Prime31;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PromotionsController : MonoBehaviour
{
	/// <summary>
	/// An element of this type counts as an interstitial, and is subject to the show-time gap, only
	/// for droidBayInterstitial; any other value is treated as a bottom banner.
	/// </summary>
	public enum DroidBayElementsType
	{
		droidBayInterstitial,
		droidBayBottomBanner
	}

	/// <summary>
	/// Only mapInterstitial is treated as an interstitial; every other element becomes a map
	/// button.
	/// </summary>
	public enum MapElementsType
	{
		mapInterstitial,
		mapFloatingButton
	}

	/// <summary>
	/// Sorts promotions by ascending priority, so a larger priority number comes later in the list,
	/// and CheckPromotions, where the last ready promotion wins, favours it. For example,
	/// priorities 5 and 2 give 5 - 2 = 3, which is positive, so the 5 is placed after the 2.
	/// </summary>
	public class PriorityComparer : IComparer<SwrvePromotionJson>
	{
		public int Compare(SwrvePromotionJson x, SwrvePromotionJson y)
		{
			if (x.priority == y.priority)
			{
				if (x.priority == y.priority)
				{
					return 0;
				}
				return x.priority - y.priority;
			}
			return x.priority - y.priority;
		}
	}

	public const string LOG_PROMOTIONS = "LogPromotions";

	/// <summary>
	/// Overrides hoursToNextShow on every simulated promotion, which lets the interstitial re-show
	/// gap be tested quickly.
	/// </summary>
	public int hoursSimulatedToNextShow = 1;

	public TextAsset[] simulatedPromotionsAssets;

	public bool simulatePromotion;

	/// <summary>
	/// The master list, sorted by PriorityComparer after each AddPromotions call; all checks and
	/// loads iterate it in this order.
	/// </summary>
	private List<SwrvePromotionJson> promotions;

	/// <summary>
	/// Scratch values that IsPromotionReady overwrites for each promotion it checks; they only hold
	/// the last promotion's window.
	/// </summary>
	private DateTime toTime;

	private DateTime fromTime;

	/// <summary>
	/// Set while StartRequestProductList is waiting, so repeated AddPromotions calls do not start a
	/// second coroutine.
	/// </summary>
	private bool requestingProductList;

	private Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> droidBayInterstitial;

	private Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> droidBayBottomBanner;

	/// <summary>
	/// Count of droid bay elements still pending; each element decrements it exactly once, whether
	/// it is skipped, loaded from Resources, or loaded from a bundle.
	/// </summary>
	private int droidBayContentToLoad;

	/// <summary>
	/// Device configs of the promotion being evaluated, which GetDeviceConfig searches.
	/// </summary>
	private StoreDeviceConfig[] storeDeviceConfigs;

	private SwrvePromotionJson currentPromotion;

	private InterstitialPopupConfigurator.InfoPromotionData currentPromotionData;

	/// <summary>
	/// The store config merged for this device from the active promotions; it is null when no ready
	/// promotion has a config for this device.
	/// </summary>
	private StoreDeviceConfig currentStoreDevice;

	/// <summary>
	/// Bundles whose CustomShopAtlas still has to be fed to the payments manager once they
	/// download.
	/// </summary>
	private List<string> promotionsBundles;

	private const string CUSTOM_SHOP_ATLAS = "CustomShopAtlas";

	private bool logPromotions;

	/// <summary>
	/// Stays true from the start of RequestMapPromotions until the populate callback in
	/// CheckMapPromotions finishes, so overlapping map requests are dropped.
	/// </summary>
	public bool isRequestingMapPromotions;

	public bool HasPromotion
	{
		// Recomputes on every read, which may change currentPromotion and currentStoreDevice as a
		// side effect.
		get
		{
			return CheckPromotions();
		}
	}

	public SwrvePromotionJson CurrentPromotion
	{
		get
		{
			return currentPromotion;
		}
	}

	public InterstitialPopupConfigurator.InfoPromotionData CurrentPromotionData
	{
		get
		{
			return currentPromotionData;
		}
	}

	public Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> mapInterstitials { get; private set; }

	public Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> mapButtons { get; set; }

	/// <summary>
	/// Count of map elements still pending, handled the same way as droidBayContentToLoad.
	/// </summary>
	public int MapContentToLoad { get; private set; }

	public static event Action OnClearAllPromotions;

	public void Initcomponent()
	{
		// Creates all the collections, subscribes to bundle downloads, then merges the promotions
		// from the configuration. The collections must exist before AddPromotions runs, because it
		// registers bundles into promotionsBundles.
		logPromotions = Singleton<DebugController>.Instance.ShowLogs("LogPromotions");
		simulatePromotion = false;
		droidBayContentToLoad = 0;
		promotionsBundles = new List<string>();
		MapContentToLoad = 0;
		droidBayInterstitial = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
		droidBayBottomBanner = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
		mapInterstitials = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
		mapButtons = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
		if (simulatePromotion)
		{
			promotions = GetSimulatedPromotions();
		}
		else
		{
			promotions = new List<SwrvePromotionJson>();
		}
		SubscribeToEvents();
		// This call also sorts the list, selects the current promotion and starts the product list
		// request.
		AddPromotions(Singleton<DordaTo>.Instance.configuration.swrvePromotionConf.GetPromotions());
	}

	/// <summary>
	/// Removes the static event handler so the bundle controller does not keep calling a destroyed
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		UnsubscribeToEvents();
	}

	private void SubscribeToEvents()
	{
		BundlesController.OnAssetBundleDownloaded += BundlesController_OnAssetBundleDownloaded;
	}

	private void UnsubscribeToEvents()
	{
		BundlesController.OnAssetBundleDownloaded -= BundlesController_OnAssetBundleDownloaded;
	}

	/// <summary>
	/// Ignores bundles that AddPromotions did not register. For a registered bundle, it loads its
	/// CustomShopAtlas prefab asynchronously and hands each sprite to the payments manager. The
	/// bundle is removed from the pending list once the load returns, even if the prefab was
	/// missing.
	/// </summary>
	private void BundlesController_OnAssetBundleDownloaded(string bundle)
	{
		if (!promotionsBundles.Contains(bundle))
		{
			return;
		}
		Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundle, "CustomShopAtlas", delegate(GameObject go)
		{
			if (go != null)
			{
				CustomAtlasShopLoader component = go.GetComponent<CustomAtlasShopLoader>();
				for (int i = 0; i < component.sprite.Length; i++)
				{
					Singleton<DordaTo>.Instance.paymentsManager.AddPromotionsToAtlas(component.sprite[i]);
				}
			}
			promotionsBundles.Remove(bundle);
		});
	}

	/// <summary>
	/// Requests a scene's promotions only when nothing is currently held for it. The map is checked
	/// first, so the droid bay branch runs only when the map is not loaded.
	/// </summary>
	public void RecheckPromotions()
	{
		if (Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
		{
			if (mapInterstitials.Count == 0 && mapButtons.Count == 0)
			{
				RequestMapPromotions();
			}
		}
		else if (Singleton<DordaTo>.Instance.sceneManager.IsDroidBayLoaded && droidBayInterstitial.Count == 0 && droidBayBottomBanner.Count == 0)
		{
			RequestDroidBayPromotions();
		}
	}

	/// <summary>
	/// Notifies listeners, refreshes event data, strips the promotion UI from the current window,
	/// and then rebuilds the content for whichever scene is loaded. A map rebuild is skipped if one
	/// is already in progress.
	/// </summary>
	public void ClearPromotions()
	{
		if (PromotionsController.OnClearAllPromotions != null)
		{
			PromotionsController.OnClearAllPromotions();
		}
		Singleton<DordaTo>.Instance.eventsController.GetEventData();
		if (Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded)
		{
			MapMainViewConfigurator mapMainViewConfigurator = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
			if (mapMainViewConfigurator != null)
			{
				mapMainViewConfigurator.RemoveAllPromotionsButton();
			}
			RequestMapPromotions();
		}
		else if (Singleton<DordaTo>.Instance.sceneManager.IsDroidBayLoaded)
		{
			DroidBayWindow droidBayWindow = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
			if (droidBayWindow != null)
			{
				droidBayWindow.RemoveAllPromotionsBanner();
			}
			RequestDroidBayPromotions();
		}
	}

	/// <summary>
	/// The first pass replaces existing entries that share a uid with the incoming object and
	/// reloads that object's bundle dependencies. The second pass appends whatever the list still
	/// does not contain; replaced entries are now the same objects as the incoming ones, so they
	/// are skipped here.
	/// </summary>
	public void AddPromotions(List<SwrvePromotionJson> _promotions)
	{
		for (int i = 0; i < _promotions.Count; i++)
		{
			for (int j = 0; j < promotions.Count; j++)
			{
				if (_promotions[i].uid == promotions[j].uid)
				{
					promotions[j] = _promotions[i];
					if (_promotions[i].bundleDependencies != null && _promotions[i].bundleDependencies.Length > 0)
					{
						Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadBundles(_promotions[i].bundleDependencies);
					}
					break;
				}
			}
		}
		for (int k = 0; k < _promotions.Count; k++)
		{
			if (!promotions.Contains(_promotions[k]))
			{
				promotions.Add(_promotions[k]);
				// If the prefabs are in a bundle, the bundle is queued and its atlas is added
				// later by BundlesController_OnAssetBundleDownloaded; otherwise the atlas is read
				// right away from Resources.
				if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(_promotions[k].bundle))
				{
					promotionsBundles.Add(_promotions[k].bundle);
					Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadSingleBundle(_promotions[k].bundle);
					if (_promotions[k].bundleDependencies != null && _promotions[k].bundleDependencies.Length > 0)
					{
						Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadBundles(_promotions[k].bundleDependencies);
					}
				}
				else
				{
					GameObject gameObject = Resources.Load<GameObject>("CustomShopAtlas");
					if (gameObject != null)
					{
						CustomAtlasShopLoader component = gameObject.GetComponent<CustomAtlasShopLoader>();
						for (int l = 0; l < component.sprite.Length; l++)
						{
							Singleton<DordaTo>.Instance.paymentsManager.AddPromotionsToAtlas(component.sprite[l]);
						}
					}
				}
			}
		}
		// Sorting must happen before CheckPromotions, because the last ready entry in list order
		// becomes the current promotion.
		promotions.Sort(new PriorityComparer());
		CheckPromotions();
		if (!requestingProductList)
		{
			StartCoroutine(StartRequestProductList());
		}
	}

	/// <summary>
	/// Waits one frame at a time until the app store is ready, then asks for the product list once.
	/// This lets newly added promotion products be loaded.
	/// </summary>
	private IEnumerator StartRequestProductList()
	{
		requestingProductList = true;
		while (!Singleton<DordaTo>.Instance.paymentsManager.IsAppStoreReady())
		{
			yield return null;
		}
		Singleton<DordaTo>.Instance.paymentsManager.RequestLoadProducts(true);
		requestingProductList = false;
	}

	/// <summary>
	/// Walks every promotion in priority order. When several are in their date window, each later
	/// one overwrites currentPromotion, so the last ready one wins. When that one is already
	/// current, it returns true at once, which keeps its merged store config from being built
	/// again; otherwise the store config is merged anew.
	/// </summary>
	private bool CheckPromotions()
	{
		bool result = false;
		SwrvePromotionJson lastReady = null;
		for (int i = 0; i < promotions.Count; i++)
		{
			if (promotions[i].devicesConfig.Length > 0 && IsPromotionReady(promotions[i]))
			{
				lastReady = promotions[i];
			}
		}
		// The first pass only finds which promotion would win, so an unchanged winner costs no
		// store config work.
		if (lastReady != null && lastReady == currentPromotion)
		{
			return true;
		}
		// Clearing the config first means an ADD-mode promotion starts a new merge rather than
		// stacking onto a stale one.
		currentStoreDevice = null;
		for (int i = 0; i < promotions.Count; i++)
		{
			if (promotions[i].devicesConfig.Length > 0 && IsPromotionReady(promotions[i]))
			{
				currentPromotion = promotions[i];
				currentPromotionData = new InterstitialPopupConfigurator.InfoPromotionData
				{
					time = currentPromotion.time,
					name = currentPromotion.uid
				};
				storeDeviceConfigs = promotions[i].devicesConfig;
				// The result is taken from the last ready promotion only. If that promotion has no
				// config for this device, everything current is cleared below, even when an
				// earlier promotion matched.
				result = UpdateDeviceConfig(promotions[i]);
			}
		}
		if (!result)
		{
			currentPromotion = null;
			currentPromotionData = null;
			currentStoreDevice = null;
		}
		return result;
	}

	/// <summary>
	/// Looks up this device's entry in the promotion's devicesConfig. REPLACE stores the store's
	/// applied version of that entry, or null. ADD merges the entry into the config built so far in
	/// this pass. The return value says only whether the device had an entry.
	/// </summary>
	private bool UpdateDeviceConfig(SwrvePromotionJson promotion)
	{
		string deviceId = Singleton<DordaTo>.Instance.configuration.store.GetDeviceId();
		StoreDeviceConfig deviceConfig = GetDeviceConfig(deviceId);
		if (promotion.deviceConfigUsingMode == DeviceConfigUsingMode.REPLACE)
		{
			currentStoreDevice = ((deviceConfig == null) ? null : Singleton<DordaTo>.Instance.configuration.store.ApplyConfig(deviceConfig));
		}
		else if (promotion.deviceConfigUsingMode == DeviceConfigUsingMode.ADD && deviceConfig != null)
		{
			currentStoreDevice = ((currentStoreDevice == null) ? Singleton<DordaTo>.Instance.configuration.store.AddConfig(deviceConfig) : Singleton<DordaTo>.Instance.configuration.store.AddConfig(currentStoreDevice, deviceConfig));
		}
		return deviceConfig != null;
	}

	/// <summary>
	/// Returns the first config whose deviceId matches, ignoring case through ToUpper. An empty
	/// device id, or a missing config array, yields null.
	/// </summary>
	private StoreDeviceConfig GetDeviceConfig(string deviceId)
	{
		if (string.IsNullOrEmpty(deviceId))
		{
			return null;
		}
		StoreDeviceConfig result = null;
		if (storeDeviceConfigs != null)
		{
			for (int i = 0; i < storeDeviceConfigs.Length; i++)
			{
				string deviceId2 = storeDeviceConfigs[i].deviceId;
				if (!string.IsNullOrEmpty(deviceId2) && deviceId2.ToUpper() == deviceId.ToUpper())
				{
					result = storeDeviceConfigs[i];
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// All conditions must hold: the date window is open, a stop-showing product is active, none is
	/// purchased, and the player type matches. The hours gap since the last showing applies only to
	/// interstitials, so banners and buttons can show every time.
	/// </summary>
	private bool CanShowPromotion(SwrvePromotionJson promotion, bool isInterstitial)
	{
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] CanShowPromotion. promotion =" + promotion.uid);
		}
		return IsPromotionReady(promotion) && HasAnyPromotionProductActive(promotion) && !IsPromotionPurchased(promotion) && (!isInterstitial || HasTimeToShowPassed(promotion)) && IsTargetUserType(promotion);
	}

	/// <summary>
	/// A promotion with no stop-showing list counts as active. With a list, at least one listed
	/// product id must be active in the store state.
	/// </summary>
	private bool HasAnyPromotionProductActive(SwrvePromotionJson promotion)
	{
		if (promotion.bundlesToStopShowing != null && promotion.bundlesToStopShowing.Count > 0)
		{
			for (int i = 0; i < promotion.bundlesToStopShowing.Count; i++)
			{
				if (Singleton<DordaTo>.Instance.memoryCard.store.IsProductIdActive(promotion.bundlesToStopShowing[i]))
				{
					if (logPromotions)
					{
						Debug.Log("[PromotionsController] HasAnyPromotionProductActive = true.");
					}
					return true;
				}
			}
			if (logPromotions)
			{
				Debug.Log("[PromotionsController] HasAnyPromotionProductActive = false.");
			}
			return false;
		}
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] HasAnyPromotionProductActive = true.");
		}
		return true;
	}

	/// <summary>
	/// With no stop-showing list a promotion is never treated as purchased; otherwise buying any
	/// one listed bundle hides it.
	/// </summary>
	private bool IsPromotionPurchased(SwrvePromotionJson promotion)
	{
		if (promotion.bundlesToStopShowing != null && promotion.bundlesToStopShowing.Count > 0)
		{
			for (int i = 0; i < promotion.bundlesToStopShowing.Count; i++)
			{
				if (Singleton<DordaTo>.Instance.memoryCard.store.IsBundleIdPurchased(promotion.bundlesToStopShowing[i]))
				{
					if (logPromotions)
					{
						Debug.Log("[PromotionsController] IsPromotionPurchased = true.");
					}
					return true;
				}
			}
			if (logPromotions)
			{
				Debug.Log("[PromotionsController] IsPromotionPurchased = false.");
			}
			return false;
		}
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] IsPromotionPurchased = false.");
		}
		return false;
	}

	/// <summary>
	/// A promotion never shown before passes. Otherwise the comparison is strict: with
	/// hoursToNextShow 24 and a last showing at time T, it passes only after T plus 24 hours.
	/// </summary>
	private bool HasTimeToShowPassed(SwrvePromotionJson promotion)
	{
		ShownPromotionInfo promotionShownInfo = Singleton<DordaTo>.Instance.memoryCard.store.GetPromotionShownInfo(promotion.uid);
		if (promotionShownInfo != null)
		{
			if (promotionShownInfo.lastTimeShowed.AddHours(promotion.hoursToNextShow) < UnbiasedTime.Instance.Now())
			{
				if (logPromotions)
				{
					Debug.Log("[PromotionsController] HasTimeToShowPassed = true.");
				}
				return true;
			}
			if (logPromotions)
			{
				Debug.Log("[PromotionsController] HasTimeToShowPassed = false.");
			}
			return false;
		}
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] HasTimeToShowPassed = true.");
		}
		return true;
	}

	/// <summary>
	/// Checks the window against UnbiasedTime. The first string is the start and the optional
	/// second string is the end, and both bounds are exclusive. A missing time array gives a window
	/// open on both sides, and a single entry gives no end.
	/// </summary>
	private bool IsPromotionReady(SwrvePromotionJson promotion)
	{
		string[] time = promotion.time;
		fromTime = DateTime.MinValue;
		toTime = DateTime.MaxValue;
		if (time != null && time.Length > 0)
		{
			if (time.Length >= 1)
			{
				// When parsing fails, TryParse sets its output to DateTime.MinValue. A bad start
				// therefore means no start limit, but a bad end means the check always returns
				// false.
				DateTime.TryParse(promotion.time[0], out fromTime);
			}
			if (time.Length >= 2)
			{
				DateTime.TryParse(promotion.time[1], out toTime);
			}
		}
		if (UnbiasedTime.Instance.Now() > fromTime && UnbiasedTime.Instance.Now() < toTime)
		{
			if (logPromotions)
			{
				Debug.Log("[PromotionsController] IsPromotionReady = true. UID = " + promotion.uid + ". fromTime = " + fromTime + ". toTime = " + toTime);
			}
			return true;
		}
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] IsPromotionReady = false. fromTime = " + fromTime + ". toTime = " + toTime);
		}
		return false;
	}

	/// <summary>
	/// NONE and unknown types match everyone, and NONPAYER matches players who never paid. PAYER
	/// also needs the lifetime spend to lie inside the inclusive range. For example, the range [10]
	/// gives a minimum of 10 with no maximum, so a payer who spent 10 matches.
	/// </summary>
	private bool IsTargetUserType(SwrvePromotionJson promotion)
	{
		UserPayerType userType = promotion.userType;
		float[] userLifeTimePaymentAmountRange = promotion.userLifeTimePaymentAmountRange;
		bool flag = false;
		float num = float.MinValue;
		float num2 = float.MaxValue;
		if (userLifeTimePaymentAmountRange != null && userLifeTimePaymentAmountRange.Length > 0)
		{
			if (userLifeTimePaymentAmountRange.Length >= 1)
			{
				num = userLifeTimePaymentAmountRange[0];
			}
			if (userLifeTimePaymentAmountRange.Length >= 2)
			{
				num2 = userLifeTimePaymentAmountRange[1];
			}
		}
		switch (userType)
		{
		case UserPayerType.NONE:
			flag = true;
			break;
		case UserPayerType.NONPAYER:
			flag = !Singleton<DordaTo>.Instance.memoryCard.store.IsPayerUser;
			break;
		case UserPayerType.PAYER:
		{
			float totalAmountSpent = Singleton<DordaTo>.Instance.memoryCard.store.TotalAmountSpent;
			flag = (Singleton<DordaTo>.Instance.memoryCard.store.IsPayerUser && totalAmountSpent >= num && totalAmountSpent <= num2);
			break;
		}
		default:
			flag = true;
			break;
		}
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] IsPromotionReady = " + flag + ". minAmount = " + num + ". maxAmount = " + num2 + ". IsPayerUser = " + Singleton<DordaTo>.Instance.memoryCard.store.IsPayerUser + ". TotalAmountSpent = " + Singleton<DordaTo>.Instance.memoryCard.store.TotalAmountSpent);
		}
		return flag;
	}

	/// <summary>
	/// Builds promotions from the inspector text assets, skipping null or empty assets and any JSON
	/// that deserializes to null.
	/// </summary>
	private List<SwrvePromotionJson> GetSimulatedPromotions()
	{
		List<SwrvePromotionJson> list = new List<SwrvePromotionJson>();
		TextAsset[] array = simulatedPromotionsAssets;
		for (int i = 0; i < array.Length; i++)
		{
			TextAsset textAsset = array[i];
			if (!(textAsset == null) && !string.IsNullOrEmpty(textAsset.text))
			{
				SwrvePromotionJson swrvePromotionJson = JsonReader.Deserialize<SwrvePromotionJson>(textAsset.text);
				if (swrvePromotionJson != null)
				{
					swrvePromotionJson.hoursToNextShow = hoursSimulatedToNextShow;
					list.Add(swrvePromotionJson);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Clears the previous results so that keys from the last run cannot clash with the new Add
	/// calls.
	/// </summary>
	public void RequestDroidBayPromotions()
	{
		droidBayInterstitial.Clear();
		droidBayBottomBanner.Clear();
		LaunchDroidBayPromotions();
	}

	/// <summary>
	/// Counts every element before loading any, because synchronous loads decrement the counter
	/// inside the loop. If the total were still rising, it could reach zero early. With zero
	/// elements, the completion step runs directly.
	/// </summary>
	private void LaunchDroidBayPromotions()
	{
		bool isInterstitial = false;
		int num = 0;
		int count = promotions.Count;
		droidBayContentToLoad = 0;
		for (int i = 0; i < count; i++)
		{
			droidBayContentToLoad += promotions[i].droidBayElements.Count;
		}
		if (droidBayContentToLoad == 0)
		{
			CheckDroidBayPromotions();
			return;
		}
		for (int j = 0; j < count; j++)
		{
			num = promotions[j].droidBayElements.Count;
			for (int k = 0; k < num; k++)
			{
				isInterstitial = (promotions[j].droidBayElements[k].element == DroidBayElementsType.droidBayInterstitial);
				LoadDroidBayContent(promotions[j], promotions[j].droidBayElements[k].prefab, isInterstitial);
			}
		}
	}

	/// <summary>
	/// Each path decrements the counter and then calls CheckDroidBayPromotions. Only the final
	/// decrement, whether it comes from a sync or an async path, triggers the populate and show
	/// step.
	/// </summary>
	private void LoadDroidBayContent(SwrvePromotionJson promotion, string prefab, bool isInterstitial)
	{
		if (!CanShowPromotion(promotion, isInterstitial))
		{
			droidBayContentToLoad--;
			CheckDroidBayPromotions();
		}
		else if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(promotion.bundle))
		{
			GameObject gameObject = Resources.Load(prefab) as GameObject;
			if (gameObject != null)
			{
				// The key carries the promotion uid and date window, which the popup and banner
				// code read.
				InterstitialPopupConfigurator.InfoPromotionData key = new InterstitialPopupConfigurator.InfoPromotionData();
				key.name = promotion.uid;
				key.time = promotion.time;
				if (isInterstitial)
				{
					droidBayInterstitial.Add(key, gameObject);
				}
				else
				{
					droidBayBottomBanner.Add(key, gameObject);
				}
			}
			droidBayContentToLoad--;
			CheckDroidBayPromotions();
		}
		else
		{
			// The callback may run later, after other elements have finished; a missing prefab
			// still counts as done.
			Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(promotion.bundle, prefab, delegate(GameObject go)
			{
				if (go != null)
				{
					InterstitialPopupConfigurator.InfoPromotionData key = new InterstitialPopupConfigurator.InfoPromotionData();
					key.name = promotion.uid;
					key.time = promotion.time;
					if (isInterstitial)
					{
						droidBayInterstitial.Add(key, go);
					}
					else
					{
						droidBayBottomBanner.Add(key, go);
					}
				}
				droidBayContentToLoad--;
				CheckDroidBayPromotions();
			});
		}
	}

	/// <summary>
	/// Runs only once every element has resolved. The events controller fills in the content, then
	/// interstitials open as a popup and banners are added to the current droid bay window.
	/// </summary>
	private void CheckDroidBayPromotions()
	{
		if (droidBayContentToLoad == 0)
		{
			StartCoroutine(Singleton<DordaTo>.Instance.eventsController.PopulateDroidBayInfo(droidBayInterstitial, droidBayBottomBanner, delegate
			{
				if (droidBayInterstitial.Count > 0)
				{
					LaunchDroidBayInterstitials();
				}
				if (droidBayBottomBanner.Count > 0)
				{
					LaunchDroidBayBanner();
				}
			}));
		}
	}

	/// <summary>
	/// Queues the interstitial popup with the whole dictionary; ExecuteWhenReady lets the window
	/// manager wait for a suitable moment.
	/// </summary>
	private void LaunchDroidBayInterstitials()
	{
		WindowViewConfiguration viewConfigurationData = new WindowViewConfiguration(new List<object>
		{
			droidBayInterstitial
		});
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.InterstitialPopup, viewConfigurationData, NavigationActionPriority.ExecuteWhenReady);
	}

	/// <summary>
	/// Banners are added only when the droid bay window is the current one; otherwise they are
	/// quietly dropped.
	/// </summary>
	private void LaunchDroidBayBanner()
	{
		DroidBayWindow droidBayWindow = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
		if (droidBayWindow != null)
		{
			droidBayWindow.AddPromotionBanners(droidBayBottomBanner);
		}
	}

	/// <summary>
	/// The flag is raised before any loads start and is lowered only in the CheckMapPromotions
	/// callback. A second call during that time returns without doing anything. The load accounting
	/// matches the droid bay flow: count everything first, then decrement once per element.
	/// </summary>
	public void RequestMapPromotions()
	{
		if (isRequestingMapPromotions)
		{
			return;
		}
		if (logPromotions)
		{
			Debug.Log("[PromotionsController]" + Environment.StackTrace);
			Debug.Log("[PromotionsController] Requesting a True");
		}
		isRequestingMapPromotions = true;
		bool isInterstitial = false;
		int count = promotions.Count;
		int num = 0;
		mapInterstitials.Clear();
		mapButtons.Clear();
		MapContentToLoad = 0;
		for (int i = 0; i < count; i++)
		{
			MapContentToLoad += promotions[i].mapElements.Count;
		}
		if (MapContentToLoad == 0)
		{
			CheckMapPromotions();
			return;
		}
		for (int j = 0; j < count; j++)
		{
			num = promotions[j].mapElements.Count;
			for (int k = 0; k < num; k++)
			{
				isInterstitial = (promotions[j].mapElements[k].element == MapElementsType.mapInterstitial);
				MapContent(promotions[j], promotions[j].mapElements[k].prefab, isInterstitial);
			}
		}
	}

	private void MapContent(SwrvePromotionJson promotion, string prefab, bool isInterstitial)
	{
		// Map content also needs every map element of the promotion to report HasToShow. One
		// hidden element therefore blocks all of that promotion's map elements.
		if (!CanShowPromotion(promotion, isInterstitial) || !CanShowMapPromotion(promotion))
		{
			MapContentToLoad--;
			CheckMapPromotions();
		}
		else if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(promotion.bundle))
		{
			GameObject gameObject = Resources.Load(prefab) as GameObject;
			if (gameObject != null)
			{
				InterstitialPopupConfigurator.InfoPromotionData key = new InterstitialPopupConfigurator.InfoPromotionData();
				key.name = promotion.uid;
				key.time = promotion.time;
				if (isInterstitial)
				{
					if (logPromotions)
					{
						Debug.Log("[PromotionsController] Added in  mapInterstitials promotion = " + promotion.uid);
					}
					mapInterstitials.Add(key, gameObject);
				}
				else
				{
					if (logPromotions)
					{
						Debug.Log("[PromotionsController] Added in  mapButtons promotion = " + promotion.uid);
					}
					mapButtons.Add(key, gameObject);
				}
			}
			MapContentToLoad--;
			CheckMapPromotions();
		}
		else
		{
			Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(promotion.bundle, prefab, delegate(GameObject go)
			{
				if (go != null)
				{
					InterstitialPopupConfigurator.InfoPromotionData key = new InterstitialPopupConfigurator.InfoPromotionData();
					key.name = promotion.uid;
					key.time = promotion.time;
					if (isInterstitial)
					{
						if (logPromotions)
						{
							Debug.Log("[PromotionsController] Added in  mapInterstitials promotion = " + promotion.uid);
						}
						mapInterstitials.Add(key, go);
					}
					else
					{
						if (logPromotions)
						{
							Debug.Log("[PromotionsController] Added in  mapButtons promotion = " + promotion.uid);
						}
						mapButtons.Add(key, go);
					}
				}
				MapContentToLoad--;
				CheckMapPromotions();
			});
		}
	}

	/// <summary>
	/// Returns true for an empty element list; one element that should not show hides the whole
	/// promotion.
	/// </summary>
	private bool CanShowDroidPromotion(SwrvePromotionJson promotion)
	{
		foreach (DroidBayElement droidBayElement in promotion.droidBayElements)
		{
			if (!droidBayElement.HasToShow())
			{
				return false;
			}
		}
		return true;
	}

	private bool CanShowMapPromotion(SwrvePromotionJson promotion)
	{
		foreach (MapElement mapElement in promotion.mapElements)
		{
			if (logPromotions)
			{
				Debug.Log("[PromotionsController] CanShowMapPromotion. promotionMapElement =" + mapElement.prefab);
			}
			if (!mapElement.HasToShow())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Opens the map interstitials as a popup, using the dictionary as filled by the last map
	/// request.
	/// </summary>
	public void LaunchMapInterstitials()
	{
		if (logPromotions)
		{
			Debug.Log("[PromotionsController] LaunchMapInterstitials");
		}
		WindowViewConfiguration viewConfigurationData = new WindowViewConfiguration(new List<object>
		{
			mapInterstitials
		});
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.InterstitialPopup, viewConfigurationData, NavigationActionPriority.ExecuteWhenReady);
	}

	/// <summary>
	/// Only mapButtons go through PopulateMapInfo. Buttons are shown automatically, and the request
	/// flag is cleared inside the callback, so a new map request can start only after the coroutine
	/// finishes.
	/// </summary>
	private void CheckMapPromotions()
	{
		if (MapContentToLoad == 0)
		{
			StartCoroutine(Singleton<DordaTo>.Instance.eventsController.PopulateMapInfo(mapButtons, delegate
			{
				if (mapButtons.Count > 0)
				{
					LaunchMapButton();
				}
				if (logPromotions)
				{
					Debug.Log("[PromotionsController] Requesting a False");
				}
				isRequestingMapPromotions = false;
			}));
		}
	}

	/// <summary>
	/// Clears existing buttons before adding the new set so buttons do not pile up across requests.
	/// If the current window is not the map view, an error is logged and a breadcrumb is sent.
	/// </summary>
	public void LaunchMapButton()
	{
		MapMainViewConfigurator mapMainViewConfigurator = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
		if (mapMainViewConfigurator != null)
		{
			mapMainViewConfigurator.RemoveAllPromotionsButton();
			if (mapButtons != null)
			{
				mapMainViewConfigurator.AddPromotionButton(mapButtons);
				return;
			}
			Debug.LogError($"[Promotion Controller] Launch Map Button, mapButtons is null");
			Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum($"[Promotion Controller] Launch Map Button, mapButtons is null");
		}
		else
		{
			Debug.LogError($"[Promotion Controller] Launch Map Button, mapMainWindow is null");
			Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum($"[Promotion Controller] Launch Map Button, mapMainWindow is null");
		}
	}

	/// <summary>
	/// Each store getter below passes currentStoreDevice, so its results follow the promotion most
	/// recently chosen by CheckPromotions; the value is null when no promotion is active.
	/// </summary>
	public List<VirtualPaymentConfig> GetVirtualPaymentsConfigFromPopUp(string popupId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetVirtualPaymentsConfigFromPopUp(popupId, currentStoreDevice);
	}

	public List<string> GetAllAppStorePaymentIds()
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetAllAppStorePaymentIds(currentStoreDevice);
	}

	public List<AppStorePaymentConfig> GetAppPaymentsConfigFromPopUp(string popupId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetAppPaymentsConfigFromPopUp(popupId, currentStoreDevice);
	}

	public List<VirtualPaymentItemConfig> GetVirtualPaymentItemsFromStorePayment(string paymentId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetVirtualPaymentItemsFromStorePayment(paymentId, currentStoreDevice);
	}

	public PaymentPopUpConfig GetVirtualPaymentPopUpConfig(string popupId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetVirtualPaymentPopUpConfig(popupId, currentStoreDevice);
	}

	public VirtualPaymentConfig GetVirtualPaymentConfig(string virtualPaymentId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetVirtualPaymentConfig(virtualPaymentId, currentStoreDevice);
	}

	public bool IsFree(string appStorePaymentId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.IsFree(appStorePaymentId, currentStoreDevice);
	}

	public AppStorePaymentConfig GetAppPaymentConfig(string appStorePaymentId)
	{
		return Singleton<DordaTo>.Instance.configuration.store.GetAppPaymentConfig(appStorePaymentId, currentStoreDevice);
	}
}
