// Stand-in for Prime31's GoogleIABManager (Google Play billing): the events through which the store answers.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        /// <summary>The error text and the store's response code.</summary>
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        /// <summary>
        /// Here these events fire only when other code in the program calls these internal methods;
        /// in Prime31 the manager raises them when the native billing plugin sends its messages.
        /// </summary>
        internal static void BillingSupported()
        {
            billingSupportedEvent?.Invoke();
        }

        internal static void BillingNotSupported(string error)
        {
            billingNotSupportedEvent?.Invoke(error);
        }

        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            queryInventorySucceededEvent?.Invoke(purchases, skus);
        }

        internal static void QueryInventoryFailed(string error)
        {
            queryInventoryFailedEvent?.Invoke(error);
        }

        internal static void PurchaseSucceeded(GooglePurchase purchase)
        {
            purchaseSucceededEvent?.Invoke(purchase);
        }

        internal static void PurchaseFailed(string error, int response)
        {
            purchaseFailedEvent?.Invoke(error, response);
        }

        internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            consumePurchaseSucceededEvent?.Invoke(purchase);
        }

        internal static void ConsumePurchaseFailed(string error)
        {
            consumePurchaseFailedEvent?.Invoke(error);
        }
    }
}
