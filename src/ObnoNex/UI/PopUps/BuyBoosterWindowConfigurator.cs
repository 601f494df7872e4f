/*
 * Fills the buy-booster popup from a store item passed as the first configuration parameter: the
 * player's hard coin balance, the item description and coin cost, and one booster pack layout. The
 * item is kept, so ConfigureUI can later be called with no argument to redraw from the stored
 * item, for example to refresh the coin counter.
 */
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.PopUps
{
    public class BuyBoosterWindowConfigurator : WindowViewConfigurator
    {

        private VirtualStorePopUpItemInfo currentVirtualStoreInfo;

        public VirtualStorePopUpItemInfo CurrentVirtualStoreInfo
        {
            get { return this.currentVirtualStoreInfo; }
        }

        [SerializeField] protected Text coinCounter;

        [SerializeField] protected Text description;

        [SerializeField] protected TextMeshPro cost;

        [SerializeField] protected BoosterPack[] boostersPacks;

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // The first parameter is cast with as, so a value of another type arrives as null and
            // the previously stored item is used.
            this.ConfigureUI(conf.parameters[0] as VirtualStorePopUpItemInfo);

            base.DynamicConfigure(conf);
        }

        public void ConfigureUI(VirtualStorePopUpItemInfo virtualStoreInfo = null)
        {
            // A null argument keeps the stored item, which lets callers redraw without passing it
            // again.
            if (virtualStoreInfo != null)
            {
                this.currentVirtualStoreInfo = virtualStoreInfo;
            }

            if (this.currentVirtualStoreInfo == null)
            {
                Debug.LogError("ERROR. CURRENT VIRTUAL STORE NO INICIALIZADO");
            }

            this.coinCounter.text = DordaTo.Instance.localization.GetNumberFormatted(DordaTo.Instance.currencyController.HardCoins);
            this.description.text = this.currentVirtualStoreInfo.descrition;
            this.cost.text = this.currentVirtualStoreInfo.coinCost.ToString();

            for (int i = 0; i < this.boostersPacks.Length; i++)
            {
                // Exactly one pack is shown, the one whose index equals the item count minus one:
                // an item with 3 boosters activates boostersPacks[2] and hides the rest, and a
                // count larger than the array shows none.
                if (this.currentVirtualStoreInfo.items.Count - 1 == i)
                {
                    this.boostersPacks[i].gameObject.SetActive(true);
                    this.boostersPacks[i].Configure(this.currentVirtualStoreInfo);
                }
                else
                {
                    this.boostersPacks[i].gameObject.SetActive(false);
                }
            }
        }
                
        [System.Serializable]
        public class BoosterPack
        {
            public GameObject gameObject;
            public Image[] iconBoosters;
            public Image[] quantityFrames;
            public TextMeshProUGUI[] quantities;

            public void Configure(VirtualStorePopUpItemInfo virtualStoreInfo)
            {
                // Fills one icon and one quantity per item, so the pack needs at least as many
                // icon and text slots as the item has entries; quantityFrames is not used here.
                for (int i = 0; i < virtualStoreInfo.items.Count; i++)
                {
                    this.iconBoosters[i].sprite = virtualStoreInfo.items[i].image;
                    this.quantities[i].text = virtualStoreInfo.items[i].amount.ToString();
                }
            }
        }
    }
}
