/*
 * Connects the app to the Prime31 store plugin and turns its product and purchase callbacks into
 * the base class's OnProductsRequested and OnTransactionFinished delegates. Awake subscribes to
 * the Google billing events and then initialises the plugin, and OnDestroy unsubscribes them. A
 * purchase saves its product id in PlayerPrefs before it starts. When a later Google inventory
 * query returns a consumable purchase with that id, success is reported through the same
 * ProcessTransaction path. A flag set by the billing-support events gates that recovery, and
 * confirmed support also triggers a product reload.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public class IAPComboStoreManager : IAppStoreManager
{
    #region constants

    private const string ERROR_EMPTY_PRODUCTS_LIST = "EMPTY_PRODUCTS_LIST";
    private const string LOG_PAYMENTS = "LogPayments";
    private const string PP_CONFIRMED_TRANSACTIONS = "CONFIRMED_TRANSACTIONS";
    private const char CONFIRMED_TRANSACTIONS_SEPARATOR = ';';

    public const string PENDING_PURCHASE_ID = "PENDING_PURCHASE_ID";

    #endregion

    #region public properties
    /// <summary>
    /// Read in Awake from the debug controller. It gates the informational logs here and the
    /// plugin's own logging, but warnings are written regardless.
    /// </summary>
    public bool logPayments;
    #endregion

    #region private properties

    /// <summary>
    /// Set only by the two billing-support events. It starts false, so inventory results that
    /// arrive before either event are ignored, the same as when billing is unsupported.
    /// </summary>
    private bool androidBillingSupported;

    #endregion

    #region public methods
    public IAPComboStoreManager()
    {
    }
    #endregion

    private void Awake()
    {
        logPayments = Singleton<DebugController>.Instance.ShowLogs(LOG_PAYMENTS);
        Prime31.GoogleIAB.enableLogging(logPayments);
        // Configure runs before init, so the billing event handlers are already attached when the
        // plugin starts up.
        Configure();
        string key=@"YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        Prime31.IAP.init(key);
    }

    private void Start()
    {
        Initalize();
    }

    /// <summary>
    /// The billing events are static, so the handlers must be detached here or they would keep
    /// calling into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        Release();
    }

    public override void RequestProducts(string[] productIds)
    {
        if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Requesting products </color>");
        // The same id array is passed for both id arguments, and the results arrive later in
        // HandleRequestProductData.
        Prime31.IAP.requestProductData(productIds, productIds, HandleRequestProductData);
    }

    public override void PurchaseProduct(string productId)
    {
        if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Requesting purchase: " + productId + " </color>");
        // Saved before the purchase starts so that a later inventory query can match a consumable
        // purchase against it and report that purchase as successful.
        PlayerPrefs.SetString(PENDING_PURCHASE_ID, productId);
        Prime31.IAP.purchaseConsumableProduct(productId, (success, errorMsg) =>
        {
            ProcessTransaction(productId, success, errorMsg);
        });
    }

    #region private methods

    /// <summary>
    /// A null list is the only failure case: it reports success false, ERROR_EMPTY_PRODUCTS_LIST
    /// and a null product list. A non-null but empty list still counts as success and passes an
    /// empty list on.
    /// </summary>
    private void HandleRequestProductData(List<Prime31.IAPProduct> productsList)
    {
        List<ProductInfo> productsInfo = null;
        bool success;
        string errorMsg;
        if (productsList != null)
        {
            if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Product list loaded:</color>");
            if(logPayments) Prime31.Utils.logObject(productsList);
            productsInfo = GenerateProductsInfo(productsList);
            success = true;
            errorMsg = null;
        }
        else
        {
            if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Product list NULL</color>");
            success = false;
            errorMsg = ERROR_EMPTY_PRODUCTS_LIST;
        }
        // Listeners are optional; if none is attached, the result is dropped.
        if (OnProductsRequested != null)
        {
            OnProductsRequested(productsInfo, success, errorMsg);
        }
    }

    /// <summary>
    /// Maps plugin products to ProductInfo in their original order and skips null entries. It
    /// returns null only for a null input, so an empty input gives an empty list.
    /// </summary>
    private List<ProductInfo> GenerateProductsInfo(List<Prime31.IAPProduct> iapProductList)
    {
        if(iapProductList == null)return null;
        List<ProductInfo> list = new List<ProductInfo>();
        for (int i = 0; i < iapProductList.Count;i++)
        {
            Prime31.IAPProduct iapProduct = iapProductList[i];
            if (iapProduct == null)continue;
            ProductInfo productInfo = GenerateProductsInfo(iapProduct);
            if (productInfo == null) continue;
            list.Add(productInfo);
        }
        return list;
    }

    private ProductInfo GenerateProductsInfo(Prime31.IAPProduct iapProduct)
    {
        if(iapProduct == null)return null;
        ProductInfo productInfo = new ProductInfo();
        productInfo.productId = iapProduct.productId;
        productInfo.currencyCode = iapProduct.currencyCode;
        productInfo.description = iapProduct.description;
        // Falls back to the raw price when the store gives no formatted one. For example, an empty
        // formattedPrice with a price of "0.99" sets both fields to "0.99".
        string formattedPrice = iapProduct.formattedPrice;
        if (string.IsNullOrEmpty(formattedPrice))
        {
            formattedPrice = iapProduct.price;
        }
        productInfo.formattedPrice = formattedPrice;
        productInfo.price = iapProduct.price;
        productInfo.title = iapProduct.title;
        productInfo.countryCode = iapProduct.countryCode;
        return productInfo;
    }

    /// <summary>
    /// Shared by the purchase callback and the inventory recovery path, so listeners receive the
    /// same event shape from both.
    /// </summary>
    private void ProcessTransaction(string productId, bool success, string errorMsg)
    {
        if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Purchase reponse. ProductId: " + productId + ". success = "+success + ". errorMsg = "+errorMsg+" </color>");
        if (OnTransactionFinished != null)
        {
            OnTransactionFinished(productId, success, errorMsg);
        }
    }

    private void Configure()
    {
        SubscribeAndroidChecks();
    }

    private void Initalize()
    {

    }

    private void Release()
    {
        UnsubcribeAndroidChecks();
    }

    private void SubscribeAndroidChecks()
    {
        Prime31.GoogleIABManager.billingSupportedEvent += HandleBillingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent += HandleBillingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent += HandleAndroidQueryInventorySucceededEvent;
    }

    private void UnsubcribeAndroidChecks()
    {
        Prime31.GoogleIABManager.billingSupportedEvent -= HandleBillingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent -= HandleBillingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent -= HandleAndroidQueryInventorySucceededEvent;
    }

    private void HandleBillingSupportedEvent()
    {
        if (logPayments) Debug.Log("<color=yellow>[PaymentsManager] HandleBillingSupportedEvent</color>");
        androidBillingSupported = true;
        // Once billing is confirmed, asks the shared payments manager to load products, passing
        // true.
        Singleton<ObnoNex.AppManager.DordaTo>.Instance.paymentsManager.RequestLoadProducts(true);
    }

    private void HandleBillingNotSupportedEvent(string error)
    {
        if (logPayments) Debug.Log("<color=yellow>[PaymentsManager] HandleBillingNotSupportedEvent</color>");
        Debug.LogWarning("[PaymentsManager] Error: Billing not supported: " + error);
        androidBillingSupported = false;
    }

    /// <summary>
    /// Handles only purchases whose developer payload is exactly "consume", using an ordinal
    /// comparison. Each of them is consumed. The first one whose product id equals the saved
    /// pending id is also reported as a successful transaction. Nothing is done when billing is
    /// unsupported or the purchase list is null or empty.
    /// </summary>
    private void HandleAndroidQueryInventorySucceededEvent(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
    {
        if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] HandleAndroidQueryInventorySucceededEvent</color>");
        if (logPayments && skus!=null)
        {
            int i;
            for (i = 0; i < skus.Count; i++)
            {
                if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Requested product in queryInventory : " + skus[i].ToString() + "</color>");
            }
        }

        if (!androidBillingSupported)
        {
            Debug.LogWarning("[PaymentsManager] Error: Billing not supported");
            return;
        }
        if (purchases == null || purchases.Count == 0){
            if (logPayments) Debug.Log("<color=yellow>[PaymentsManager] No products failed to consum</color>");
            return;
        }
        // Starts true only if a pending id was saved. It turns false after the first match, so
        // each query reports at most one success.
        bool hasPendingPrfify = PlayerPrefs.HasKey(PENDING_PURCHASE_ID);
        int j=0;
        for (j=0;j<purchases.Count;j++){
            Prime31.GooglePurchase purchase = purchases[j];
            if (purchase == null) continue;
            if(logPayments) Debug.Log("<color=yellow>[PaymentsManager] Requested purchase in queryInventory : " + purchase.ToString() + "</color>");
            if (!string.IsNullOrEmpty(purchase.developerPayload) && string.Compare(purchase.developerPayload, "consume", System.StringComparison.Ordinal) == 0)
            {
                // For example, with a pending id of "gems_100" and consumable purchases gems_100
                // and coins_50, success is reported for gems_100 only, and both purchases are
                // consumed.
                if (hasPendingPrfify && !string.IsNullOrEmpty(purchase.productId) && string.Compare(PlayerPrefs.GetString(PENDING_PURCHASE_ID, string.Empty), purchase.productId, System.StringComparison.Ordinal) == 0) {
                    ProcessTransaction(purchase.productId, true, null);
                    hasPendingPrfify = false;
                }
                // Runs whether or not the purchase matched the pending id.
                Prime31.GoogleIAB.consumeProduct(purchase.productId);
            }
        }
        // The saved id is removed only when a pending id existed and no purchase matched it; after
        // a match the key stays in place.
        if (hasPendingPrfify)
        {
            PlayerPrefs.DeleteKey(PENDING_PURCHASE_ID);
        }
    }

    #endregion
}
