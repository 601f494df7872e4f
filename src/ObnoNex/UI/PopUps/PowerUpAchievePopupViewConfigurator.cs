/*
 * Fills in a power-up reward popup from a PowerUpAchieveInfo passed as the first window parameter.
 * DynamicConfigure picks that object out of the configuration and hands it to ConfigureUI.
 * ConfigureUI resolves the power-up's config through the payments manager and sets the icon
 * sprite. It then builds the description either from a custom localization key or from the generic
 * 'popup_achieve_generic' format, filled with the amount and a singular or plural item name.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.PopUps
{
    [System.Serializable]
    public class PowerUpAchieveInfo
    {
        [VirtualItem(VirtualItemData.VirtualItemTypes.POWERUP)]
        public string powerUp;
        public int earnedAmount;
        public string customDescriptionText; // if empty use 'popup_achieve_generic' with #item and #amount 
    }

    public class PowerUpAchievePopupViewConfigurator : WindowViewConfigurator
    {
        const string LOC_KEY_POWERUP_ACHIEVE_GENERIC = "popup_achieve_generic";
        public LocalizeNonRomanicSelector descriptionText;
        public SpriteRenderer image;

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            base.DynamicConfigure(configuration);

            // Only parameters[0] is read; a null configuration, an empty list, or a first
            // parameter of another type leaves the view as the base configuration left it.
            if (configuration != null && configuration.parameters != null
                && configuration.parameters.Count > 0)
            {

                PowerUpAchieveInfo popupInfo = configuration.parameters[0] as PowerUpAchieveInfo;
                if (popupInfo != null)
                {
                    ConfigureUI(popupInfo);
                }
            }
        }

        void ConfigureUI(PowerUpAchieveInfo popupInfo)
        {
            Debug.Log("PowerUpAchievePopUpConfigurator: CONFIGURE UI ");
            VirtualItemConfig powerUpConfig = Singleton<DordaTo>.Instance.paymentsManager.GetVirtualItemConfigFromString(popupInfo.powerUp);

            if (image != null)
            {
                Sprite sprite;
                // A non-empty uiSpriteName means the icon is fetched by name from a sprite atlas;
                // otherwise the sprite referenced directly on the config is used.
                if (!string.IsNullOrEmpty(powerUpConfig.uiSpriteName))
                {
                    sprite = Singleton<DordaTo>.Instance.atlasLoader.GetSpriteFromAtlas(powerUpConfig.uiSpriteName);
                }
                else
                {
                    sprite = powerUpConfig.uiSprite;
                }
                image.sprite = sprite;
            }

            if (descriptionText != null)
            {
                if (!String.IsNullOrEmpty(popupInfo.customDescriptionText))
                {
                    descriptionText.text = Singleton<DordaTo>.Instance.localization.Get(popupInfo.customDescriptionText);
                    descriptionText.text = descriptionText.text.Replace("3", popupInfo.earnedAmount.ToString());
                    // Any '{0}' placeholder in the custom text is replaced with the earned amount.
                    descriptionText.text = descriptionText.text.Replace("{0}", popupInfo.earnedAmount.ToString());
                }
                else
                {
                    int quantity = popupInfo.earnedAmount;
                    // Only an amount of exactly 1 uses the singular name; 0 and every other count
                    // use the plural key, so earnedAmount 3 formats the generic text with "3" and
                    // the plural name.
                    string name = quantity == 1 ? Singleton<DordaTo>.Instance.localization.Get(powerUpConfig.itemNameLocalizationKey) : Singleton<DordaTo>.Instance.localization.Get(powerUpConfig.itemNamePluralLocalizationKey);
                    descriptionText.text = Singleton<DordaTo>.Instance.localization.GetFormatted(LOC_KEY_POWERUP_ACHIEVE_GENERIC, quantity.ToString(), name);
                }
            }
        }
    }
}
