// Stand-in for Prime31's GoogleSkuInfo (Google Play billing): a product as the store lists it.
namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId { get; set; }
        public string title { get; set; }
        public string price { get; set; }
        public string description { get; set; }
        public string priceCurrencyCode { get; set; }
        public long priceAmountMicros { get; set; }
    }
}
