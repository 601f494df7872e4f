// Stand-in for Prime31's GoogleSkuInfo: a product as the Google store describes it (fields it does not know stay empty).
namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string description;
        public string price;
        public string priceCurrencyCode;

        public override string ToString()
        {
            return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}", productId, title, price);
        }
    }
}
