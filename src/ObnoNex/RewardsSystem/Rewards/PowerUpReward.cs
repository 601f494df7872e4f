/*
 * Grants a power-up reward with no animation: applies the ad double-reward multiplier, rounding
 * up, then gifts it, removes the inbox entry and saves.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.Ads;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class PowerUpReward : RewardBehaviour
    {
        public override bool Execute(string location, Reward reward)
        {
            // Unlike the gem reward, the multiplier here applies to every reward name.
            if (AdsManager.ShouldApplyDoubleReward()) {
                Debug.Log("DOUBLE REWARD: MULTIPLY POWER UP REWARD " + reward.name);
                reward.quantity = Mathf.CeilToInt(reward.quantity * Singleton<DordaTo>.Instance.configuration.settings.GetRewardMultiplier());
            }

            Singleton<DordaTo>.Instance.paymentsManager.GiftPowerUp(reward.name, reward.quantity);

            Singleton<DordaTo>.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
            Singleton<DordaTo>.Instance.SaveGame();
            return true;
        }
    }
}
