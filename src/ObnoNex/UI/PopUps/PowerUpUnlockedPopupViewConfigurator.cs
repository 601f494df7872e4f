/*
 * Fills a power-up unlock popup from the first configuration parameter, but only when that
 * parameter is a PowerUpUnlockedInfo. It sets a heading that names the power-up, the power-up's
 * icon and a tip text. DynamicConfigure runs the base configuration first and then hands the info
 * to ConfigureUI. ConfigureUI looks up the power-up's virtual item config through the payments
 * manager and writes each of the three UI fields only when that field is assigned. Custom
 * localization keys carried in the info take precedence over the generic texts.
 */
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Maps;

namespace ObnoNex.UI.PopUps
{
    public class PowerUpUnlockedPopupViewConfigurator : WindowViewConfigurator
    {
        /// <summary>
        /// Keys for the fallback texts. The heading key is formatted with the localized power-up
        /// name, and the tip key with the next level number.
        /// </summary>
        private const string LOC_KEY_POWERUP_UNLOCKED_GENERIC = "generic_unlockpopup_text";
        private const string LOC_KEY_POWERUP_UNLOCKED_TIP_GENERIC = "generic_unlockpopup_tip";

        #region PUBLIC_VARIABLES

        public LocalizeNonRomanicSelector unlockedText;
        public LocalizeNonRomanicSelector descriptionText;
        public Image image;

        #endregion
        
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            base.DynamicConfigure(configuration);

            // If the parameter list is null or empty, or its first item is not a
            // PowerUpUnlockedInfo, the fields keep whatever the base configuration left in them.
            if (configuration != null && configuration.parameters != null && configuration.parameters.Count > 0)
            {
                PowerUpUnlockedInfo popupInfo = configuration.parameters[0] as PowerUpUnlockedInfo;

                if (popupInfo != null)
                {
                    ConfigureUI(popupInfo);
                }
            }
        }

        private void ConfigureUI(PowerUpUnlockedInfo popupInfo)
        {
            VirtualItemConfig powerUpItem = Singleton<DordaTo>.Instance.paymentsManager.GetVirtualItemConfigFromString(popupInfo.powerUp);

            if (unlockedText != null)
            {
                if (!string.IsNullOrEmpty(popupInfo.customUnlockedText))
                {
                    unlockedText.text = Singleton<DordaTo>.Instance.localization.Get(popupInfo.customUnlockedText);
                }
                else if (!string.IsNullOrEmpty(powerUpItem.itemNameLocalizationKey))
                {
                    string powerUpName = Singleton<DordaTo>.Instance.localization.Get(powerUpItem.itemNameLocalizationKey);
                    // If the name key localizes to an empty string, the heading is left unchanged
                    // instead of being formatted with nothing.
                    if (!string.IsNullOrEmpty(powerUpName))
                    {
                        unlockedText.text = Singleton<DordaTo>.Instance.localization.GetFormatted(LOC_KEY_POWERUP_UNLOCKED_GENERIC, powerUpName);
                    }
                }
            }

            if (image != null)
            {
                Sprite powerUpSprite;
                // When the config names a sprite, it is fetched from the atlas loader. Otherwise
                // the sprite referenced directly on the config is used.
                if (!string.IsNullOrEmpty(powerUpItem.uiSpriteName))
                {
                    powerUpSprite = Singleton<DordaTo>.Instance.atlasLoader.GetSpriteFromAtlas(powerUpItem.uiSpriteName);
                }
                else
                {
                    powerUpSprite = powerUpItem.uiSprite;
                }

                image.sprite = powerUpSprite;
            }

            if (descriptionText != null)
            {
                if (!string.IsNullOrEmpty(popupInfo.customDescriptionText))
                {
                    descriptionText.text = Singleton<DordaTo>.Instance.localization.Get(popupInfo.customDescriptionText);
                }
                else{
                    // The level number is the path drawer's start node number, plus the farthest
                    // level finished on the current map, plus 2. For example, start 10 and
                    // farthest finished 4 give 16.
                    int nextLevelNumber = Singleton<MapController>.Instance.pathDrawer.nodeNumberToStart + Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), "coreMemories") + 2;
                    descriptionText.text = Singleton<DordaTo>.Instance.localization.GetFormatted(LOC_KEY_POWERUP_UNLOCKED_TIP_GENERIC, nextLevelNumber.ToString());
                }
            }
        }

    }
}
