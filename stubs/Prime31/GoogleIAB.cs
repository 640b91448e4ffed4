// Stand-in for Prime31's GoogleIAB (Google Play billing). There is no store here: billing is unavailable,
// so every call answers through GoogleIABManager with a failure and nothing is ever paid. Only a test's own
// call to SetBillingForTest makes a store that sells the products it is given.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Prime31
{
    public static class GoogleIAB
    {
        /// <summary>Google Play's BILLING_UNAVAILABLE, ITEM_UNAVAILABLE, ITEM_ALREADY_OWNED response codes.</summary>
        const int BillingUnavailable = 3;
        const int ItemUnavailable = 4;
        const int ItemAlreadyOwned = 7;
        const string BillingUnavailableError = "Billing service unavailable on device";

        static bool billingAvailable;
        static List<GoogleSkuInfo> catalogue = new List<GoogleSkuInfo>();
        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

        /// <summary>
        /// Test only: with available true, a store that lists and sells the given products (each bought
        /// product stays owned until consumed); with false, billing is unavailable again.
        /// </summary>
        public static void SetBillingForTest(bool available, params GoogleSkuInfo[] products)
        {
            billingAvailable = available;
            catalogue = new List<GoogleSkuInfo>(products);
            owned.Clear();
        }

        public static void init(string publicKey)
        {
            if (billingAvailable)
                GoogleIABManager.BillingSupported();
            else
                GoogleIABManager.BillingNotSupported(BillingUnavailableError);
        }

        /// <summary>Signatures are never checked here: there is no store to sign anything.</summary>
        public static void setAutoVerifySignatures(bool shouldVerify)
        {
        }

        public static void queryInventory(string[] skus)
        {
            if (!billingAvailable)
            {
                GoogleIABManager.QueryInventoryFailed(BillingUnavailableError);
                return;
            }
            var listed = catalogue.Where(sku => skus.Contains(sku.productId)).ToList();
            GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned), listed);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!billingAvailable)
            {
                GoogleIABManager.PurchaseFailed(BillingUnavailableError, BillingUnavailable);
                return;
            }
            if (!catalogue.Any(product => product.productId == sku))
            {
                GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, ItemUnavailable);
                return;
            }
            if (owned.Any(purchase => purchase.productId == sku))
            {
                GoogleIABManager.PurchaseFailed("Item already owned: " + sku, ItemAlreadyOwned);
                return;
            }
            var bought = new GooglePurchase
            {
                productId = sku,
                originalJson = JsonSerializer.Serialize(new Dictionary<string, string> { { "productId", sku }, { "developerPayload", developerPayload } }),
                signature = string.Empty
            };
            owned.Add(bought);
            GoogleIABManager.PurchaseSucceeded(bought);
        }

        public static void consumeProduct(string sku)
        {
            var bought = owned.FirstOrDefault(purchase => purchase.productId == sku);
            if (bought == null)
            {
                GoogleIABManager.ConsumePurchaseFailed(billingAvailable ? "Item not owned: " + sku : BillingUnavailableError);
                return;
            }
            owned.Remove(bought);
            GoogleIABManager.ConsumePurchaseSucceeded(bought);
        }
    }
}
