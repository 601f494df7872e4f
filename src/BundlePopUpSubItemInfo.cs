/*
 * Data for one bundle sub-item: its sprite, raw amount and display text.
 */
using UnityEngine;

public class BundlePopUpSubItemInfo {

    #region public properties

    public Sprite image;
    public int amount;
    public string formattedAmount;

    #endregion


}
