// Stand-in for Prime31's GooglePurchase: a purchase the store reports as owned (the stand-in store never reports one).
namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public string developerPayload;

        public override string ToString()
        {
            return string.Format("<GooglePurchase> productId: {0}, developerPayload: {1}", productId, developerPayload);
        }
    }
}
