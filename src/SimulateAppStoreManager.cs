/*
 * Simulates a store for testing. Products come from inspector lists set up per platform, and
 * requests and purchases answer after a configurable delay through the base class delegates. Start
 * picks the product list for the current platform and looks up the pop-up manager, so requests
 * should come after Start. Inspector flags can force request or purchase errors and decide whether
 * purchase pop-ups appear.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElmeNex.Core.Utils;

public class SimulateAppStoreManager : IAppStoreManager
{
    #region constants

    public const string PLATFORM_ID_IOS = "IOS";
    public const string PLATFORM_ID_ANDROID = "ANDROID";
    public const string PLATFORM_ID_AMAZON = "AMAZON";

    #endregion

    #region unity editor properties

    /// <summary>
    /// Overwritten in Start with the list that simulatedProductsPlatforms holds for the current
    /// platform.
    /// </summary>
    public ProductInfo[] simulatedProducts;
    public ProductInfoPlatform[] simulatedProductsPlatforms;
    public bool simulateRequestProductsError;
    public bool simulatePurchaseProductError;
    /// <summary>
    /// Delay in seconds before each simulated response.
    /// </summary>
    public float simulateResponseTime;

    #endregion

    #region public properties

    public bool showPurchaseOkPopUp = true;
    public bool showPurchaseErrorPopUp = true;
    /// <summary>
    /// Fetched in Start from the shared payments manager; while it is null, no pop-ups are shown.
    /// </summary>
    private PaymentsPopUpsManager paymentsPopUpsManager;

    #endregion

    #region unity events

    public SimulateAppStoreManager()
    {
    }

    private void Start()
    {
        GetSimulatedProducts();
        paymentsPopUpsManager = Singleton<ObnoNex.AppManager.DordaTo>.Instance.paymentsManager.paymentsPopUpsManager;
    }

    #endregion

    #region public methods

    public override void RequestProducts(string[] productIds)
    {
        StartCoroutine(SimulateRequestProducts(productIds));
    }

    public override void PurchaseProduct(string productId)
    {
        StartCoroutine(SimulatePurchaseProduct(productId));
    }

    #endregion

    #region private methods

    /// <summary>
    /// Collects the configured products in request order and skips unknown ids. For example, ids a,
    /// b and x with only a and b configured give [a, b] and success; a request for only x gives an
    /// empty list and EMPTY_PRODUCTS.
    /// </summary>
    private IEnumerator SimulateRequestProducts(string[] productIds)
    {
        yield return new WaitForSeconds(simulateResponseTime);

        List<ProductInfo> products = new List<ProductInfo>();
        for (int i = 0; i < productIds.Length; i++)
        {
            string productId = productIds[i];
            ProductInfo product = GetProduct(productId);
            if (product != null)
            {
                products.Add(product);
            }
        }
        bool success = false;
        string errorMsg = null;

        // A forced error still passes the found products along, but with success false.
        if (simulateRequestProductsError)
        {
            success = false;
            errorMsg = "SIMULATED_ERROR";
        }
        else
        {
            success = products.Count > 0;
            errorMsg = null;
            if (!success)
            {
                errorMsg = "EMPTY_PRODUCTS";
            }
        }
        if (OnProductsRequested != null)
        {
            OnProductsRequested(products, success, errorMsg);
        }

        yield return null;
    }

    /// <summary>
    /// The pop-up, if enabled, is shown before listeners are told the result.
    /// </summary>
    private IEnumerator SimulatePurchaseProduct(string productId)
    {
        yield return new WaitForSeconds(simulateResponseTime);
        bool success = false;
        string errorMsg = null;
        if (simulatePurchaseProductError)
        {
            success = false;
            errorMsg = "SIMULATED_ERROR";
            ShowError();
        }
        else
        {
            success = true;
            errorMsg = null;
            ShowSuccess();
        }
        if (OnTransactionFinished != null)
        {
            OnTransactionFinished(productId, success, errorMsg);
        }
        yield return null;
    }

    /// <summary>
    /// Linear search that returns the first product whose id is exactly equal, or null if none
    /// matches.
    /// </summary>
    private ProductInfo GetProduct(string productId)
    {
        for (int i = 0; i < simulatedProducts.Length; i++)
        {
            ProductInfo productInfo= simulatedProducts[i];
            if (productInfo.productId == productId)
            {
                return productInfo;
            }
        }
        return null;
    }

    private void ShowError()
    {
        if (!showPurchaseErrorPopUp) return;
        if (paymentsPopUpsManager != null)
        {
            paymentsPopUpsManager.ShowStoreErrorPopUp();
        }
    }

    private void ShowSuccess()
    {
        if (!showPurchaseOkPopUp) return;
        if (paymentsPopUpsManager != null)
        {
            paymentsPopUpsManager.ShowAppStorePurchaseOkPopUp();
        }
    }

    private void GetSimulatedProducts()
    {
        string platformId = GetCurrentPlaformId();
        simulatedProducts = GetProductInfo(platformId);
        
    }

    private ProductInfo[] GetProductInfo(string platformId)
    {
        if (simulatedProductsPlatforms == null || string.IsNullOrEmpty(platformId)) return null;
        // First throws if no entry has this platform id, so each platform in use needs an entry.
        ProductInfo[] products = (from productInfo in simulatedProductsPlatforms where productInfo.platformId==platformId select productInfo.simulatedProducts).First();
        return products;
    }

    /// <summary>
    /// The block reassigns the value unconditionally, so this returns ANDROID.
    /// </summary>
    private string GetCurrentPlaformId()
    {
        string platformId = PLATFORM_ID_IOS;
        {
            platformId = PLATFORM_ID_ANDROID;
        }
        return platformId;
    }

    #endregion


}
