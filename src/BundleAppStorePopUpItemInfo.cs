/*
 * Store pop-up item data for a bundle, listing the sub-items it grants.
 */
using System.Collections.Generic;

public class BundleAppStorePopUpItemInfo : AppStorePopUpItemInfo {

    #region public properties

    public List<BundlePopUpSubItemInfo> subItems = new List<BundlePopUpSubItemInfo>();

    #endregion


}
