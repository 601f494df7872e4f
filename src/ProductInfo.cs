using System;

/// <summary>
/// A product as the app store reports it (or as the store config defines a free one): its id,
/// texts and price, both raw and formatted for display.
/// </summary>
[Serializable]
public class ProductInfo
{
    #region public properties

    public string productId;
    public string title;
    public string description;
    public string price;
    public string formattedPrice;
    public string currencyCode;
    public string countryCode;
    public bool isFree;

    #endregion
}

/// <summary>
/// The products the simulated app store offers on one platform (SimulateAppStoreManager).
/// </summary>
[Serializable]
public class ProductInfoPlatform
{
    #region public properties

    public string platformId;
    public ProductInfo[] simulatedProducts;

    #endregion
}
