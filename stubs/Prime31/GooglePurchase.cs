// Stand-in for Prime31's GooglePurchase (Google Play billing): a purchase the store reports.
namespace Prime31
{
    public class GooglePurchase
    {
        public string productId { get; set; }
        public string originalJson { get; set; }
        public string signature { get; set; }
    }
}
