/*
 * Chooses one offer from the item list in the first parameter and shows it in a soft-lose purchase
 * window. CheckConversion decides, from store configuration, progress, payer status, a cooldown
 * date and the hard-coin balance, whether a conversion offer applies, and it also counts showings
 * and saves. If the offer applies and the PlayerPrefs retry count is zero, UpdateConversion
 * reprices the first item. Otherwise that retry count picks an item. ConfigureItems then fills the
 * item display chosen by item count, and ConfigureUI is inherited.
 */
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using UnityEngine;
using UnityEngine.UI;
using AppManager = ObnoNex.AppManager;

public class VirtualPurchaseSoftLoseWindowConfigurator : VirtualPurchaseWindowConfigurator
{
    /// <summary>
    /// This field is written by CheckConversion and read right afterwards in DynamicConfigure.
    /// </summary>
    private bool hasConversion;
    public VirtualPurchaseSoftLoseItems[] softLoseItems;

    public Transform bestOfferTransform;
    public Text bestOfferText;
    public string bestOfferKey;

    protected override void DynamicConfigure(WindowViewConfiguration conf)
    {
        if (conf.parameters.Count > 0)
        {
            VirtualStorePopUpInfo info = conf.parameters[0] as VirtualStorePopUpInfo;
            if (info == null || info.itemsInfo == null || info.itemsInfo.Count == 0)
            {
                return;
            }
            if (info.itemsInfo[0] == null)
            {
                return;
            }
            bool hasConversionOffer = false;
            // This call must run before hasConversion is read below.
            CheckConversion(out hasConversionOffer);
            int retriesConversion = PlayerPrefs.GetInt("RetriesConversion", 0);

            // With incremental offers, 2 retries and 4 items, Clamp(3, 1, 3) picks itemsInfo[3].
            // With 3 items, Clamp(3, 1, 2) picks itemsInfo[2]. Zero retries or incremental
            // disabled picks item 0.
            VirtualStorePopUpItemInfo toSend;
            if (hasConversion && retriesConversion == 0)
            {
                toSend = this.UpdateConversion(info);
            }
            else if(retriesConversion == 0 || ! hasConversionOffer)
                toSend = info.itemsInfo[0];
            else
                toSend = info.itemsInfo[Mathf.Clamp(hasConversionOffer ? retriesConversion + 1 : 1, 1, info.itemsInfo.Count - 1)];

            this.ConfigureItems(toSend);
            this.ConfigureUI(toSend);
        }
    }

    private VirtualStorePopUpItemInfo UpdateConversion(VirtualStorePopUpInfo popupInfo)
    {
        // returnValue is the same object as itemsInfo[0], so the price written below is part of
        // what is returned.
        VirtualStorePopUpItemInfo returnValue = popupInfo.itemsInfo[0];
        int oldItemPrice = popupInfo.itemsInfo[0].coinCost;

        int numberCoins = Singleton<AppManager.DordaTo>.Instance.memoryCard.currency.GetHardCoins();
        int quantityToIncrease = Singleton<AppManager.DordaTo>.Instance.configuration.store.GetConversionData().quantityToIncrease;
        popupInfo.itemsInfo[0].coinCost = numberCoins + quantityToIncrease;
        Singleton<AppManager.DordaTo>.Instance.configuration.store.UpdateVirtualConversionPaymentConfig(returnValue.virtualPaymentId, popupInfo.itemsInfo[0].coinCost);

        returnValue.isConversion = true;

        // For example, an old price of 500, a balance of 300 and an increment of 50 give 100 *
        // (500 - 350) / 500 = 30, and integer division truncates the result.
        int percent = 100 * (oldItemPrice - (numberCoins + quantityToIncrease)) / oldItemPrice;
        this.bestOfferTransform.gameObject.SetActive(true);
        this.bestOfferText.text = Singleton<AppManager.DordaTo>.Instance.localization.GetFormatted(this.bestOfferKey, percent.ToString());
        return returnValue;
    }
    private void ConfigureItems(VirtualStorePopUpItemInfo virtualStoreInfo)
    {
        // The count sets both the array size and which display is used: 3 items go to
        // softLoseItems[2], which needs exactly 3 slots.
        int count = virtualStoreInfo.items.Count;
        ImageQuantityItem[] items = new ImageQuantityItem[count];
        for (int i=0;i<count;i++)
        {
            items[i] = new ImageQuantityItem();
            // Amounts for LIFES are divided by 5 using integer division, so 12 becomes 2.
            items[i].quantity = virtualStoreInfo.items[i].virtualId != (int)VirtualItemData.VirtualItemIds.LIFES ? virtualStoreInfo.items[i].amount : virtualStoreInfo.items[i].amount / 5;
            items[i].image = virtualStoreInfo.items[i].image;
        }

        this.softLoseItems[count - 1].InitComponent(items);
    }

    public void CheckConversion(out bool hasIncremental)
    {
        ConversionDataJson conversionData = Singleton<AppManager.DordaTo>.Instance.configuration.store.GetConversionData();
        // The out value is set before any early return, so the caller always receives it.
        hasIncremental = conversionData.enableIncremental;
        if (!conversionData.enableConversion)
        {
            hasConversion = false;
            return;
        }
        hasConversion = true;

        // minimumLevelNumber - 1 is used as a node to find its chapter. The chapter's start node
        // plus its farthest finished level must then reach that value: a start node of 10 and a
        // farthest level of 8 give 18, which is below 19 for a minimum of 20, so no offer is made.
        string chapter = Singleton<AppManager.DordaTo>.Instance.configuration.progression.GetChapterFromNode(conversionData.minimumLevelNumber - 1);
        int startNode = Singleton<AppManager.DordaTo>.Instance.configuration.progression.GetNodeNumberToStart(chapter);

        int farthestLevel = (int)Singleton<AppManager.DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(chapter);
        int numberCoins = Singleton<AppManager.DordaTo>.Instance.memoryCard.currency.GetHardCoins();
        if (farthestLevel + startNode < conversionData.minimumLevelNumber - 1)
        {
            hasConversion = false; 
            return;
        }
        if (conversionData.isOnlyPayers && !Singleton<AppManager.DordaTo>.Instance.memoryCard.store.IsPayerUser)
        {
            hasConversion = false; return;
        }

        // The offer stays blocked until the stored next-offer date has passed.
        if (UnbiasedTime.Instance.Now() < Singleton<AppManager.DordaTo>.Instance.memoryCard.store.NextDateConversionOffer)
        {
            hasConversion = false; return;
        }
        // The balance must lie between fromGems and toGems inclusive.
        if (numberCoins < conversionData.fromGems)
        {
            hasConversion = false; return;
        }
        if (numberCoins > conversionData.toGems)
        {
            hasConversion = false; return;
        }

        // Each successful check counts as one showing. When the count reaches numberOfTimesToShow,
        // it resets and the cooldown starts, but that last showing still gets the offer because
        // hasConversion is already true.
        Singleton<AppManager.DordaTo>.Instance.memoryCard.store.NumbersOfTimesShowed += 1;

        if (Singleton<AppManager.DordaTo>.Instance.memoryCard.store.NumbersOfTimesShowed >= conversionData.numberOfTimesToShow)
        {
            Singleton<AppManager.DordaTo>.Instance.memoryCard.store.NumbersOfTimesShowed = 0;
            Singleton<AppManager.DordaTo>.Instance.memoryCard.store.NextDateConversionOffer = UnbiasedTime.Instance.Now().AddHours((double)conversionData.cooldownTimeInHours);
        }
        // The game is saved because the showing counter, and possibly the next-offer date, have
        // changed.
        Singleton<AppManager.DordaTo>.Instance.SaveGame();
        return;
    }
}
