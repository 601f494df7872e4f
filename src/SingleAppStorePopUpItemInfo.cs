public class SingleAppStorePopUpItemInfo : AppStorePopUpItemInfo {

    #region public properties

    public int amount;

    #endregion


}
