/*
 * Base for the items a rewards popup shows. Show, Tapped and Exit are coroutines that each
 * subclass implements, and subclasses keep the callbacks they receive in the three protected
 * fields. CheckExitCase maps a reward to the case its fly-out move uses.
 */
using ElmeNex.Assets;
using ElmeNex.Core.Utils;
using JsonFx.Json;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.RewardsSystem.Rewards;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
    public abstract class AbstractRewardsPopupItem : MonoBehaviour
    {
        public DooberingEditConfig configuration;
        protected System.Action showCallBack;
        protected System.Action tapCallBack;
        protected System.Action exitCallBack;

        #region PUBLIC_METHODS
        public abstract IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, System.Action callback = null);
        public abstract IEnumerator Tapped(System.Action callback = null);
        public abstract IEnumerator Exit(System.Action callback = null);
        #endregion

        /// <summary>
        /// The checks run in order. A CharacterReward gives the cards case, then the names "Gems"
        /// and "Unlimitedlives" are matched, and anything else falls to consumables. fromChest
        /// picks the FromChest variant of each case. Names compare exactly, so a different casing
        /// lands in consumables.
        /// </summary>
        protected BaseReward.Cases CheckExitCase(BaseReward reward, bool fromChest = false)
        {
            if (reward is CharacterReward)
            {
                return fromChest ? BaseReward.Cases.CardsFromChest : BaseReward.Cases.Cards;
            }
            else if (reward.RewardName == "Gems")
            {
                return fromChest ? BaseReward.Cases.GemsFromChest : BaseReward.Cases.Gems;
            }
            else if (reward.RewardName == "Unlimitedlives")
            {
                return fromChest ? BaseReward.Cases.UnlimitedLifesFromChest : BaseReward.Cases.UnlimitedLifes;
            }
            else
            {
                return fromChest ? BaseReward.Cases.ConsumablesFromChest : BaseReward.Cases.Consumables;
            }
        }
    }
}
