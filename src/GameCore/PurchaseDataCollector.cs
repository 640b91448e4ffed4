using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.GameCore.Statistics;
using GameCore.Data;
using Prime31;

namespace GameCore
{
    /// <summary>
    /// The store's data of the products the profile sells for money: the store price of each
    /// product and the store's currency, kept in PurchaseDataCache for the next start. A product
    /// the store has not priced has the price 0.
    /// </summary>
    public static class PurchaseDataCollector
    {
        public class ProductData
        {
            /// <summary>
            /// The store's currency, one for all products.
            /// </summary>
            public static string currency_code;

            public float price;

            /// <summary>
            /// The price times the multiplier, with the currency code.
            /// </summary>
            public string GetPrice(float multiplier = 1f)
            {
                return (price * multiplier).ToString("0.##", CultureInfo.InvariantCulture) + " " + currency_code;
            }
        }

        /// <summary>
        /// A gold pack of the shop as the server sells it: product id, gold and server price.
        /// </summary>
        public class ProductDataShop
        {
            public string id;
            public string goldCount;
            public float price;
        }

        private static readonly PurchaseDataCache _cache = new PurchaseDataCache();
        private static Dictionary<string, ProductData> _data = _cache.Get() ?? new Dictionary<string, ProductData>();
        private static readonly HashSet<string> _requested = new HashSet<string>();

        public static List<ProductDataShop> GoldShop = new List<ProductDataShop>();

        /// <summary>
        /// True once the store has sent the products' data.
        /// </summary>
        public static bool ProductsReceived { get; private set; }

        /// <summary>
        /// The price 0 for a product the store has not priced.
        /// </summary>
        public static ProductData GetData(string productId)
        {
            ProductData data;
            return productId != null && _data.TryGetValue(productId, out data) ? data : new ProductData();
        }

        /// <summary>
        /// Takes the gold packs from the synced profile and asks the store for the products it
        /// has not been asked for yet.
        /// </summary>
        public static void CollectDataStatic(Profile profile)
        {
            GoldShop = profile.GoldProducts.Products
                .Select(product => new ProductDataShop { id = product.Id, goldCount = product.Gold.ToString(), price = product.Price })
                .ToList();

            var ids = profile.GoldProducts.Products
                .Concat(profile.SpecialOffersProducts.Products)
                .Concat(profile.PremiumOffersProducts.Products)
                .Select(product => product.Id)
                .Where(_requested.Add)
                .ToArray();
            if (ids.Length > 0)
                IAPModule_v02.RequestProductData(ids, OnProductsReceived);
        }

        private static void OnProductsReceived(List<IAPProduct> products)
        {
            foreach (var product in products)
            {
                _data[product.productId] = new ProductData { price = product.price_amount_micros / 1000000f };
                ProductData.currency_code = product.currencyCode;
            }
            _cache.Put(_data);
            ProductsReceived = true;
        }

        /// <summary>
        /// Reports a paid purchase, with its store price, to the statistics.
        /// </summary>
        public static void TrackData(string productId)
        {
            var data = GetData(productId);
            if (data.price == 0)
                return;
            Statistic.Send("af_purchase", new Dictionary<string, string>
            {
                { "af_revenue", data.price.ToString(CultureInfo.InvariantCulture) },
                { "af_currency", ProductData.currency_code },
                { "af_content_id", productId }
            });
        }
    }
}
