// Stand-in for Prime31's Google Play billing API (GoogleIAB): the placeholder licence key is only kept; billing reports
// itself supported on the next frame (queries are answered), nothing is ever owned.
namespace Prime31
{
    public static class GoogleIAB
    {
        public static bool loggingEnabled { get; private set; }
        public static string publicKey { get; private set; }

        public static void enableLogging(bool shouldEnable)
        {
            loggingEnabled = shouldEnable;
        }

        public static void init(string key)
        {
            publicKey = key;
            NextFrame.Post(GoogleIABManager.RaiseBillingSupported);
        }

        /// <summary>Nothing is ever owned here, so there is nothing to consume.</summary>
        public static void consumeProduct(string sku)
        {
        }
    }
}
