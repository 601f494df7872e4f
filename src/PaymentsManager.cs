/*
 * Runs in-app purchasing for a Unity game. It creates an app store manager from a prefab, requests
 * product listings, builds popup data from the store or promotion configuration, and runs
 * real-money and virtual-currency purchases as coroutines. Popup flows share one pattern: set a
 * flag, ask PaymentsPopUpsManager to show something, subscribe a one-shot close handler that flips
 * the flag back, and poll the flag each frame. Whenever the promotions controller reports an
 * active promotion, its configuration is read instead of the store configuration. Currency checks
 * and grants go through VirtualPaymentsManager, and outcomes are announced through static events.
 * The logging flag, store manager, atlas and scene hook exist only after InitComponent runs.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Extensions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Core.Json;
using Core.Json.Areas;
using Core.Json.Levels;

using Store = Core.Json.Areas.Store;


/// <summary>
/// Parallel flows are kept apart by boolean flags. Everything runs on Unity's main thread through
/// coroutines, so a flag set before a coroutine's first yield blocks a second start of the same
/// flow.
/// </summary>
public class PaymentsManager : MonoBehaviour
{
	private const string SHOP_ATLAS_LOADER_PATH = "textures/atlas/shop";
    private const string SHOP_ATLAS_LOADER_ASSET = "ShopAtlasLoader";
    
    // POPUPS /////////////////////////////////////////////////////////////////////////////////		
	public const string POPUP_ID_MAIN = "main";
    /// <summary>
    /// Popup ids that callers can pass to ShowVirtualStore for the lives and keys virtual stores.
    /// </summary>
    public const string VIRTUAL_POPUP_ID_LIVES = "MoreLives";
    public const string VIRTUAL_POPUP_ID_KEYS = "MoreKeys";

    // EVENTS /////////////////////////////////////////////////////////////////////////////////
    public static event Action<string>     OnAppStoreProductPurchased;
    /// <summary>
    /// Raised with the virtual payment id and the cost actually charged, after the coins are
    /// consumed and the items are granted.
    /// </summary>
    public static event Action<string, int> OnVirtualProductPurchased;

    /// <summary>
    /// Gift events fire after the amount has been added through VirtualPaymentsManager, with no
    /// coins charged.
    /// </summary>
    public static event Action<int> OnGiftSoftCoins;
    public static event Action<int> OnGiftHardCoins;
    public static event Action<string, int> OnGiftPowerUp;
    /// <summary>
    /// Raised once per item in a granted list, so a bundle of three items raises it three times.
    /// </summary>
    public static event Action<VirtualItemData.VirtualItemIds, int> OnVirtualItemAdded;

    /// <summary>
    /// Raised with currency, chapter name, level number and cost, and only after a soft gate
    /// purchase succeeds.
    /// </summary>
    public static event Action<VirtualPaymentCurrencyType, string, int, int> OnPurchasedSoftGate;


    /// <summary>
    /// Raised with the popup id after a virtual store popup closes and board input has been
    /// re-enabled.
    /// </summary>
    public static event Action<string> OnVirtualStoreClosed;
    /// <summary>
    /// Raised at the start of each app store showing that passes the already-showing check, before
    /// the internet check.
    /// </summary>
    public static event Action OnInitStoreShowing;


    // CONSTANTS //////////////////////////////////////////////////////////////////////////////
    private const float TIMEOUT_VALUE = 10.0f;
    /// <summary>
    /// PlayerPrefs key. A value of 1 means the one-time in-app notification popup has already been
    /// shown on this device.
    /// </summary>
    private const string PP_IN_APP_SHOWED = "PaymentsInAppShowed"; 
    /// <summary>
    /// Text used in place of an empty itemName when a virtual store description is formatted.
    /// </summary>
    private const string ITEM_NAME_DEFAULT = "this item"; 
	/// <summary>
	/// Debug channel name passed to DebugController.ShowLogs to set logPayments.
	/// </summary>
	private const string LOG_PAYMENTS = "LogPayments";

    // VARIABLES //////////////////////////////////////////////////////////////////////////////
	
	// SCENE ///////////////
	[HideInInspector]
    public PaymentsPopUpsManager paymentsPopUpsManager;

	// APP STORE ///////////////
    public IAppStoreManager simulatedAppStoreManagerPrefab;
    /// <summary>
    /// Only one of the three prefabs is instantiated, chosen in ConfigureAppStoreManager.
    /// </summary>
    public IAppStoreManager deviceAppStoreManagerPrefab;
	public IAppStoreManager amazonAppStoreManagerPrefab;
    /// <summary>
    /// Instance created from the chosen prefab and parented under this object. Product and purchase
    /// requests go to it.
    /// </summary>
    private IAppStoreManager appStoreManager;

	// VIRTUAL ///////////////
	private VirtualPaymentsManager virtualPaymentsManager;

	// ATLAS LOADER ///////////////
	[SerializeField]
	private ShopAtlasLoader atlasLoader;
	
	// INTERNET ///////////////
	private InternetChecker internetChecker;

	// DEBUG ///////////////
	public StoreDeviceConfig debugStoreConfig;
	/// <summary>
	/// ConfigureLogs overwrites this during InitComponent, so a value set in the Inspector does not
	/// survive initialization.
	/// </summary>
	public bool logPayments;

	// LOGIC ///////////////
    private bool appStoreManagerReady;
	/// <summary>
	/// True once the shop atlas prefab is loaded and instantiated. IsAppStoreReady needs it
	/// together with appStoreManagerReady.
	/// </summary>
	private bool atlasLoaderReady;
	
	// PRODUCTS ///////////////
    private List<string> allProductIds;
    /// <summary>
    /// allProductIdsCopy holds the id list just read from configuration. allProductIds holds the
    /// list last sent to the store, and new lists are compared against it so unchanged lists are
    /// not requested again.
    /// </summary>
    private List<string> allProductIdsCopy;
    /// <summary>
    /// Null until a successful response arrives. RequestLoadProducts resets it to null when
    /// clearData is true, and free promotional products are appended to it.
    /// </summary>
    private List<ProductInfo> productList;
    /// <summary>
    /// True while a product request is outstanding. The response or the timeout coroutine clears
    /// it, and ShowAppStorePopUpLogic polls it.
    /// </summary>
    public bool requestingProductList;

	// APP STORE ///////////////
    private bool appStoreShowing;

	/// <summary>
	/// Guards PurchaseAppStoreProductLogic so that only one real-money purchase flow runs at a
	/// time.
	/// </summary>
	private bool purchasingAppStore;
    /// <summary>
    /// True from the purchase request until a success response, the delayed failure or the timeout.
    /// </summary>
    private bool requestingTransaction;
    /// <summary>
    /// Reset to false before each purchase. A success response sets it, which makes a running
    /// DelayedPurchaseFail stop without reporting an error.
    /// </summary>
    private bool currentTransactionOK;
    /// <summary>
    /// Keeps repeated failure responses from starting more than one DelayedPurchaseFail at once.
    /// </summary>
    private bool inDelayedPurchaseFailCoroutine;

	/// <summary>
	/// True when no app store popup is open. ShowStorePopUp sets it false and HandleOnStoreClosed
	/// sets it back.
	/// </summary>
	private bool closedAppStorePopUp = true;
	
	// VIRTUAL ///////////////
	private bool purchasingVirtual;

	/// <summary>
	/// True while the post-purchase OK dialog is open. Both virtual purchase coroutines poll it.
	/// </summary>
	private bool showingVirtualPurchaseOkTransaction;

	/// <summary>
	/// Same open/closed pattern as closedAppStorePopUp, used for the virtual store popup.
	/// </summary>
	private bool closedVirtualStorePopUp = true;
	/// <summary>
	/// Popup ids whose virtual store flow is running. A second request for the same id is ignored
	/// until the first one finishes.
	/// </summary>
	private HashSet<string> virtualPopUpsRunning = new HashSet<string>();

    // INTERNET ///////////////
    private bool internetChecking;
    /// <summary>
    /// Only meaningful once internetChecking is false. It is set from the checker's callback.
    /// </summary>
    private bool internetOK;
	
	// PAYMENTS ///////////////
	
	// APP STORE ///////////////
    private string lastSuccessAppStorePaymentId;

	// INNAPP NOTIFICATION ///////////////
	private bool closedInAppNotifyPopUp = true;

    // PROPERTIES /////////////////////////////////////////////////////////////////////////////
	
	// APP STORE ///////////////
    public string LastSuccessAppStorePaymentId
    {
        // Set on each successful transaction response. It stays null until the first one.
        get { return lastSuccessAppStorePaymentId; }
    }

    // MONOBEHAVIOUR METHODS //////////////////////////////////////////////////////////////////
    private void Awake()
    {
        // References that are already assigned, for example in the Inspector, are kept. Only
        // missing ones are fetched from this GameObject.
        if (paymentsPopUpsManager == null)
        {
            paymentsPopUpsManager = GetComponent<PaymentsPopUpsManager>();
        }
        
        if (virtualPaymentsManager == null)
        {
            virtualPaymentsManager = GetComponent<VirtualPaymentsManager>();
        }
        
        if (internetChecker == null)
        {
            internetChecker = GetComponent<InternetChecker>();	
        }
    }
	
	/// <summary>
	/// Call once after Awake. Logging is configured first so Configure can log, then the store
	/// manager and atlas are set up. The sceneLoaded subscription made last is removed in
	/// OnDestroy.
	/// </summary>
	public void InitComponent()
	{
        ConfigureLogs();
        Configure();
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += HandleSceneLoaded;
	}

    /// <summary>
    /// On resume, if DordaTo is ready and no products are loaded, the product request is retried.
    /// RequestLoadProducts itself ignores the call while a request is running.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && DordaTo.isReady)
        {
            if (productList == null || productList.Count == 0)
            {
                RequestLoadProducts();
            }
        }
    }
    
    /// <summary>
    /// Handlers are subscribed for each popup or check and remove themselves when their event
    /// fires. Removing them here covers flows still open when this object is destroyed. Removing a
    /// handler that is not attached has no effect.
    /// </summary>
    private void OnDestroy()
    {
        if (paymentsPopUpsManager != null)
        {
            paymentsPopUpsManager.OnVirtualStoreClosed -= HandleOnVirtualStoreClosed;
            paymentsPopUpsManager.OnStoreClosed -= HandleOnStoreClosed;
            paymentsPopUpsManager.OnDialogOkClosed -= HandleOnDialogOkClosed;
            paymentsPopUpsManager.OnInAppNotifyClosed -= HandleOnInAppNotifyClosed;
        }
        if (internetChecker != null)
        {
            internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        }
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= HandleSceneLoaded;
    }

    // PUBLIC METHODS /////////////////////////////////////////////////////////////////////////
	
	// APP STORE ///////////////
    public void LoadProductsResponse(List<ProductInfo> products, bool success)
    {
        // Answer to RequestLoadProducts. On success the incoming list replaces productList and
        // free products are appended. On failure the previous list is kept. In both cases
        // requestingProductList is cleared at the end, which ends ShowAppStorePopUpLogic's wait
        // loop.
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Load product response: success = " + success + " </color>");
        }
        
        if (success)
        {
            productList = products;
            
            AddFreeProducts();
            
            if (productList == null || productList.Count == 0)
            {
                Debug.LogWarning("[PaymentsManager] Error loading products: Empty product list");
            }
        }
        else
        {
            Debug.LogWarning("[PaymentsManager] Error loading products: Response error");
        }

        // A stored CheckPurchases value of 1 triggers a pending purchase check.
        // CheckSaveGameTransactions deletes the key afterwards.
        if (PlayerPrefs.GetInt("CheckPurchases", 0) == 1)
        {
            CheckSaveGameTransactions();
        }

        requestingProductList = false;
    }

    /// <summary>
    /// For each requested id marked free, builds a zero-priced ProductInfo so the item can appear
    /// in the store without an app store listing. During a promotion only the promotions controller
    /// decides which ids are free; otherwise the store config decides. The title is the payment id
    /// and isFree is set, which makes GenerateBundleStoreItemInfo show a claim label instead of a
    /// price.
    /// </summary>
    private void AddFreeProducts()
    {
        var store = GetStoreConfig();

        // Iterates allProductIds, the list last sent to the store, not the products that came
        // back.
        for (var i = 0; i < allProductIds.Count; i++)
        {
            AppStorePaymentConfig appStorePaymentFree = null;
            
            if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
            {
                if (Singleton<DordaTo>.Instance.promotionsController.IsFree(allProductIds[i]))
                {
                    appStorePaymentFree = Singleton<DordaTo>.Instance.promotionsController.GetAppPaymentConfig(allProductIds[i]);
                }
            }
            else if (store.IsFree(allProductIds[i]))
            {
                appStorePaymentFree = store.GetAppPaymentConfig(allProductIds[i]);
            }

            if (appStorePaymentFree != null)
            {
                var product = new ProductInfo();
                product.productId = appStorePaymentFree.appStorePaymentId;
                product.currencyCode = string.Empty;
                product.formattedPrice = "0";
                product.price = "0";
                product.countryCode = string.Empty;
                product.isFree = true;
                product.description = appStorePaymentFree.description;
                product.title = appStorePaymentFree.appStorePaymentId;
                productList.Add(product);
            }
        }
    }
    
    /// <summary>
    /// Result of a purchase request. On success the purchase is recorded with its price,
    /// currentTransactionOK is set, the configured items are granted, and the pending purchase key
    /// and requestingTransaction are cleared. A failure is not reported at once: it starts
    /// DelayedPurchaseFail, so a success that arrives within about a second wins.
    /// </summary>
    public void TransactionResponse(string appStorePaymentId, bool success)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Transaction response: productId = " + appStorePaymentId + " success = " + success + " </color>");
        }
        
        if (success)
        {
            var product = GetProductInfo(appStorePaymentId);
            if (product != null)
            {
                // The listing's price string is converted to a double through
                // AnalyticsWrapperController and stored as a float. With no matching ProductInfo
                // the record is skipped and an error is logged.
                Singleton<DordaTo>.Instance.memoryCard.store.AddProductPurchased(
                    appStorePaymentId,1, (float) AnalyticsWrapperController.GetFormatPriceToDoublePrice(product.price));
            }
            else
            {
                Debug.LogError("Product info is null");
            }
            // Must be set before the delayed failure coroutine checks it on its next frame. This
            // keeps a late success from also showing an error popup.
            currentTransactionOK = true;
            
            lastSuccessAppStorePaymentId = appStorePaymentId;
            
            PurchaseVirtualProductsFromAppStoreId(appStorePaymentId);

            PlayerPrefs.DeleteKey("PENDING_PURCHASE_ID");
            
            requestingTransaction = false;
        }
        else if (!inDelayedPurchaseFailCoroutine)
        {
            // Only the first failure starts the coroutine. Further failures that arrive while it
            // runs are dropped.
            inDelayedPurchaseFailCoroutine = true;
            StartCoroutine(DelayedPurchaseFail());
        }
    }

    /// <summary>
    /// Polls once per frame, adding Time.deltaTime until more than one second has passed; at 60
    /// frames per second that is about 61 frames. If a success arrives in that window the loop ends
    /// and nothing is reported. Otherwise the error popup is shown and the pending purchase key is
    /// removed.
    /// </summary>
    private IEnumerator DelayedPurchaseFail()
    {
        var accum = 0f;
        
        while (accum <= 1f)
        {
            yield return null;

            if (currentTransactionOK)
            {
                break;
            }
            
            accum += Time.deltaTime;
        }

        if (!currentTransactionOK)
        {
            // Clears requestingTransaction, which lets the wait loop in
            // PurchaseAppStoreProductLogic finish.
            TransactionResponseFail();

            PlayerPrefs.DeleteKey("PENDING_PURCHASE_ID");
        }

        inDelayedPurchaseFailCoroutine = false;
    }

    private void TransactionResponseFail()
    {
        Debug.LogWarning("[PaymentsManager] Error in transaction: Transaction failed");

        paymentsPopUpsManager.ShowStoreErrorPopUp();
        
        requestingTransaction = false;
    }

	// VIRTUAL ///////////////
    public VirtualPaymentConfig GetVirtualProductConfig(string virtualPaymentId)
    {
        // Wraps GetPurchaseVirtualProductData. Returns null when the id is empty, the store config
        // is missing, or the config has no virtual payments.
        VirtualPaymentConfig virtualPaymentConfig = null;
        
        if (GetPurchaseVirtualProductData(virtualPaymentId, out virtualPaymentConfig))
        {            
            return virtualPaymentConfig;
        }
        
        return null;
    }

    // MAIN ////////////////////////////////////////////////////////////////////////////////////

    public void ShowMainStorePopUp()
    {
		// Runs as a coroutine, so the popup appears only after the internet check, any product
		// reload and the optional notification popup.
		StartCoroutine(ShowAppStorePopUpLogic(POPUP_ID_MAIN));
    }
    
    public void PurchaseStoreProduct(string paymentId, bool isFree = false)
    {
        // isFree skips both the internet check and the app store and grants the configured items
        // directly.
        StartCoroutine(PurchaseAppStoreProductLogic(paymentId, isFree));
    }
	
	// UTILS METHODS ///////////////////////////////////////////////////////////////////////////

    public ProductInfo GetProductInfo(string appStorePaymentId)
    {
        // Linear search by productId over the loaded list. Null entries are skipped and the first
        // match is returned. Returns null while nothing is loaded.
        if (string.IsNullOrEmpty(appStorePaymentId) || productList == null)
        {
            return null;
        }

        for (var i = 0; i < productList.Count; i++)
        {
            var product = productList[i];
            
            if (product == null)
            {
                continue;
            }
            
            if (product.productId == appStorePaymentId)
            {
                return product;
            }
        }
        
        return null;
    }
    
	// APP STORE //////////////////////////////////////////////////////////////////////////////
    public List<AppStorePopUpItemInfo> GetMainAppStorePopUpInfoData()
    {
        // Shortcut for the main popup. Returns null, not an empty list, when any check in
        // GetAppStorePopUpInfoData fails.
        List<AppStorePopUpItemInfo> itemsInfo = null;
        
        if (!GetAppStorePopUpInfoData(POPUP_ID_MAIN, out itemsInfo))
        {
            return null;
        }
        
        return itemsInfo;
    }
    
    public List<AppStorePopUpItemInfo> GetAppStorePopUpInfoData(string popupId)
    {
        List<AppStorePopUpItemInfo> itemsInfo = null;
        
        if (!GetAppStorePopUpInfoData(popupId, out itemsInfo))
        {
            return null;
        }
        
        return itemsInfo;
    }

    /// <summary>
    /// The result is discarded. The call matters for the side effect of IsPaymentActive, which
    /// saves newly unlocked product ids when the store is ready and products are loaded.
    /// </summary>
    public void RefreshAppStorePopUpInfoData()
    {
        GetMainAppStorePopUpInfoData();
    }
    
	// VIRTUAL POP UPS ///////////////
	public void ShowVirtualStore(string virtualPopUpId)
	{
        // Each call starts a new coroutine. ShowVirtualStorePopUpLogic drops the call if the same
        // popup id is already running.
        StartCoroutine(ShowVirtualStorePopUpLogic(virtualPopUpId));
	}

	public void ShowSoftLoseVirtualStore()
	{
		// SoftLoseController chooses which virtual store popup to show. An empty id logs a warning
		// and nothing is shown.
		var popUpId = Singleton<SoftLoseController>.Instance.GetNextPopUpId();
		if (string.IsNullOrEmpty(popUpId))
		{
			Debug.LogWarning("[PaymentsManager] Error getting pop up id for soft lose");
			return;
		}
		ShowVirtualStore(popUpId);
	}

	// VIRTUAL ///////////////
	public void PurchaseVirtualProduct(string virtualPaymentId, bool showDialogOkAfterBuy = false)
	{
		// The cost is derived from the payment config's package cost type.
		StartCoroutine(PurchaseVirtualProductLogic(virtualPaymentId, showDialogOkAfterBuy));
	}

	public void PurchaseVirtualProduct(string virtualPaymentId, int cost, bool showDialogOkAfterBuy = false)
	{
		// Charges the given cost instead of the config's package cost.
		StartCoroutine(PurchaseVirtualProductLogic(virtualPaymentId, cost, showDialogOkAfterBuy));
	}

	/// <summary>
	/// A negative cost from VirtualPaymentsManager is clamped to 0, and a missing manager also
	/// gives 0.
	/// </summary>
	public int GetSoftGateCost(string chapterName, int levelNumber)
	{
		if (virtualPaymentsManager == null)
		{
			return 0;
		}
		int softGateCost = virtualPaymentsManager.GetSoftGateCost(chapterName, levelNumber);
		if(softGateCost < 0)
		{
			return 0;
		}
		return softGateCost;
	}

	// NOTE: Returns true if successful purchase.
	public bool PurchaseSoftGate(VirtualPaymentCurrencyType currencyType, string chapterName, int levelNumber)
	{
		if (virtualPaymentsManager == null)
		{
			return false;
		}
		// The cost comes from GetSoftGateCost, so a negative configured cost becomes 0.
		int cost = GetSoftGateCost(chapterName, levelNumber);
        // closeCurrentPopUpWhenPurchase is false, so no popup is closed on success. The lambda
        // runs only when there were enough coins: it unlocks the gate and raises
        // OnPurchasedSoftGate. With too few coins the matching store popup opens and false is
        // returned.
        bool purchaseResult = PurchaseVirtualProductByCurrency(currencyType, cost, () =>
        {
            AddSoftGate(chapterName, levelNumber);

            if (OnPurchasedSoftGate != null)
            {
                OnPurchasedSoftGate(currencyType, chapterName, levelNumber, cost);
            }
        }, false);
        return purchaseResult;
	}

	// NOTE: Returns true if successful purchase.
	public bool PurchaseSoftGate(VirtualPaymentCurrencyType currencyType, int cost, string chapterName, int levelNumber)
	{
		if (virtualPaymentsManager == null)
		{
			return false;
		}
        // Same as the other overload, but the caller supplies the cost and it is not clamped.
        bool purchaseResult = PurchaseVirtualProductByCurrency(currencyType, cost, () =>
        {
            AddSoftGate(chapterName, levelNumber);

            if (OnPurchasedSoftGate != null)
            {
                OnPurchasedSoftGate(currencyType, chapterName, levelNumber, cost);
            }
        }, false);
        return purchaseResult;
	}

	public bool PurchaseEventPass(VirtualPaymentCurrencyType currencyType, string chapterName, DateTime dateTime)
	{
		if (virtualPaymentsManager == null)
		{
			return false;
		}

		// The chapter must be an EventChapter. For any other chapter type or an unknown name the
		// cast gives null, and the method logs and returns false.
		var currentEventChapter = LevelDataController.GetAbstractChapter(chapterName) as EventChapter;
	    if (currentEventChapter != null)
	    {
		    int cost = 0;

		    // Gems cost applies to hard currency and keys cost to soft currency. Any other
		    // currency value throws ArgumentOutOfRangeException.
		    switch (currencyType)
		    {
			    case VirtualPaymentCurrencyType.HARD_CURRENCY:
				    cost = currentEventChapter.passGemsCost;
				    break;
			    case VirtualPaymentCurrencyType.SOFT_CURRENCY:
				    cost = currentEventChapter.passKeysCost;
				    break;
			    default:
				    throw new ArgumentOutOfRangeException("currencyType", currencyType, null);
		    }

		    // Only on success is the pass recorded on the chapter and the spent currency sent to
		    // analytics.
		    bool purchaseResult = PurchaseVirtualProductByCurrency(currencyType, cost, () =>
		    {
			    currentEventChapter.PurchaseEventPass(chapterName, dateTime);
			    Singleton<DordaTo>.Instance.analyticsController.SendCurrencyUsed(currencyType, cost, "EVENT_PASS");
		    }, false);
		    return purchaseResult;
	    }

	    Debug.LogError("Can't purchase event pass. Current event chapter null.");
	    return false;
	}
	
	public void PurchaseSoftCoin(int amount)
	{
		// The soft coin amount is converted to a hard coin price and paid in hard coins. With too
		// few hard coins the main store opens instead.
		var price = virtualPaymentsManager.ConvertSoftCoinToHardCoin(amount);

		PurchaseVirtualProductWithHardCurrency(price, () =>
		{
			AddCoins(VirtualPaymentCurrencyType.SOFT_CURRENCY, amount);
			Singleton<DordaTo>.Instance.analyticsController.SendCurrencyUsed(VirtualPaymentCurrencyType.HARD_CURRENCY, price, VirtualItemData.VirtualItemIds.SOFT_COIN.ToString());
		});
	}
	
	/// <summary>
	/// Adds the coins without any balance check, then notifies listeners.
	/// </summary>
	public void GiftSoftCoins(int amount)
	{
		virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.SOFT_COIN, amount);
		
        if (OnGiftSoftCoins != null)
        {
            OnGiftSoftCoins(amount);
        }
    }
    
    public void GiftHardCoins(int amount)
    {
		virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.HARD_COIN, amount);
		
        if (OnGiftHardCoins != null)
        {
            OnGiftHardCoins(amount);
        }
	}

	public void GiftPowerUp(string powerUpName, int amount)
	{
        // The power-up is identified by a string name, while the coin gifts use VirtualItemIds.
        virtualPaymentsManager.AddVirtualProduct(powerUpName, amount);

        if (OnGiftPowerUp != null)
        {
            OnGiftPowerUp(powerUpName, amount);
        }
	}

    public void AddMoreMoves()
    {
        // Grants exactly 5 moves with no charge.
        virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.MOVES, 5);
    }

    // PRIVATE METHODS /////////////////////////////////////////////////////////////////////////

    // CONFIGURATION ///////////////
    private void Configure()
    {
        // The store manager is set up first, then the atlas coroutine starts. The device config of
        // the current store config is copied to debugStoreConfig so it can be seen in the
        // Inspector.
        ConfigureAppStoreManager();
        LoadAtlasLoader();
		
        // DEBUG ///////
		var store = GetStoreConfig();
		if (store != null)
		{
			debugStoreConfig = store.DeviceConfig;
		}
    }
    
    public void LoadAtlasLoader()
    {
	    // Starts GenerateAtlasLoader, which first waits for DordaTo to be ready.
	    StartCoroutine(GenerateAtlasLoader());	    
    }
    
    private void ConfigureAppStoreManager()
    {            
		// With both flags false as written, the device prefab is chosen. When set, forceSimulation
		// takes priority over forceAmazon.
		bool forceSimulation = false;
		bool forceAmazon = false;
		
		IAppStoreManager appStoreManagerPrefab;

		if (forceSimulation)
		{
			appStoreManagerPrefab = simulatedAppStoreManagerPrefab;
		}
		else if (!forceAmazon)
		{
			appStoreManagerPrefab = deviceAppStoreManagerPrefab;
		}
		else
		{
			appStoreManagerPrefab = amazonAppStoreManagerPrefab;
		}

        GenerateAppStoreManager(appStoreManagerPrefab);

		appStoreManagerReady = true;
	}
	
	/// <summary>
	/// Instantiates the chosen prefab under this object, takes its IAppStoreManager component, and
	/// adds an AppStoreEventsListener configured with that manager and this PaymentsManager. A null
	/// prefab leaves appStoreManager unassigned.
	/// </summary>
	private void GenerateAppStoreManager(IAppStoreManager appStoreManagerPrefab)
	{
		if (appStoreManagerPrefab == null)
		{
			return;
		}
		
		var go = Instantiate(appStoreManagerPrefab.gameObject);
        go.transform.SetParent(transform);
        
        var appStoreManager = go.GetComponent<IAppStoreManager>();
        
		var eventsListener = go.AddComponent<AppStoreEventsListener>();
		eventsListener.Configure(appStoreManager, this);
        
		this.appStoreManager = appStoreManager;
    }

    /// <summary>
    /// Yields every frame until DordaTo.isReady, then loads the atlas unless AddPromotionsToAtlas
    /// has already done so.
    /// </summary>
    public IEnumerator GenerateAtlasLoader()
    {
        while (!DordaTo.isReady)
        {
            yield return null;
        }
        
        if (!atlasLoaderReady)
        {
            LoadAtlas();
        }
    }

    /// <summary>
    /// True when a ShopAtlasLoader reference exists, whether serialized or created by LoadAtlas.
    /// </summary>
    public bool IsAtlasLoader()
    {
        if (atlasLoader != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Loads the atlas synchronously if needed, so the sprite has somewhere to go. A sprite already
    /// in BundlesSprites is not added again.
    /// </summary>
    public void AddPromotionsToAtlas(Sprite sprite)
    {
        if (!atlasLoaderReady)
        {
            LoadAtlas();
        }
        
        if (atlasLoader != null && !atlasLoader.BundlesSprites.Contains(sprite))
        {
            atlasLoader.BundlesSprites.Add(sprite);
        }
    }

    /// <summary>
    /// Loads the prefab named by SHOP_ATLAS_LOADER_ASSET from Resources and instantiates it under
    /// this object. If the asset is missing, atlasLoaderReady stays false, so IsAppStoreReady keeps
    /// returning false and app store popups take the error path.
    /// </summary>
    private void LoadAtlas()
    {
        GameObject shopAtlasLoaderPrefab =
            Resources.Load(SHOP_ATLAS_LOADER_ASSET) as GameObject; 
					
        if (shopAtlasLoaderPrefab != null)
        {
            shopAtlasLoaderPrefab = Instantiate(shopAtlasLoaderPrefab, transform);

            atlasLoader = shopAtlasLoaderPrefab.GetComponent<ShopAtlasLoader>();
						
            atlasLoaderReady = true;
        }
    }
    
    private void ConfigureLogs()
    {
        // Reads whether the LogPayments channel is enabled in DebugController.
        logPayments = Singleton<DebugController>.Instance.ShowLogs(LOG_PAYMENTS);
    }
	
	// APP STORE ///////////////
    private IEnumerator ShowAppStorePopUpLogic(string popupId)
    {
        // A showing already in progress ends this one at once. Every exit from this coroutine,
        // including this one, removes the CheckingInternet input lock context.
        if (appStoreShowing)
        {
            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
            yield break;
        }
        
            if (logPayments)
            {
            Debug.Log("<color=yellow>[PaymentsManager] Init show app store </color>");
            }
            
        // Set before the first yield, so a second call in a later frame hits the check above.
        appStoreShowing = true;
        
        // AB TESTING ///////
        if (OnInitStoreShowing != null)
        {
			OnInitStoreShowing();
		}
        
        // INTERNET CHECKING ///////
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Internet checking </color>");
        }
        
        // StartInternetChecking sets internetChecking and the checker callback clears it. The loop
        // below waits for that.
        StartInternetChecking();

        while (internetChecking)
        {
            yield return null;
        }

        if (!internetOK)
        {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Error: No internet conection </color>");
            }

            appStoreShowing = false;

            paymentsPopUpsManager.ShowInternetConnectionErrorPopUp();

			Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
			
			yield break;
        }
        
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] OK internet connection </color>");
        }

        // PRODUCTS CHECKING
        if (productList == null || productList.Count == 0)
        { 
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Empty products list. Request again </color>");
            }
            
            // The loop below waits for the response or the timeout. If RequestLoadProducts skipped
            // the request because the id list was unchanged, there is nothing to wait for and the
            // loop ends at once.
            RequestLoadProducts();

			while (requestingProductList)
			{
				yield return null;
			}
        }
        else
        {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] NOT Empty products list</color>");
            }
        }

        // CONFIGURATION CHECKING
        List<AppStorePopUpItemInfo> itemsInfo = null;
        
       
       // Fails when the store is not ready, the configuration is missing, no products are loaded
       // or no active item could be built. The player then sees the store error popup.
       if (!GetAppStorePopUpInfoData(popupId, out itemsInfo))
       {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Error: Wrong configuration or empty products list </color>");
            }

            appStoreShowing = false;

            paymentsPopUpsManager.ShowStoreErrorPopUp();

			Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);

			yield break;
        }
        
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Correct product configuration </color>");
        }

        // IN APP NOTIFICATION ///////
        ManageInAppNotification();

        while (!closedInAppNotifyPopUp)
        {
            yield return null;
        }
        
        // SHOW POP UP /////////
        ShowStorePopUp(popupId, itemsInfo);
        
        while (!closedAppStorePopUp)
        {
            yield return null;
        }

        appStoreShowing = false;

		Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);

        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Finish show app store </color>");
        }
    }

    /// <summary>
    /// Checks run in this order: store readiness and popup id, store config, the popup's payment
    /// list (promotion or store), loaded products, then the built item list. Any failure logs a
    /// warning, sets itemsInfo to null and returns false. An empty built list also counts as a
    /// failure.
    /// </summary>
    private bool GetAppStorePopUpInfoData(string popupId, out List<AppStorePopUpItemInfo> itemsInfo)
    {
        if (!IsAppStoreReady() || string.IsNullOrEmpty(popupId))
        {
            Debug.LogWarning("[PaymentsManager] Wrong app store request for showing store");
            
            itemsInfo = null;
            
            return false;
        }
        
        var store = GetStoreConfig();
        
        if (store == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        
            itemsInfo = null;
        
            return false;       
        }

        List<AppStorePaymentConfig> paymentsConfig = null;
        
        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            paymentsConfig = Singleton<DordaTo>.Instance.promotionsController.GetAppPaymentsConfigFromPopUp(popupId);
        }
        else
        {
            paymentsConfig = store.GetAppPaymentsConfigFromPopUp(popupId);
        }
        
        if (paymentsConfig == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        
            itemsInfo = null;
        
            return false;
        }
		
		if (productList == null || productList.Count == 0)
        {
            Debug.LogWarning("[PaymentsManager] Products list empty");
        
            itemsInfo = null;
        
            return false;
		}
		
		itemsInfo = GenerateStoreItemsInfo(paymentsConfig);
        
        if (itemsInfo == null || itemsInfo.Count == 0)
        {
            Debug.LogWarning("[PaymentsManager] Store info for pop up is empty");
        
            itemsInfo = null;
        
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// All three must hold: the store manager is configured, the shop atlas is loaded, and no
    /// product request is in flight.
    /// </summary>
    public bool IsAppStoreReady()
    {
        return appStoreManagerReady && atlasLoaderReady && !requestingProductList;
    }
    
    /// <summary>
    /// Reads the ids to request from the promotions controller during a promotion, otherwise from
    /// the store config. The request is skipped when one is already running, when the store config
    /// is missing, or when ContainsTheSame finds the ids equal to the last requested set. A skipped
    /// request leaves productList unchanged.
    /// </summary>
    public void RequestLoadProducts(bool clearData = true)
    {
        if (requestingProductList)
        {
			return;
        }
        
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Requesting products </color>");
        }
        
        requestingProductList = true;

        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            allProductIdsCopy = Singleton<DordaTo>.Instance.promotionsController.GetAllAppStorePaymentIds();
        }
        else
        {
            var store = GetStoreConfig();
            
            if (store == null)
            {
                Debug.LogWarning("[PaymentsManager] Error requesting products. Wrong configuration");

                requestingProductList = false;

                return;
            }
            
            allProductIdsCopy = store.GetAllAppStorePaymentIds();
        }
        
        if (allProductIdsCopy == null || allProductIds != null && allProductIdsCopy.ContainsTheSame(allProductIds))
        {
            requestingProductList = false;
            return;
        }

        // With clearData true the old products are dropped at once, so GetProductInfo returns null
        // until the response arrives. With false they stay available in the meantime.
        if (clearData)
        {
            productList = null;
        }

        // A copy of the ids is kept as the last requested set for the next comparison.
        allProductIds = new List<string>(allProductIdsCopy);

        appStoreManager.RequestProducts(allProductIds.ToArray());
            
        // Starts a timer that clears requestingProductList if no response arrives within
        // TIMEOUT_VALUE seconds.
        StartCoroutine(StartRequestProductTimeoutChecking());
    }
    
    /// <summary>
    /// Builds popup items in config order. It skips null configs, configs not yet unlocked for the
    /// player, and configs that yield no item: no matching product, no virtual payments, or a
    /// bundle already bought.
    /// </summary>
    private List<AppStorePopUpItemInfo> GenerateStoreItemsInfo(List<AppStorePaymentConfig> paymentsConfig)
    {
        if (paymentsConfig == null)
        {
            return null;
        }
        
        var itemsInfo = new List<AppStorePopUpItemInfo>();
		
		for (var i = 0; i < paymentsConfig.Count; i++)
        {
            var paymentConfig = paymentsConfig[i];

            if (paymentConfig == null)
            {
                continue;
            }
            
            if (!IsPaymentActive(paymentConfig))
            {
                continue;
            }
			
			var paymentItemInfo = GenerateStoreItemsInfo(paymentConfig);
			
			if (paymentItemInfo == null)
			{
				continue;
			}
			
			itemsInfo.Add(paymentItemInfo);
        }
        
        return itemsInfo;
    }

    /// <summary>
    /// A payment is shown when its id was saved as active earlier, when it has no minimum scene
    /// config, an empty chapter name or a level of 0 or less, or when its level is at most two past
    /// the farthest finished level in that chapter. Example: farthest finished level 10 gives 12
    /// available, so level 12 unlocks and level 13 does not. A newly unlocked id is saved, so it
    /// stays shown even if progression later reads lower.
    /// </summary>
    private bool IsPaymentActive(AppStorePaymentConfig paymentConfig)
    {
        // Every payment counts as inactive while no BlackBoard instance is valid.
        if (paymentConfig == null || !Singleton<BlackBoard>.IsInstanceValid)
        {
            return false;
        }

        var appStorePaymentId = paymentConfig.appStorePaymentId;
        if (string.IsNullOrEmpty(appStorePaymentId))
        {
            return false;
        }
        
        if (IsProductIdActive(appStorePaymentId))
        {
            return true;
        }
        
        var sceneAndLevelConfig = paymentConfig.minSceneAndLevel;
        if (sceneAndLevelConfig == null)
        {
            return true;
        }

        var active = false;

        var chapterName = sceneAndLevelConfig.chapterName;
        var levelName = sceneAndLevelConfig.level;

        if (string.IsNullOrEmpty(chapterName))
        {
            return true;
        }

        var currentLevel = Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(chapterName);
        var levelAvailable = currentLevel + 2;

        if (levelName <= 0)
        {
            active = true;
        }
        else
        {
            if (levelName <= levelAvailable)
            {
                active = true;
            }
            else
            {
                active = false;
            }
        }

        if (active)
        {
            SaveProductIdActive(appStorePaymentId);
        }

        return active;
    }
    
    /// <summary>
    /// Needs a loaded product with the same id and at least one virtual payment. One virtual
    /// payment makes a single item; two or more make a bundle with one sub-item per payment.
    /// </summary>
    private AppStorePopUpItemInfo GenerateStoreItemsInfo(AppStorePaymentConfig paymentConfig)
    {
        if (paymentConfig == null)
        {
            return null;
        }
		
		var productInfo = GetProductInfo(paymentConfig.appStorePaymentId);
		
		if (productInfo == null)
		{
			return null;
		}

		var virtualPayments = paymentConfig.virtualPayments;
		if (virtualPayments == null || virtualPayments.Length <= 0)
		{
			return null;
		}
		
		if (virtualPayments.Length == 1)
		{
			return GenerateSingleStoreItemInfo(paymentConfig, productInfo, virtualPayments[0]);
		}
		else
		{
			return GenerateBundleStoreItemInfo(paymentConfig, productInfo, virtualPayments);
		}
    }

    /// <summary>
    /// Shows productInfo.formattedPrice unchanged and carries the amount of the single virtual
    /// payment. The image comes from the shop atlas by imageAtlasKey.
    /// </summary>
    private SingleAppStorePopUpItemInfo GenerateSingleStoreItemInfo(AppStorePaymentConfig paymentConfig, 
            ProductInfo productInfo, VirtualPaymentItemConfig virtualPayment)
    {   
        if (paymentConfig == null || productInfo == null || virtualPayment == null)
        {
            return null;
        }
        
        var paymentId = paymentConfig.appStorePaymentId;
        var description = paymentConfig.GetDescription();
        var image = GenerateAppStoreSprite(paymentConfig.imageAtlasKey);
        var formatedPrice = productInfo.formattedPrice;
        var amount = virtualPayment.amount;
        var offerText = paymentConfig.GetOfferText();

		var itemInfo = new SingleAppStorePopUpItemInfo
		{
			paymentId = paymentId,
			
			descrition = description,
			amount = amount,
			
			image = image,

			formatedPrice = formatedPrice,
		    bestOffer = paymentConfig.bestOffer,
		    mostPopular = paymentConfig.mostPopular,
		    offerText = offerText,
            promotionOffer = paymentConfig.promotionOffer,
            promotionOfferText = paymentConfig.promotionOfferText,
            promotionOfferSubText = paymentConfig.promotionOfferSubText,
        }; 		

        return itemInfo;
    }

    /// <summary>
    /// A free product shows the localized claim text in place of a price. A bundle already recorded
    /// as purchased returns null and drops out of the popup, which is how a bundle can be bought
    /// only once.
    /// </summary>
    private BundleAppStorePopUpItemInfo GenerateBundleStoreItemInfo(AppStorePaymentConfig paymentConfig, 
            ProductInfo productInfo, VirtualPaymentItemConfig[] virtualPayments)
    {        
        if (paymentConfig == null || productInfo == null || virtualPayments == null)
        {
            return null;
        }
		
		var paymentId = paymentConfig.appStorePaymentId;
		
		var description = paymentConfig.GetDescription();
		
		var image = GenerateAppStoreSprite(paymentConfig.imageAtlasKey);
        
        var formatedPrice = string.Empty;
        if (productInfo.isFree)
        {
            formatedPrice = Singleton<DordaTo>.Instance.localization.Get("pre_registration_bundle_claim_button");
        }
        else
        {
            formatedPrice = productInfo.formattedPrice;
        }
        
        var offerText = paymentConfig.GetOfferText();

        if (IsBundlePurchased(paymentId))
        {
            return null;
        }
        
		var itemInfo = new BundleAppStorePopUpItemInfo
		{
			paymentId = paymentId,
			
			descrition = description,
			
			image = image,

			formatedPrice = formatedPrice,
            isFree = productInfo.isFree,
			
			bestOffer = paymentConfig.bestOffer,
			mostPopular = paymentConfig.mostPopular,
		    promotionOffer = paymentConfig.promotionOffer,
		    promotionOfferText = paymentConfig.promotionOfferText,

            promotionOfferSubText = paymentConfig.promotionOfferSubText,
		    offerText = offerText,
		};
        
        // One sub-item per virtual payment, each with its own amount, amount text and atlas image.
        for(var i = 0; i < virtualPayments.Length;i++)
        {
			var virtualItem = virtualPayments[i];
			
			var subItem = new BundlePopUpSubItemInfo
			{
				amount = virtualItem.amount,
				
				formattedAmount = GetFormattedAmount(virtualItem),
				
				image = GenerateAppStoreSprite(virtualItem.imageAtlasKey),
			};
			
			itemInfo.subItems.Add(subItem);
		}        
		
		return itemInfo;
    }
    
    /// <summary>
    /// Only INFINITE_LIFES gets text: the amount is treated as minutes and formatted as a period.
    /// Every other item id returns an empty string.
    /// </summary>
    private string GetFormattedAmount(VirtualPaymentItemConfig virtualPayment)
    {
        if (virtualPayment == null)
        {
            return string.Empty;
        }
        
        var quantity = virtualPayment.amount;
        
        var formattedAmount = string.Empty;
        
        var virtualItemId = virtualPayment.virtualItemId;
			
		switch (virtualItemId)
		{
			case VirtualItemData.VirtualItemIds.INFINITE_LIFES:
				 formattedAmount = TextUnlimitedLives(quantity);
				break;	
		}
		
		return formattedAmount;
    }
    
    private string TextUnlimitedLives(int quantity)
    {
        return Singleton<RenneZoUtils>.Instance.GetPeriodStringFromMinutes(quantity);
    }

    /// <summary>
    /// Looks the sprite up in the shop ShopAtlasLoader, not in DordaTo's atlas loader, which the
    /// virtual store uses.
    /// </summary>
    private Sprite GenerateAppStoreSprite(string spriteName)
    {
        return atlasLoader.GetShopSpriteFromAtlas(spriteName);
    }
    
    /// <summary>
    /// Each product request starts its own timer. After TIMEOUT_VALUE seconds a request still
    /// running is marked finished, so waiting flows go on with whatever productList holds.
    /// </summary>
    private IEnumerator StartRequestProductTimeoutChecking()
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Start TIMEOUT checking </color>");
        }
        
        yield return new WaitForSeconds(TIMEOUT_VALUE);
        
        if (requestingProductList)
        {
            Debug.LogWarning("[PaymentsManager] Requesting products TIMEOUT");
            requestingProductList = false;
        }
    }

    /// <summary>
    /// The notification shows once per device. The PlayerPrefs key is set right after the popup
    /// coroutine starts, before the popup is closed.
    /// </summary>
    private void ManageInAppNotification()
    {
        if (!HasBeenExecutedInAppNotify())
        {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Show in app notification </color>");
            }
            
            StartCoroutine(ShowInAppNotifyPopUp());
            
            SetAsInAppNotifyShowed();          
        }
        else
        {
            closedInAppNotifyPopUp = true;
        }
    }
    
    private bool HasBeenExecutedInAppNotify()
    {
        if (PlayerPrefs.GetInt(PP_IN_APP_SHOWED) == 1)
        {
            return true;
        }
        return false;
    }
    
    private void SetAsInAppNotifyShowed()
    {
        PlayerPrefs.SetInt(PP_IN_APP_SHOWED, 1);
    }

    /// <summary>
    /// The closed flag is set false before subscribing and showing, so the wait loop in
    /// ShowAppStorePopUpLogic cannot pass before the close event.
    /// </summary>
    private IEnumerator ShowInAppNotifyPopUp()
    {
        closedInAppNotifyPopUp = false;
        
        paymentsPopUpsManager.OnInAppNotifyClosed += HandleOnInAppNotifyClosed;
        paymentsPopUpsManager.ShowInAppNotifyPopUp();
        
        yield return null;
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself, so the next showing can subscribe again without
    /// calls doubling up.
    /// </summary>
    private void HandleOnInAppNotifyClosed()
    {
        paymentsPopUpsManager.OnInAppNotifyClosed -= HandleOnInAppNotifyClosed;
        
        closedInAppNotifyPopUp = true;
    }

    /// <summary>
    /// Map input is disabled with this object as owner while the popup is open. HandleOnStoreClosed
    /// re-enables it with the same owner.
    /// </summary>
    private void ShowStorePopUp(string popupId, List<AppStorePopUpItemInfo> itemsInfo)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Show store pop up </color>");
        }
		
		closedAppStorePopUp = false;
		
		if (Singleton<MapController>.IsInstanceValid)
		{
			Singleton<MapController>.Instance.DisableInput(this);
		}
		
        paymentsPopUpsManager.OnStoreClosed += HandleOnStoreClosed;
		paymentsPopUpsManager.ShowAppStorePopUp(popupId, itemsInfo);
    }
    
    private void HandleOnStoreClosed()
    {
        paymentsPopUpsManager.OnStoreClosed -= HandleOnStoreClosed;
        
		if (Singleton<MapController>.IsInstanceValid)
		{
			Singleton<MapController>.Instance.EnableInput(this);
		}
		
		closedAppStorePopUp = true;
    }
	
    // APP STORE ///////////////
    private IEnumerator PurchaseAppStoreProductLogic(string appStorePaymentId, bool isFree)
    {
        // Rejected while another purchase runs or products are still loading.
        if (purchasingAppStore || requestingProductList)
        {
            yield break;
        }
		
		purchasingAppStore = true;

        // A paid purchase needs a positive internet check and a ready store before the request is
        // sent.
        if (!isFree)
        {
			StartInternetChecking();

            while (internetChecking)
            {
                yield return null;
            }

            if (!internetOK)
            {
                purchasingAppStore = false;

				paymentsPopUpsManager.ShowInternetConnectionErrorPopUp();
				
				yield break;
            }
			
			if (!ValidatePurchaseAppStoreProductData(appStorePaymentId))
			{
				purchasingAppStore = false;
			
				paymentsPopUpsManager.ShowStoreErrorPopUp();
				
				yield break;
			}
			
			// RequestPurchaseProduct sets requestingTransaction. The success response, the delayed
			// failure or the timeout clears it.
			RequestPurchaseProduct(appStorePaymentId);

            while (requestingTransaction)
			{
				yield return null;
            }

            // One more frame passes before purchasingAppStore is released.
            yield return null;
			
		}else
        {
            // Free products grant their items at once, without the app store or an internet check.
            PurchaseVirtualProductsFromAppStoreId(appStorePaymentId);
        }
        
		purchasingAppStore = false;
    }
	
	private bool ValidatePurchaseAppStoreProductData(string appStorePaymentId)
	{
		if (!IsAppStoreReady() || string.IsNullOrEmpty(appStorePaymentId))
        {
            Debug.LogWarning("[PaymentsManager] Wrong purchasing app store request");
            return false;
		}
		return true;	
	}
    
    /// <summary>
    /// currentTransactionOK is cleared before the request, so only a success for this transaction
    /// stops its delayed failure report.
    /// </summary>
    private void RequestPurchaseProduct(string productId)
    {
        if (requestingTransaction)
        {
            return;
        }
        
        currentTransactionOK = false;

        appStoreManager.PurchaseProduct(productId);
        
        requestingTransaction = true;
        
        StartCoroutine(StartPurchaseProductTimeoutChecking());
    }
    
    /// <summary>
    /// Finds the virtual items behind an app store id (promotion config during a promotion,
    /// otherwise the store config) and grants each one. It then records the id as a purchased
    /// bundle when it holds more than one item and raises OnAppStoreProductPurchased. With no items
    /// configured it logs and returns, so neither the save nor the event happens.
    /// </summary>
    private void PurchaseVirtualProductsFromAppStoreId(string appStorePaymentId)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] PurchaseVirtualProductsFromAppStoreId: " + appStorePaymentId + " </color>");
        }
        
        var store = GetStoreConfig();
        
        if (store == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        }
        
        List<VirtualPaymentItemConfig> virtualPayments = null;
        
        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            virtualPayments = Singleton<DordaTo>.Instance.promotionsController.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId);
        }
        else
        {
            virtualPayments = store.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId);
        }
        
        if (virtualPayments == null || virtualPayments.Count == 0)
        {
            Debug.LogWarning("[PaymentsManager] No virtual product related to paymentId");
            return;
        }
        
        PurchaseVirtualProductsList(virtualPayments);
        
        ManageAppStoreProductSaving(appStorePaymentId);
        
        if (OnAppStoreProductPurchased != null)
        {
            OnAppStoreProductPurchased(appStorePaymentId);
        }
    }
    
    /// <summary>
    /// After TIMEOUT_VALUE seconds, clears requestingTransaction without a popup or log, which ends
    /// the wait in the purchase coroutine.
    /// </summary>
    private IEnumerator StartPurchaseProductTimeoutChecking()
    {
        yield return new WaitForSeconds(TIMEOUT_VALUE);
        
        if (requestingTransaction)
        {
            requestingTransaction = false;
        }
    }
	
	// VIRTUAL POP UPS ///////////////
	private IEnumerator ShowVirtualStorePopUpLogic(string popupId)
	{
		// Keeps the same popup id from stacking. The id is removed again both on the error path
		// and after the popup closes.
		if (virtualPopUpsRunning.Contains(popupId))
		{
			yield break;
		}
		
		virtualPopUpsRunning.Add(popupId);

		VirtualStorePopUpInfo popupInfo = null;
			
		if (!GetVirtualStorePopUpInfoData(popupId, out popupInfo))
		{
			virtualPopUpsRunning.Remove(popupId);
			
			paymentsPopUpsManager.ShowStoreErrorPopUp();
			
			yield break;
		}

		// Match-3 tile input stays disabled while the popup is open.
		DisableInput();

		ShowVirtualStorePopUp(popupId, popupInfo);
        
        while (!closedVirtualStorePopUp)
        {
            yield return null;
        }

		EnableInput();

		virtualPopUpsRunning.Remove(popupId);

		// EVENT ///////
		if (OnVirtualStoreClosed != null)
		{
			OnVirtualStoreClosed(popupId);
		}
	}
    
    /// <summary>
    /// Unlike the private app store variant, this succeeds with an empty list. Only a null list
    /// counts as a failure.
    /// </summary>
    public bool GetVirtualStorePopUpInfoData(string popupId, out List<VirtualStorePopUpItemInfo> itemsInfo)
    {
        if (string.IsNullOrEmpty(popupId))
        {
            Debug.LogWarning("[PaymentsManager] Wrong showing virtual store request");
            
            itemsInfo = null;
            
            return false;
        }
        
        var store = GetStoreConfig();
        
        if (store == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        
            itemsInfo = null;
        
            return false;       
        }

        List<VirtualPaymentConfig> paymentsConfig = null;
        
        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            paymentsConfig = Singleton<DordaTo>.Instance.promotionsController.GetVirtualPaymentsConfigFromPopUp(popupId);
        }
        else
        {
            paymentsConfig = store.GetVirtualPaymentsConfigFromPopUp(popupId);
        }
        
        if (paymentsConfig == null)
        {
            Debug.LogWarning("[PaymentsManager] Empty payments config");
        
            itemsInfo = null;
        
            return false;       
        }
        
        itemsInfo = GenerateVirtualStoreItemsInfo(paymentsConfig);
        
        if (itemsInfo == null)
        {
            Debug.LogWarning("[PaymentsManager] Empty virtual items");
        
            itemsInfo = null;
        
            return false;       
        }
        
        return true;
    }

    /// <summary>
    /// Builds the full popup info, including title, description and optional image, through
    /// GenerateVirtualStoreInfo.
    /// </summary>
    public bool GetVirtualStorePopUpInfoData(string popupId, out VirtualStorePopUpInfo popupInfo)
    {
        if (string.IsNullOrEmpty(popupId))
        {
            Debug.LogWarning("[PaymentsManager] Wrong showing virtual store request");
            
            popupInfo = null;
            
            return false;
        }
        
        popupInfo = GenerateVirtualStoreInfo(popupId);
        
        if (popupInfo == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        
            popupInfo = null;

            return false;       
        }
        
        return true;
    }

    /// <summary>
    /// Fetches the popup config and its payment list separately, each from the promotions
    /// controller during a promotion and otherwise from the store config. The image is loaded from
    /// DordaTo's atlas loader only when the config names one.
    /// </summary>
    private VirtualStorePopUpInfo GenerateVirtualStoreInfo(string popupId)
    {
        if (string.IsNullOrEmpty(popupId))
        {
            return null;
        }

        var store = GetStoreConfig();
        
        if (store == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        
            return null;       
        }
        
        PaymentPopUpConfig popupConfig = null;
        
        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            popupConfig = Singleton<DordaTo>.Instance.promotionsController.GetVirtualPaymentPopUpConfig(popupId); 
        }
        else
        {
            popupConfig = store.GetVirtualPaymentPopUpConfig(popupId);
        }
        
        if (popupConfig == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        
            return null;       
        }
        
        List<VirtualPaymentConfig> paymentsConfig = null;
        
        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            paymentsConfig = Singleton<DordaTo>.Instance.promotionsController.GetVirtualPaymentsConfigFromPopUp(popupId); 
        }
        else
        {
            paymentsConfig = store.GetVirtualPaymentsConfigFromPopUp(popupId);
        }
        
        if (paymentsConfig == null)
        {
            Debug.LogWarning("[PaymentsManager] Empty payments config");
        
            return null;       
        }
        
        var itemsInfo = GenerateVirtualStoreItemsInfo(paymentsConfig);

        if (itemsInfo == null)
        {
            Debug.LogWarning("[PaymentsManager] Empty virtual items");
        
            return null;       
        }
        
		var popupInfo = new VirtualStorePopUpInfo
		{
			popupId = popupId,
			title = popupConfig.GetTitle (),
			description = popupConfig.GetDescription (),

			itemsInfo = itemsInfo
		}; 		

		if (!string.IsNullOrEmpty(popupConfig.imageAtlasName))
		{
			popupInfo.image = GenerateSpriteFromAtlasLoader(popupConfig.imageAtlasName);
		}
        
        return popupInfo;
    }
    
    /// <summary>
    /// Configs with no virtual payments are skipped, so the result can be an empty list.
    /// </summary>
    private List<VirtualStorePopUpItemInfo> GenerateVirtualStoreItemsInfo(List<VirtualPaymentConfig> paymentsConfig)
    {
        if (paymentsConfig == null)
        {
            return null;
        }
        
        var itemsInfo = new List<VirtualStorePopUpItemInfo>();
		
		for (var i = 0; i < paymentsConfig.Count; i++)
        {
            var paymentConfig = paymentsConfig[i];
			
			var paymentItemInfo = GenerateVirtualStoreItemsInfo(paymentConfig);
			
			if (paymentItemInfo == null)
			{
				continue;
			}
			
			itemsInfo.Add(paymentItemInfo);
        }
        
        return itemsInfo;
    }

    /// <summary>
    /// coinCost is the package cost computed for the config's cost type, and the same number is
    /// formatted into the description. Each virtual payment becomes a sub-item with its amount, its
    /// id as an int, and a sprite from the virtual item database.
    /// </summary>
    private VirtualStorePopUpItemInfo GenerateVirtualStoreItemsInfo(VirtualPaymentConfig paymentConfig)
    {
        if (paymentConfig == null)
        {
            return null;
        }
		
		var virtualPayments = paymentConfig.virtualPayments;

		if (virtualPayments == null || virtualPayments.Length <= 0)
		{
			return null;
		}
        
        var virtualPaymentId = paymentConfig.virtualPaymentId;
        
        var description = GenerateFormatedDescription(paymentConfig);
        
        var extraText = paymentConfig.GetExtraText();
        
        var coinCost = GetVirtualPaymentPackageCost(paymentConfig); 
        
        var bestOffer = paymentConfig.bestOffer;
        
        var mostPopular = paymentConfig.mostPopular;

        var offerText = paymentConfig.GetOfferText();
        
		var itemInfo = new VirtualStorePopUpItemInfo
		{
			virtualPaymentId = virtualPaymentId,
			descrition = description,
            extraText = extraText,
            coinCost = coinCost,
            bestOffer = bestOffer,
            mostPopular = mostPopular,
            offerText = offerText,


        }; 		
        
        for (var i = 0; i < virtualPayments.Length; i++)
        {
			var item = virtualPayments[i];
			
			var amount = item.amount;
			var virtualId = item.virtualItemId;
			
			var itemListInfo = new VirtualPopUpSubItemInfo
			{
				amount = amount,
				virtualId = (int)virtualId,
				image = GenerateVirtualStoreSpriteFromVirtualDatabase(virtualId)
			};
			
			itemInfo.items.Add(itemListInfo);
		}
		return itemInfo;
    }
    
    /// <summary>
    /// The description is used as a format string, with {0} the item name and {1} the package cost.
    /// Example: an empty item name, cost 50 and the description "Get {0} for {1}" give "Get this
    /// item for 50".
    /// </summary>
    private string GenerateFormatedDescription(VirtualPaymentConfig paymentConfig)
    {
        if (paymentConfig == null)
        {
            return null;
        }
        var itemName = paymentConfig.itemName;
        if (string.IsNullOrEmpty(itemName))
        {
            itemName = ITEM_NAME_DEFAULT;
        }
        var quantity = GetVirtualPaymentPackageCost(paymentConfig).ToString();
        var arguments = new string[]{itemName, quantity};
        
        return string.Format(paymentConfig.GetDescription(), arguments);
    }

    /// <summary>
    /// CONFIG, CONVERSION and any type not listed return the configured packageCost. The three SUM
    /// types compute a total from unit costs. Those helpers return -1 when the store config or the
    /// payment array is missing, and the -1 is passed on as the cost.
    /// </summary>
    private int GetVirtualPaymentPackageCost(VirtualPaymentConfig paymentConfig)
    {
        if (paymentConfig == null)
        {
            return 0;
        }

        var packageCost = 0;

        if (paymentConfig.packageCostType == VirtualPaymentCostType.CONFIG)
        {
            packageCost = paymentConfig.packageCost;
        }else if (paymentConfig.packageCostType == VirtualPaymentCostType.SUM_ALL_UNITARY_COSTS)
        {
            packageCost = SumAllUnitaryCosts(paymentConfig.virtualPayments);
        }else if (paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_UNITARY_COSTS)
        {
            packageCost = SumLeftStaticUnitaryCosts(paymentConfig.virtualPayments);
        }else if (paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_VARIABLE_UNITARY_COST)
        {
            packageCost = SumLeftVariableUnitaryCosts(paymentConfig.virtualPayments);
        }
        else if (paymentConfig.packageCostType == VirtualPaymentCostType.CONVERSION)
        {
            packageCost = paymentConfig.packageCost;
        }
        else
        {
            packageCost = paymentConfig.packageCost;
        }
        
        return packageCost;
    }
    
    /// <summary>
    /// For the two "left" cost types the amount is what VirtualPaymentsManager reports as left for
    /// that item; otherwise it is the configured amount.
    /// </summary>
    private int GetVirtualItemAmount(VirtualPaymentConfig paymentConfig, VirtualPaymentItemConfig virtualItemConfig)
    {
        if (paymentConfig == null)
        {
            return 0;
        }

        int amount = 0;
        
        if (paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_UNITARY_COSTS || 
            paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_VARIABLE_UNITARY_COST)
        {
            amount = virtualPaymentsManager.GetLeftAmount(virtualItemConfig.virtualItemId);
        }else
        {
            amount = virtualItemConfig.amount;
        }
        
        return amount;
    }

    /// <summary>
    /// Adds unit cost times configured amount for each item and skips items whose unit cost is
    /// negative. Example: unit cost 5 with amount 3, plus an item with cost -1, totals 15.
    /// </summary>
    private int SumAllUnitaryCosts(VirtualPaymentItemConfig[] virtualPayments)
    {
        var store = GetStoreConfig();

        if (virtualPayments == null || store == null)
        {
            return -1;
        }

        var total = 0;

        for (var i = 0; i < virtualPayments.Length; i++)
        {
            var item = virtualPayments[i];
            var cost = store.GetUnitaryCost(item.virtualItemId);
            
            if (cost < 0)
            {
                continue;
            }
            
            var amount = item.amount;
            total += cost * amount;
        }
        return total;
    }
    
    /// <summary>
    /// Like SumAllUnitaryCosts, but the store unit cost is multiplied by the amount left from
    /// VirtualPaymentsManager. Items with a negative cost or left amount are skipped. Example: cost
    /// 4 with 6 left gives 24.
    /// </summary>
    private int SumLeftStaticUnitaryCosts(VirtualPaymentItemConfig[] virtualPayments)
    {
        var store = GetStoreConfig();

        if (virtualPayments == null || store == null)
        {
            return -1;
        }

        var total = 0;

        for (var i = 0; i < virtualPayments.Length; i++)
        {
            var item = virtualPayments[i];
            var cost = store.GetUnitaryCost(item.virtualItemId);
            var left = virtualPaymentsManager.GetLeftAmount(item.virtualItemId);
            
            if (cost < 0 || left < 0)
            {
                continue;
            }
            
            total += cost * left;
        }
        return total;
    }
    
    /// <summary>
    /// The unit cost comes from VirtualPaymentsManager's variable cost instead of the store config,
    /// but the store config must still exist.
    /// </summary>
    private int SumLeftVariableUnitaryCosts(VirtualPaymentItemConfig[] virtualPayments)
    {
        var store = GetStoreConfig();

        if (virtualPayments == null || store == null)
        {
            return -1;
        }

        var total = 0;

        for (var i = 0; i < virtualPayments.Length; i++)
        {
            var item = virtualPayments[i];
            var cost = virtualPaymentsManager.GetVariableCost(item.virtualItemId);
            var left = virtualPaymentsManager.GetLeftAmount(item.virtualItemId);
            
            if (cost < 0 || left < 0)
            {
                continue;
            }
            
            total += cost * left;
        }
        return total;
    }

    /// <summary>The input strings need to match exact case as those in VirtualItemData.VirtualItemIds.</summary>
    public VirtualItemConfig GetVirtualItemConfigFromString(string virtualItemId)
    {
        // Enum.Parse throws ArgumentException for a name that is not a member and
        // ArgumentNullException for null.
        var convertedVirtualItemId = (VirtualItemData.VirtualItemIds)Enum.Parse(typeof(VirtualItemData.VirtualItemIds), virtualItemId);
        return virtualPaymentsManager.GetVirtualItemConfigByVirtualItemId(convertedVirtualItemId);
    }

    public VirtualItemConfig GetVirtualItemConfig(VirtualItemData.VirtualItemIds virtualItemId)
    {
        return virtualPaymentsManager.GetVirtualItemConfigByVirtualItemId(virtualItemId);
    }
    
    /// <summary>
    /// Uses the sprite assigned on the item config first and falls back to DordaTo's atlas by
    /// uiSpriteName. Returns null when neither is available.
    /// </summary>
    private Sprite GenerateVirtualStoreSpriteFromVirtualDatabase(VirtualItemData.VirtualItemIds virtualItemId)
    {
        if (virtualPaymentsManager == null)
        {
            return null;   
        }

        var virtualItemConfig = virtualPaymentsManager.GetVirtualItemConfigByVirtualItemId(virtualItemId);
        if (virtualItemConfig == null)
        {
            return null;
        }

        var sprite = virtualItemConfig.uiSprite;

        if (sprite == null && !string.IsNullOrEmpty(virtualItemConfig.uiSpriteName))
        {
            sprite = GenerateSpriteFromAtlasLoader(virtualItemConfig.uiSpriteName);
        }
        
        return sprite;
    }
    
    /// <summary>
    /// Returns null when DordaTo or its atlas loader is not available.
    /// </summary>
    private Sprite GenerateSpriteFromAtlasLoader(string spriteName)
    {
		if (!Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.atlasLoader == null)
		{
			return null;
		}
		
		return Singleton<DordaTo>.Instance.atlasLoader.GetSpriteFromAtlas(spriteName);
    }

    /// <summary>
    /// Same one-shot pattern as ShowStorePopUp: set the flag false, subscribe, then show.
    /// </summary>
    private void ShowVirtualStorePopUp(string popupId, VirtualStorePopUpInfo popupInfo)
    {
        closedVirtualStorePopUp = false;
        
        paymentsPopUpsManager.OnVirtualStoreClosed += HandleOnVirtualStoreClosed;
        paymentsPopUpsManager.ShowVirtualStorePopUp(popupId, popupInfo);
    }

    private void HandleOnVirtualStoreClosed()
    {
        paymentsPopUpsManager.OnVirtualStoreClosed -= HandleOnVirtualStoreClosed;
        
        closedVirtualStorePopUp = true;
    }
    
	/// <summary>
	/// Enable and disable pass this object as owner. Both are skipped when no Match3Manager
	/// instance is valid.
	/// </summary>
	private void EnableInput()
	{
		if (Singleton<Match3Manager>.IsInstanceValid)
		{
			Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);	
		}
	}
	
	private void DisableInput()
	{
		if (Singleton<Match3Manager>.IsInstanceValid)
		{
			Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);		
		}
	}
	
	// VIRTUAL ///////////////
    private IEnumerator PurchaseVirtualProductLogic(string virtualPaymentId, bool showDialogOkAfterBuyChoosed)
    {
		var showDialogOkAfterBuy = showDialogOkAfterBuyChoosed; 
		
		// Only one virtual purchase flow runs at a time. Later calls are dropped, not queued.
		if (purchasingVirtual)
        {
            yield break;
        }
		
		purchasingVirtual = true;

        VirtualPaymentConfig virtualPaymentConfig = null;
        
        if (!GetPurchaseVirtualProductData(virtualPaymentId, out virtualPaymentConfig))
        {   
			purchasingVirtual = false;
			paymentsPopUpsManager.ShowStoreErrorPopUp();
			yield break;
        }

        // The cost is computed from the config before charging, as in
        // GetVirtualPaymentPackageCost.
        var cost = GetVirtualPaymentPackageCost(virtualPaymentConfig);
        
		// On success the virtual store popup closes and board input is paused until the optional
		// OK dialog is dismissed. On failure the matching store opens so the player can get more
		// currency.
		if (PurchaseVirtualProductPackage(virtualPaymentConfig, cost))
		{
			paymentsPopUpsManager.CloseVirtualStorePopUp();
            
            DisableInput();
			
			if (showDialogOkAfterBuy)
			{
                ShowVirtualPurchaseOkPopUp(virtualPaymentConfig);
                
                while (showingVirtualPurchaseOkTransaction)
                {
                    yield return null;
                }
			}
            
            EnableInput();
        }
		else
        {
			ManageNotAllowedVirtualPurchase(virtualPaymentConfig, cost);
        }
		
		purchasingVirtual = false;
    }
		
	/// <summary>
	/// Same flow as the other overload, except that the caller's cost is charged.
	/// </summary>
	private IEnumerator PurchaseVirtualProductLogic(string virtualPaymentId, int cost, bool showDialogOkAfterBuyChoosed)
	{
		var showDialogOkAfterBuy = showDialogOkAfterBuyChoosed; 
		
		if (purchasingVirtual)
		{
			yield break;
		}
		
		purchasingVirtual = true;

		VirtualPaymentConfig virtualPaymentConfig = null;
		
		if (!GetPurchaseVirtualProductData(virtualPaymentId, out virtualPaymentConfig))
		{   
			purchasingVirtual = false;
			paymentsPopUpsManager.ShowStoreErrorPopUp();
			yield break;
		}

		if (PurchaseVirtualProductPackage(virtualPaymentConfig, cost))
		{
			paymentsPopUpsManager.CloseVirtualStorePopUp();
			DisableInput();
			
			if (showDialogOkAfterBuy)
			{
				ShowVirtualPurchaseOkPopUp(virtualPaymentConfig);
				
				while (showingVirtualPurchaseOkTransaction)
				{
					yield return null;
				}
			}
			EnableInput();
		}else
		{
			ManageNotAllowedVirtualPurchase(virtualPaymentConfig, cost);
		}
		
		purchasingVirtual = false;
	}

    /// <summary>
    /// A soft currency shortfall opens the buy-soft-coins popup sized to the missing amount. Any
    /// other currency opens the main app store.
    /// </summary>
    private void ManageNotAllowedVirtualPurchase(VirtualPaymentConfig virtualPaymentConfig, int cost)
    {
        if (virtualPaymentConfig == null)
        {
            return;
        }
        
        var currencyType = virtualPaymentConfig.currencyType;

        if (currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
        {
        	ShowSoftCoinStorePopUp(cost);
        }else
        {
			ShowMainStorePopUp();	
        }
    }

    /// <summary>
    /// A currency other than hard or soft returns false without charging anything or opening a
    /// store.
    /// </summary>
    private bool PurchaseVirtualProductByCurrency(VirtualPaymentCurrencyType currencyType, 
        int cost, Action purchaseAction, bool closeCurrentPopUpWhenPurchase = true)
    {
        var result = false;
        switch (currencyType)
        {
            case VirtualPaymentCurrencyType.HARD_CURRENCY:
                result = PurchaseVirtualProductWithHardCurrency(cost, purchaseAction, closeCurrentPopUpWhenPurchase);
                break;
            case VirtualPaymentCurrencyType.SOFT_CURRENCY:
                result = PurchaseVirtualProductWithSoftCurrency(cost, purchaseAction, closeCurrentPopUpWhenPurchase);
                break;
        }
        return result;
    }
    
    private bool PurchaseVirtualProductWithHardCurrency(int cost, Action purchaseAction, 
        bool closeCurrentPopUpWhenPurchase = true)
    {
        var result = PurchaseVirtualProductBase(VirtualPaymentCurrencyType.HARD_CURRENCY, 
            cost, purchaseAction, () => { ShowMainStorePopUp(); }, closeCurrentPopUpWhenPurchase);
        return result;
    }
    
    private bool PurchaseVirtualProductWithSoftCurrency(int cost, Action purchaseAction, 
        bool closeCurrentPopUpWhenPurchase = true)
    {
        var result = PurchaseVirtualProductBase(VirtualPaymentCurrencyType.SOFT_CURRENCY, 
            cost, purchaseAction, () => { ShowSoftCoinStorePopUp(cost); }, closeCurrentPopUpWhenPurchase);
        return result;
    }
    
    /// <summary>
    /// Checks the balance, consumes the cost, optionally closes the current popup, then runs
    /// purchaseAction, in that order, so the action sees the reduced balance. With too little
    /// currency only notEnougMoneyAction runs and nothing is charged.
    /// </summary>
    private bool PurchaseVirtualProductBase(VirtualPaymentCurrencyType currencyType, int cost, 
        Action purchaseAction, Action notEnougMoneyAction, bool closeCurrentPopUpWhenPurchase = true)
    {
        bool result;
        
        if (HasEnoughCoins(currencyType, cost))
        {
            ConsumeCoins(currencyType, cost);
            
            if (closeCurrentPopUpWhenPurchase)
            {
                paymentsPopUpsManager.CloseCurrentPopUp();
            }
                
            purchaseAction();

            result = true;
        }
        else
        {
            notEnougMoneyAction();

            result = false;
        }

        return result;
    }

    /// <summary>
    /// The payment config comes from the promotions controller during a promotion, otherwise from
    /// the store config. A missing store config fails even during a promotion, and a config with no
    /// virtual payments counts as missing.
    /// </summary>
    private bool GetPurchaseVirtualProductData(string virtualPaymentId, 
            out VirtualPaymentConfig virtualPaymentConfig)
    {
        if (string.IsNullOrEmpty(virtualPaymentId))
        {
            Debug.LogWarning("[PaymentsManager] Wrong purchasing virtual store request");
            
            virtualPaymentConfig = null;
            
            return false;
        }
        
        var store = GetStoreConfig();

        if (store == null)
        {
            Debug.LogWarning("[PaymentsManager] Empty store config");

            virtualPaymentConfig = null;

            return false;
        }
        
        virtualPaymentConfig = null;

        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            virtualPaymentConfig = Singleton<DordaTo>.Instance.promotionsController.GetVirtualPaymentConfig(virtualPaymentId);
        }
        else
        {
            virtualPaymentConfig = store.GetVirtualPaymentConfig(virtualPaymentId);
        }
        
        if (virtualPaymentConfig == null || virtualPaymentConfig.virtualPayments == null ||
            virtualPaymentConfig.virtualPayments.Length == 0)
        {
            Debug.LogWarning("[PaymentsManager] Empty virtual payment config");
        
            virtualPaymentConfig = null;
        
            return false;       
        }
        
        return true;
    }
    
    /// <summary>
    /// Copies the config's item array into a list, charges the given cost, grants the items and
    /// raises OnVirtualProductPurchased. Returns false without charging when the balance is too
    /// low.
    /// </summary>
    private bool PurchaseVirtualProductPackage(VirtualPaymentConfig paymentConfig, int cost)
    {
        if (paymentConfig == null)
        {
            return false;
        }
        
        if (HasEnoughCoins(paymentConfig.currencyType, cost))
        {
            var virtualPayments = new List<VirtualPaymentItemConfig>(paymentConfig.virtualPayments);
            
            ConsumeCoins(paymentConfig.currencyType, cost);
            PurchaseVirtualProductsList(virtualPayments);
            
            if (OnVirtualProductPurchased != null)
            {
                OnVirtualProductPurchased(paymentConfig.virtualPaymentId, cost);
            }
            
            return true;
	    }
        return false;
    }

    /// <summary>
    /// Any currency other than SOFT_CURRENCY is checked against hard coins. A missing
    /// VirtualPaymentsManager reports that there is not enough.
    /// </summary>
    private bool HasEnoughCoins(VirtualPaymentCurrencyType currencyType, int cost)
    {
        if (virtualPaymentsManager == null)
        {
            return false;
        }
        
        if (currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
        {
            return virtualPaymentsManager.HasEnoughSoftCoins(cost);
        }
        
        return virtualPaymentsManager.HasEnoughHardCoins(cost);
    }

    /// <summary>
    /// Mirrors HasEnoughCoins: soft currency consumes soft coins, and everything else consumes hard
    /// coins.
    /// </summary>
    private void ConsumeCoins(VirtualPaymentCurrencyType currencyType, int cost)
    {
        if (virtualPaymentsManager == null)
        {
            return;
        }
        
        if (currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
        {
            virtualPaymentsManager.ConsumeSoftCoin(cost);
        }
        else
        {
            virtualPaymentsManager.ConsumeHardCoin(cost);    
        }
    }

    private void AddCoins(VirtualPaymentCurrencyType currencyType, int amount)
    {
        if (virtualPaymentsManager == null)
        {
            return;
        }
        
        if (currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
        {
            virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.SOFT_COIN, amount);
        }
        else
        {
            virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.HARD_COIN, amount);    
        }
    }

    private void AddSoftGate(string chapterName, int levelNumber)
    {
        if (virtualPaymentsManager == null)
        {
            return;
        }
        virtualPaymentsManager.AddSoftGate(chapterName, levelNumber);
    }

    /// <summary>
    /// itemName stays null when no config is given and is passed to the popup manager as is.
    /// </summary>
    private void ShowVirtualPurchaseOkPopUp(VirtualPaymentConfig virtualPaymentConfig)
    {
		showingVirtualPurchaseOkTransaction = true;
		
		string itemName = null;
		
		if (virtualPaymentConfig != null)
		{
			itemName = virtualPaymentConfig.itemName;
		}
		
		paymentsPopUpsManager.OnDialogOkClosed += HandleOnDialogOkClosed;
        paymentsPopUpsManager.ShowVirtualPurchaseOkPopUp(itemName);
    }
    
    private void HandleOnDialogOkClosed()
    {
        paymentsPopUpsManager.OnDialogOkClosed -= HandleOnDialogOkClosed;
        
        showingVirtualPurchaseOkTransaction = false;
    }

	/// <summary>
	/// Offers only the shortfall. Example: a cost of 500 with a balance of 320 gives 180 soft
	/// coins, priced in hard coins by ConvertSoftCoinToHardCoin.
	/// </summary>
	private void ShowSoftCoinStorePopUp(int softCoinCost)
	{
		if (virtualPaymentsManager == null || paymentsPopUpsManager == null)
		{
			return;
		}
		
		var softCoinAmount = softCoinCost - virtualPaymentsManager.GetSoftCoinsBalance();
		var hardCoinCost = virtualPaymentsManager.ConvertSoftCoinToHardCoin(softCoinAmount);
		
		var popUpInfo = new BuySoftCoinPopupInfo
		{
			softCoinAmount = softCoinAmount,
			hardCoinCost = hardCoinCost
		};
		
        paymentsPopUpsManager.ShowBuySoftCoinPopUp(popUpInfo);
	}
	
    /// <summary>
    /// Read fresh on every call, so the current configuration is always used.
    /// </summary>
    private Store GetStoreConfig()
    {
        return Singleton<DordaTo>.Instance.configuration.store;
    }
    
    /// <summary>
    /// Items are granted one by one in list order, with OnVirtualItemAdded raised after each.
    /// Duplicate item ids are added separately.
    /// </summary>
    private void PurchaseVirtualProductsList(List<VirtualPaymentItemConfig> virtualPayments)
    {
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] PurchaseVirtualProductsList </color>");
		}

		for (var i = 0; i < virtualPayments.Count; i++)
        {
            var item = virtualPayments[i];
            
            if(logPayments)
			{
				Debug.Log("<color=yellow>[PaymentsManager] AddVirtualProduct. virtualItemId = " + 
						item.virtualItemId + ". amount = " + item.amount + " </color>");
			}
            
            virtualPaymentsManager.AddVirtualProduct(item.virtualItemId, item.amount);
		
            if (OnVirtualItemAdded != null)
            {
				OnVirtualItemAdded(item.virtualItemId, item.amount);
            }
		}
	}
	
	// INTERNET ///////////////
    private void StartInternetChecking()
    {
        // A check already in progress is joined, not restarted; callers then wait on the same
        // internetChecking flag.
        if (internetChecking || internetChecker == null)
        {
            return;
        }

        // internetOK is reset so an old positive result cannot pass before the new answer arrives.
        internetChecking = true;
        internetOK = false;

        internetChecker.OnInternetCheckerDone += HandleOnInternetCheckerDone;
        internetChecker.StartChecking();
    }
    
    /// <summary>
    /// One-shot handler: it unsubscribes, then stores the result and releases the waiting loops.
    /// </summary>
    private void HandleOnInternetCheckerDone(bool hasInternet)
    {
        internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        
        internetChecking = false;

        internetOK = hasInternet;
    }

    // PENDING PURCHASES ///////////////
    private void CheckSaveGameTransactions()
    {
        // The key is deleted after the check, so it runs once each time CheckPurchases is set to
        // 1.
        CheckSaveGameTransactionAndroid();

        PlayerPrefs.DeleteKey("CheckPurchases");
    }
    
    private void CheckSaveGameTransactionAndroid()
    {
    }

    private void CheckSaveGameTransactioniOS()
    {
    }

    // SAVE ////////////////////////////////////////////////////////////////////////////////////
    private void ManageAppStoreProductSaving(string appStorePaymentId)
    {   
        // Only products with more than one item are recorded as purchased bundles. Single-item
        // products are not saved and stay purchasable.
        var store = GetStoreConfig();
        
        if (store == null)
        {
            Debug.LogWarning("[PaymentsManager] Wrong configuration");
        }
        
        List<VirtualPaymentItemConfig> virtualPayments = null;
        
        if (Singleton<DordaTo>.Instance.promotionsController.HasPromotion)
        {
            virtualPayments = Singleton<DordaTo>.Instance.promotionsController.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId);
        }
        else
        {
            virtualPayments = store.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId);
        }
        
        if (virtualPayments == null || virtualPayments.Count == 0)
        {
            Debug.LogWarning("[PaymentsManager] No virtual product related to paymentId");
            return;
        }

        if (virtualPayments.Count > 1)
        {
            SaveBundlePurchased(appStorePaymentId);
        }
    }

	// IS PRODUCT BUNDLE PURCHASED ///////////////
	private bool IsBundlePurchased(string productId)
	{
        // GenerateBundleStoreItemInfo uses this to hide bundles that were already bought.
        return Singleton<DordaTo>.Instance.memoryCard.store.IsBundleIdPurchased(productId);
	}
    
    private void SaveBundlePurchased(string productId)
    {
        // The game is saved right after recording, so the bundle stays hidden after a restart.
        Singleton<DordaTo>.Instance.memoryCard.store.SaveBundleIdPurchased(productId);
        Singleton<DordaTo>.Instance.memoryCard.SaveGame();
	}

    // INACTIVE PRODUCT CONTROL ///////////////

    private bool IsProductIdActive(string productId)
    {
        // Ids saved as active skip the level requirement in IsPaymentActive.
        return Singleton<DordaTo>.Instance.memoryCard.store.IsProductIdActive(productId);
    }
    
    private void SaveProductIdActive(string productId)
    {
        // Saved at once, so an unlocked offer stays unlocked across sessions.
        Singleton<DordaTo>.Instance.memoryCard.store.SaveProductIdActive(productId);
        Singleton<DordaTo>.Instance.memoryCard.SaveGame();
    }
    
    // EVENTS METHODS //////////////////////////////////////////////////////////////////////////
	private void HandleSceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		// Rebuilding the main popup data on each scene load lets IsPaymentActive record offers
		// unlocked by progress made in the previous scene.
		RefreshAppStorePopUpInfoData();
	}
}
