// Stand-in for Prime31's IAPProduct: a product as the store describes it (fields the store does not know stay empty).
namespace Prime31
{
    public class IAPProduct
    {
        public string productId = string.Empty;
        public string title = string.Empty;
        public string description = string.Empty;
        public string price = string.Empty;
        public string formattedPrice = string.Empty;
        public string currencyCode = string.Empty;
        public string countryCode = string.Empty;

        public override string ToString()
        {
            return string.Format("<IAPProduct> productId: {0}, title: {1}, price: {2}", productId, title, price);
        }
    }
}
