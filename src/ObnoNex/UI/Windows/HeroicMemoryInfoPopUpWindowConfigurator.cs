/*
 * Reads a HeroicMemoryConfiguration from the first window parameter and decides whether the
 * payment option applies. It then passes both the flag and the configuration to the
 * HeroicMemoryInfoPopUpWindowView on the same GameObject. That view calls UpdateUI back on this
 * configurator, through WindowManager's current popup, while it configures itself.
 */
using System;
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using Core.Json.Levels;
using ObnoNex.SceneManagement;
using ObnoNex.Utils;
using ObnoNex.Maps;

namespace ObnoNex.UI.Windows
{
    //-----------------------------------------------------------------
    /// <summary>
    /// Configures the heroic memoryinfo popup window configurator.
    /// </summary>
    //-----------------------------------------------------------------
    public class HeroicMemoryInfoPopUpWindowConfigurator : WindowViewConfigurator
    {
        #region CONSTANTS
        //-----------------------------------------------------------------
        private const int HEROIC_MEMORY_INFO_PARAM_INDEX = 0;
        private const int VIRTUAL_ITEM_POP_UP_INFO_PARAM_INDEX = 1;
        //-----------------------------------------------------------------
        private const int NORMAL_PANEL_INDEX = 0;
        private const int VIRTUAL_PAYMENT_PANEL_INDEX = 1;
        #endregion

        #region UNITY_EVENTS_METHODS

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            HeroicMemoryInfoPopUpWindowView component = base.GetComponent<HeroicMemoryInfoPopUpWindowView>();

            if (component == null)
            {
                return;
            }

            // With no parameters, or with a first parameter of another type, the view is left
            // unconfigured.
            if (configuration.parameters.Count <= 0)
            {
                return;
            }

            HeroicMemoryConfiguration heroicMemoryConfig = configuration.parameters[HEROIC_MEMORY_INFO_PARAM_INDEX] as HeroicMemoryConfiguration;

            if (heroicMemoryConfig == null)
            {
                return;
            }

            bool timeToShowPayment = IsTimeToShowPayment(heroicMemoryConfig);

            component.Configure(timeToShowPayment, heroicMemoryConfig);
        }

        /// <summary>
        /// Compares the player's farthest finished "coreMemories" level on the current path with
        /// the heroic level number.
        /// </summary>
        private bool IsTimeToShowPayment(HeroicMemoryConfiguration heroicMemoryConfig)
        {
            int heroicLevelNumber = heroicMemoryConfig.levelNumber;

            int farthestLevelFinished = Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Singleton<MapController>.Instance.pathDrawer.name, "coreMemories");

            // Only an exact match counts. For heroic level 10, payment is shown when the farthest
            // finished level is 8, and not when it is 7 or 9.
            if(farthestLevelFinished == heroicLevelNumber - 2)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Called by HeroicMemoryInfoPopUpWindowView.Configure after it stores its configuration.
        /// </summary>
        public void UpdateUI()
        {
            SetUI();
        }

        private void SetUI()
        {
            SetReward();
        }

        private void SetReward()
        {
        }
    }
}
