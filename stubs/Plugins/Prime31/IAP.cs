// Stand-in for Prime31's cross-platform IAP combo API: no store is reached. A product query answers, as the store would,
// with those of the asked ids that the store's catalogue holds (catalogue.json beside this file: title, description,
// price); every purchase answers unpaid (cancelled) unless a test sets TestPurchaseSucceeds. The licence key is kept
// as given and never accepted as valid.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Prime31
{
    public static class IAP
    {
        /// <summary>The store's catalogue by product id, read from catalogue.json (built into this assembly).</summary>
        private static readonly Dictionary<string, IAPProduct> catalogue = LoadCatalogue();

        /// <summary>Set only by a test: makes purchases answer paid. Cleared when the engine host resets the world.</summary>
        public static bool TestPurchaseSucceeds;

        static IAP()
        {
            UnityEngine.EngineHost.OnReset += () => TestPurchaseSucceeds = false;
        }

        public static void init(string androidPublicKey)
        {
            GoogleIAB.init(androidPublicKey);
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            string[] skus = androidSkus ?? new string[0];
            NextFrame.Post(() =>
            {
                List<IAPProduct> products = new List<IAPProduct>();
                List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
                foreach (string sku in skus)
                {
                    IAPProduct product = Describe(sku);
                    if (product == null)
                    {
                        continue;
                    }
                    products.Add(product);
                    skuInfos.Add(new GoogleSkuInfo { productId = product.productId, title = product.title, description = product.description, price = product.price, priceCurrencyCode = product.currencyCode });
                }
                GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), skuInfos);
                if (completionHandler != null)
                {
                    completionHandler(products);
                }
            });
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            bool paid = TestPurchaseSucceeds;
            NextFrame.Post(() =>
            {
                if (completionHandler != null)
                {
                    completionHandler(paid, paid ? null : "Purchase cancelled: no store on this device");
                }
            });
        }

        private static IAPProduct Describe(string sku)
        {
            IAPProduct known;
            if (sku != null && catalogue.TryGetValue(sku, out known) && known != null)
            {
                return new IAPProduct
                {
                    productId = sku,
                    title = known.title ?? string.Empty,
                    description = known.description ?? string.Empty,
                    price = known.price ?? string.Empty,
                    formattedPrice = known.formattedPrice ?? string.Empty,
                    currencyCode = known.currencyCode ?? string.Empty,
                    countryCode = known.countryCode ?? string.Empty,
                };
            }
            return null;
        }

        private static Dictionary<string, IAPProduct> LoadCatalogue()
        {
            using (Stream stream = typeof(IAP).Assembly.GetManifestResourceStream("Prime31.catalogue.json"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, IAPProduct>>(reader.ReadToEnd());
            }
        }
    }
}
