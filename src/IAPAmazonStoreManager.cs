#if UNITY_ANDROID
using System.Collections.Generic;
using UnityEngine;
using com.amazon.device.iap.cpt;
using ElmeNex.Core.Utils;

public class IAPAmazonStoreManager : IAppStoreManager
{
    private const string ERROR_EMPTY_PRODUCTS_LIST = "EMPTY_PRODUCTS_LIST";
    private const string LOG_PAYMENTS = "LogPayments";

    private bool logPayments;
    private bool androidBillingSupported;
    private string currentProductId;

    private Dictionary<string, ProductData> productDataMap;
    private List<string> unavailableSkus;

    private IAmazonIapV2 _iapService;

    private IAmazonIapV2 iapService
    {
        get
        {
            if (_iapService == null)
            {
                _iapService = AmazonIapV2Impl.Instance;
            }

            return _iapService;
        }
    }

    private void Awake()
    {
        Configure();
    }

    private void Start()
    {
        logPayments = Singleton<DebugController>.Instance.ShowLogs(LOG_PAYMENTS);
    }

    private void OnDestroy()
    {
        Release();
    }

    #region Init

    private void Configure()
    {

    }

    private void Release()
    {

    }

    private void SubscribeAmazonEvents()
    {
        iapService.AddGetProductDataResponseListener(HandleRequestProductData);
        iapService.AddPurchaseResponseListener(HandlePurchaseResponseListener);
        iapService.AddGetPurchaseUpdatesResponseListener(HandleGetPurchaseUpdatesResponseListener);
    }

    private void UnsubcribeAmazonEvents()
    {
        iapService.RemoveGetProductDataResponseListener(HandleRequestProductData);
        iapService.RemovePurchaseResponseListener(HandlePurchaseResponseListener);
        iapService.RemoveGetPurchaseUpdatesResponseListener(HandleGetPurchaseUpdatesResponseListener);
    }

    #endregion

    #region Product Info

    /// <summary>
    /// Requests the products by product ids.
    /// </summary>
    /// <param name="productIds">Product identifiers.</param>
    public override void RequestProducts(string[] productIds)
    {
        if (logPayments)
        {
            Debug.Log($"<color=yellow>[PaymentsManager] Requesting products </color>");
        }
    }

    //Callback from Amazon.
    private void HandleRequestProductData(GetProductDataResponse args)
    {
        List<ProductInfo> products = new List<ProductInfo>();
        bool success = false;
        string error = null;
        if (logPayments)
        {
            Debug.Log("GetProductDataResponse Status: " + args.Status);
        }
        if (string.Compare(args.Status, "SUCCESSFUL", System.StringComparison.Ordinal) == 0)
        {
            this.productDataMap = args.ProductDataMap;
            this.unavailableSkus = args.UnavailableSkus;

            if (logPayments)
            {
                Debug.Log($"<color=yellow>[PaymentsManager] Product list loaded:</color>");
            }

            foreach (KeyValuePair<string, ProductData> entry in productDataMap)
            {
                if (logPayments)
                {
                    Debug.Log(entry.Value.ToJson());
                }
                products.Add(GenerateProductInfo(entry.Value));
            }

            success = true;
            error = null;
            GetPurchaseUpdates();
        }
        else
        {
            if (logPayments)
            {
                Debug.Log($"<color=yellow>[PaymentsManager] Product list NULL</color>");
            }

            success = false;
            error = ERROR_EMPTY_PRODUCTS_LIST;
        }

        if (OnProductsRequested != null)
        {
            OnProductsRequested(products, success, error);
        }
    }

    private ProductInfo GenerateProductInfo(ProductData productData)
    {
        if (productData == null)
        {
            return null;
        }
        
        return new ProductInfo()
        {
            productId = productData.Sku,
            description = productData.Description,
            formattedPrice = productData.Price,
            title = productData.Title,
            price = productData.Price,
            currencyCode = "USD",
            countryCode = string.Empty
        };
    }

    #endregion

    #region Purchase
    /// <summary>
    /// Purchases a product by product id and item type.
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    public override void PurchaseProduct(string productId)
    {
        if (logPayments)
        {
            Debug.Log($"<color=yellow>[PaymentsManager] Requesting purchase: {productId} </color>");
        }

        currentProductId = productId;
    }

    // Callback from Amazon.
    private void HandlePurchaseResponseListener(PurchaseResponse args)
    {
        bool success = false;
        string statusMsg = null;

        if (string.Compare(args.Status, "SUCCESSFUL", System.StringComparison.Ordinal) == 0)
        {
            NotifyFullfilment(args.PurchaseReceipt.ReceiptId);
            
            if (logPayments)
            {
                Debug.Log("Amazon purchaseSucceededEvent: " + args.PurchaseReceipt.Sku);
            }

            success = true;
            statusMsg = null;
        }
        else
        {
            if (logPayments)
            {
                Debug.LogError("Amazon purchaseFailedEvent: " + args.Status);
            }

            success = false;
            statusMsg = ("purchaseFailedEvent: " + args.Status);
        }

        string productId;
        if (args.PurchaseReceipt != null && args.PurchaseReceipt.Sku != null)
        {
            productId = args.PurchaseReceipt.Sku;
        }
        else
        {
            productId = currentProductId;
        }

        if (logPayments)
        {
            Debug.Log($"<color=yellow>[PaymentsManager] Purchase reponse. ProductId: {productId}. success = {success}. errorMsg = {statusMsg} </color>");
        }

        if (OnTransactionFinished != null)
        {
            OnTransactionFinished(productId, success, statusMsg);
        }

        currentProductId = null;
    }

    private void NotifyFullfilment(string receiptId)
    {
        NotifyFulfillmentInput input = new NotifyFulfillmentInput();
        input.ReceiptId = receiptId;
        input.FulfillmentResult = "FULFILLED";

        // Notify the Fullfilment
        iapService.NotifyFulfillment(input);
        if (logPayments)
        {
            Debug.Log("NotifyFulfillment: " + receiptId);
        }
    }

    private void GetPurchaseUpdates()
    {
        ResetInput input = new ResetInput();
        input.Reset = false;
        iapService.GetPurchaseUpdates(input);
    }

    // Callback from Amazon.
    private void HandleGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponse args)
    {
        if (string.Compare(args.Status, "SUCCESSFUL", System.StringComparison.Ordinal) == 0)
        {
            if (logPayments)
            {
                Debug.Log("GetPurchaseUpdatesResponse Receipts: " + args.Receipts.Count);
            }

            for (int i = 0; i < args.Receipts.Count; i++)
            {
                if (args.Receipts[i].CancelDate == 0)
                {
                    NotifyFullfilment(args.Receipts[i].ReceiptId);

                    if (OnTransactionFinished != null)
                    {
                        OnTransactionFinished(args.Receipts[i].Sku, true, null);
                    }
                }

                if (logPayments)
                {
                    Debug.Log(string.Format("Receipt {0} cancelDate {1} purchaseDate {2} sku {3} productType {4}",
                                            args.Receipts[i].ReceiptId, args.Receipts[i].CancelDate,
                                            args.Receipts[i].PurchaseDate, args.Receipts[i].Sku,
                                            args.Receipts[i].ProductType));
                }
                
            }

            if (logPayments)
            {
                Debug.Log("GetPurchaseUpdatesResponse Receipts HasMore: " + args.HasMore);
            }

            // If HasMore purchases is true call iapService.GetPurchaseUpdates with Reset false to get more purchases
            if (args.HasMore)
            {
                GetPurchaseUpdates();
            }
        }
    }


    #endregion
}
#endif
