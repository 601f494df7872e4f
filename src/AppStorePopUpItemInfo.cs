using UnityEngine;

/// <summary>
/// One offer of the app store popup, built by PaymentsManager from the store config and the
/// app store's product: a single pack (SingleAppStorePopUpItemInfo) or a bundle
/// (BundleAppStorePopUpItemInfo).
/// </summary>
public class AppStorePopUpItemInfo {

    #region public properties

    public string paymentId;
    public string descrition;
    public Sprite image;
    public string formatedPrice;
    public bool isFree;

    public bool bestOffer;
    public bool mostPopular;
    public string offerText;

    public bool promotionOffer;
    public string promotionOfferText;
    public string promotionOfferSubText;

    #endregion


}
