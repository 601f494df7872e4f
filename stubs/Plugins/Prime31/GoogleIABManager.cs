// Stand-in for Prime31's GoogleIABManager: the static billing events the game listens to, raised by the GoogleIAB/IAP stand-ins.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        /// <summary>
        /// Nothing in this stub raises this event, unlike Prime31's manager, which raises it when
        /// billing is unavailable.
        /// </summary>
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(purchases, skus);
            }
        }
    }
}
