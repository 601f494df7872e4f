/*
 * Plain data holders that describe a virtual store pop-up: its title, description and image, its
 * offers, and the sub-items each offer grants.
 */
using System.Collections.Generic;
using UnityEngine;

public class VirtualStorePopUpItemInfo
{
    public string virtualPaymentId;
    public string descrition;
    public string[] extraText;
    public int coinCost;

    public bool bestOffer;
    public bool mostPopular;
    public string offerText;
    public bool isConversion;
    
    /// <summary>
    /// Created empty, so a new item info never has a null list.
    /// </summary>
    public List<VirtualPopUpSubItemInfo> items = new List<VirtualPopUpSubItemInfo>();
}

public class VirtualPopUpSubItemInfo
{
    public Sprite image;
    public int amount;

    public int virtualId;
}

public class VirtualStorePopUpInfo
{
    public string popupId;

    /// <summary>
    /// Not initialized, so it is null until something assigns it.
    /// </summary>
    public List<VirtualStorePopUpItemInfo> itemsInfo;
    public string title;
    public string description;
    public Sprite image;
}
