/*
 * Works out the offer to show from the first parameter and draws the title, description, cost and
 * picture from it and from the popup info. Both current values are kept in properties, so
 * ConfigureUI can be called again without an argument. A direct offer parameter leaves
 * CurrentPopUpInfo as an earlier configuration set it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// View of the virtual-store popups (lives, moves, droid charges...). The first parameter is the
    /// popup's VirtualStorePopUpInfo (its first offer is shown) or directly the offer
    /// (VirtualStorePopUpItemInfo). ConfigureUI(null) redraws the offer already shown.
    /// </summary>
    public class VirtualPurchaseWindowConfigurator : WindowViewConfigurator
    {
        [Header("Virtual purchase")]
        public Text titleText;
        public Text descriptionText;
        public Text costText;
        public Image offerImage;

        public VirtualStorePopUpInfo CurrentPopUpInfo { get; private set; }
        public VirtualStorePopUpItemInfo CurrentVirtualStoreInfo { get; private set; }

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // A missing configuration or an empty parameter list leaves itemInfo null, so
            // ConfigureUI only redraws what is already current.
            object parameter = conf != null && conf.parameters != null && conf.parameters.Count > 0 ? conf.parameters[0] : null;
            VirtualStorePopUpInfo popUpInfo = parameter as VirtualStorePopUpInfo;
            VirtualStorePopUpItemInfo itemInfo = parameter as VirtualStorePopUpItemInfo;
            if (popUpInfo != null)
            {
                CurrentPopUpInfo = popUpInfo;
                if (itemInfo == null && popUpInfo.itemsInfo != null && popUpInfo.itemsInfo.Count > 0)
                {
                    itemInfo = popUpInfo.itemsInfo[0];
                }
            }
            ConfigureUI(itemInfo);
        }

        public virtual void ConfigureUI(VirtualStorePopUpItemInfo virtualStoreInfo = null)
        {
            if (virtualStoreInfo != null)
            {
                // A null argument keeps the current offer; if none was ever set, nothing is drawn.
                CurrentVirtualStoreInfo = virtualStoreInfo;
            }
            if (CurrentVirtualStoreInfo == null)
            {
                return;
            }
            if (titleText != null && CurrentPopUpInfo != null)
            {
                titleText.text = CurrentPopUpInfo.title;
            }
            if (descriptionText != null)
            {
                // The offer's own description wins; the popup's is used only when the offer's is
                // empty and a popup info is set. For example, an offer with "" and a popup with
                // "X" shows "X".
                descriptionText.text = !string.IsNullOrEmpty(CurrentVirtualStoreInfo.descrition) || CurrentPopUpInfo == null
                    ? CurrentVirtualStoreInfo.descrition : CurrentPopUpInfo.description;
            }
            if (costText != null)
            {
                // This is coinCost's plain ToString, without the localized number formatting that
                // the top-bar counters use.
                costText.text = CurrentVirtualStoreInfo.coinCost.ToString();
            }
            if (offerImage != null)
            {
                // The popup's image comes first, else the first item's; when both are missing, the
                // sprite is set to null and cleared.
                Sprite sprite = CurrentPopUpInfo != null ? CurrentPopUpInfo.image : null;
                if (sprite == null && CurrentVirtualStoreInfo.items != null && CurrentVirtualStoreInfo.items.Count > 0)
                {
                    sprite = CurrentVirtualStoreInfo.items[0].image;
                }
                offerImage.sprite = sprite;
            }
        }
    }
}
