// Stand-in for the Amazon In-App Purchasing plug-in (com.amazon.device.iap.cpt): no Amazon store is reached; a
// purchase-updates query answers that nothing was bought (the game's Amazon store manager asks for nothing else).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);
    public delegate void PurchaseResponseDelegate(PurchaseResponse response);
    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse response);

    public interface IAmazonIapV2
    {
        void NotifyFulfillment(NotifyFulfillmentInput input);
        void GetPurchaseUpdates(ResetInput input);
        void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener);
        void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate listener);
        void AddPurchaseResponseListener(PurchaseResponseDelegate listener);
        void RemovePurchaseResponseListener(PurchaseResponseDelegate listener);
        void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener);
        void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener);
    }

    public class AmazonIapV2Impl : IAmazonIapV2
    {
        private static AmazonIapV2Impl instance;

        private GetProductDataResponseDelegate productDataListeners;
        private PurchaseResponseDelegate purchaseListeners;
        private GetPurchaseUpdatesResponseDelegate purchaseUpdatesListeners;

        public static IAmazonIapV2 Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AmazonIapV2Impl();
                }
                return instance;
            }
        }

        /// <summary>No purchase is ever made here, so there is nothing to fulfil.</summary>
        public void NotifyFulfillment(NotifyFulfillmentInput input)
        {
        }

        /// <summary>Nothing was ever bought here: the answer is a successful, empty list.</summary>
        public void GetPurchaseUpdates(ResetInput input)
        {
            if (purchaseUpdatesListeners != null)
            {
                // The listeners run at once, inside this call and before it returns, whereas the
                // plug-in answers later through its listener; input is not read, so a reset gets
                // the same empty list.
                purchaseUpdatesListeners(new GetPurchaseUpdatesResponse { Status = "SUCCESSFUL", Receipts = new List<PurchaseReceipt>(), HasMore = false });
            }
        }

        /// <summary>
        /// Product-data and purchase listeners are only stored here: nothing in this stub calls
        /// them, unlike the plug-in, which answers its requests through them.
        /// </summary>
        public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener) { productDataListeners += listener; }
        public void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate listener) { productDataListeners -= listener; }
        public void AddPurchaseResponseListener(PurchaseResponseDelegate listener) { purchaseListeners += listener; }
        public void RemovePurchaseResponseListener(PurchaseResponseDelegate listener) { purchaseListeners -= listener; }
        public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener) { purchaseUpdatesListeners += listener; }
        public void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener) { purchaseUpdatesListeners -= listener; }
    }

    public class ProductData
    {
        public string Sku;
        public string Title;
        public string Description;
        public string Price;

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class PurchaseReceipt
    {
        public string ReceiptId;
        public string Sku;
        public string ProductType;
        public long PurchaseDate;
        public long CancelDate;
    }

    public class GetProductDataResponse
    {
        public string Status;
        public Dictionary<string, ProductData> ProductDataMap;
        public List<string> UnavailableSkus;
    }

    public class PurchaseResponse
    {
        public string Status;
        public PurchaseReceipt PurchaseReceipt;
    }

    public class GetPurchaseUpdatesResponse
    {
        public string Status;
        public List<PurchaseReceipt> Receipts;
        public bool HasMore;
    }

    public class NotifyFulfillmentInput
    {
        public string ReceiptId;
        public string FulfillmentResult;
    }

    public class ResetInput
    {
        public bool Reset;
    }
}
