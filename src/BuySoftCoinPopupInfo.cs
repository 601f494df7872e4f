/// <summary>
/// Pairs a soft-coin amount with its cost in hard coins.
/// </summary>
public class BuySoftCoinPopupInfo {

    #region public properties

    public int softCoinAmount;
    public int hardCoinCost;

    #endregion


}
