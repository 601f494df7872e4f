/*
 * Exercises the reward, currency and lives systems of a booted game through its controllers and
 * its save. Rewards are sent to the inbox under the current map's name, granted once that map's
 * scene runs its flow, and then read back from the saved file. Lives are consumed and refilled
 * against the game's clock, which the tests move through UnbiasedTime's offset instead of waiting.
 * Chests are added to the items configuration by name and opened through the reward controller.
 * Each test subscribes to a static controller event to know when work is done and hands the
 * unsubscription to Ended.
 */
using System;
using System.Collections.Generic;
using Core.Json;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.HealthSystem;
using ObnoNex.RewardsSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rewards, currencies, lives and items.</summary>
    public class EconomyTests : GameTest
    {
        [Fact]
        public void LevelRewardsWaitInTheInboxAndAreGrantedIntoTheSave()
        {
            DordaTo dordaTo = Boot();
            // The inbox is keyed by location; the current map's name is the key both when sending
            // rewards and when reading them back.
            string map = dordaTo.memoryCard.user.GetCurrentMap();
            int gems = dordaTo.currencyController.HardCoins;
            int discs = dordaTo.currencyController.SoftCoins;
            bool completed = false;
            Action onCompleted = () => completed = true;
            RewardController.OnRewardsCompleted += onCompleted;
            Ended += () => RewardController.OnRewardsCompleted -= onCompleted;

            // As EndingGameState.SaveRewards sends won levels' rewards: Jakku's levels 1 and 2 (25 gems and 10 discs each,
            // three Blasters on 2); the same name adds up.
            for (int index = 0; index < 2; index++)
                foreach (Reward reward in ((PlanetLevel)LevelDataController.GetAbstractLevel(dordaTo.gameLevels, DordaTo.JAKKU_MAP, index)).tier1)
                    dordaTo.rewardController.SendRewardToInbox(reward, map);
            // Three entries: the gems of both levels merge into one entry, as do the discs, and
            // the Blasters make the third.
            Assert.Equal(3, dordaTo.memoryCard.inbox.GetRewardsFromLocation(map).Count);
            // Sending only stores the rewards in the inbox; no currency changes until they are
            // granted.
            Assert.Equal(gems, dordaTo.currencyController.HardCoins);

            // On the map, its flow's ShowRewards action grants them.
            UnityEngine.SceneManagement.SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            // Waits for OnRewardsCompleted, which the map's flow raises once the grant is
            // finished.
            Until(() => completed);
            // Two levels at 25 gems and 10 discs each: 2 × 25 = 50 gems and 2 × 10 = 20 discs.
            Assert.Equal(gems + 50, dordaTo.currencyController.HardCoins);
            Assert.Equal(discs + 20, dordaTo.currencyController.SoftCoins);
            Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));
            // After the grant the map's inbox may be empty or null; the null case is treated as
            // empty.
            Assert.Empty(dordaTo.memoryCard.inbox.GetRewardsFromLocation(map) ?? new List<Reward>());

            // The saved file holds the grant.
            var saved = dordaTo.memoryCard.GetDeserializedSlotFromFileContent(dordaTo.memoryCard.GetLocalFileContent());
            Assert.Equal(gems + 50, saved.currencies.hardCoins);
            Assert.Equal(discs + 20, saved.currencies.softCoins);
            Assert.DoesNotContain(saved.inbox, i => i.location == map && i.rewards.Count > 0);
        }

        [Fact]
        public void ALifeIsSpentAndComesBackAfterItsRefillTime()
        {
            DordaTo dordaTo = Boot();
            HealthController health = dordaTo.healthController;
            int max = health.MaxLives;
            int regen = dordaTo.configuration.settings.RegenerationTimeInSeconds;
            Assert.True(health.IsLifeAtMax());

            // Every life can be spent once, and spending at zero lives fails.
            for (int i = 0; i < max; i++) Assert.True(health.ConsumeLife());
            Assert.False(health.ConsumeLife());
            Assert.Equal(0, health.GetLivesLeft());
            // The lower bounds allow up to two seconds of clock time between the last spend and
            // these readings.
            Assert.InRange(health.GetSecondsToNextLife(), regen - 2, regen);
            // A full refill takes one regeneration time per missing life; for example, 5 lives at
            // 1800 seconds each need 9000 seconds.
            Assert.InRange(health.GetSecondsToRefillLives(), max * regen - 2, max * regen);

            // One refill time of the game's clock later one life is back, counted by the controller's frame.
            bool reachedZero = false;
            Action onZero = () => reachedZero = true;
            HealthController.OnTimerReachedZero += onZero;
            Ended += () => HealthController.OnTimerReachedZero -= onZero;
            // The extra second lets the countdown pass zero, so the controller's frame adds the
            // life.
            EngineHost.RunSeconds(regen + 1);
            Assert.True(reachedZero);
            // The save's health record holds the regained life as well as the controller.
            Assert.Equal(1, dordaTo.memoryCard.health.Lives);
            Assert.Equal(1, health.GetLivesLeft());

            // Bought lives shorten the wait; a full refill ends it.
            health.AddLives(2);
            Assert.Equal(3, health.GetLivesLeft());
            // 1 regained + 2 bought = 3 lives, so (max − 3) lives remain to refill, with three
            // seconds of slack.
            Assert.InRange(health.GetSecondsToRefillLives(), (max - 3) * regen - 3, (max - 3) * regen);
            health.FullRefill();
            Assert.Equal(max, health.GetLivesLeft());
            Assert.Equal(0, health.GetSecondsToNextLife());

            // Unlimited lives make playing free while they last.
            health.AddInfiniteLivesMinutes(10);
            Assert.True(health.ConsumeLife());
            // While infinite lives are active a spend succeeds without lowering the count.
            Assert.Equal(max, health.GetLivesLeft());
            // Moving the clock 11 minutes forward puts it past the 10 bought minutes, so infinite
            // lives have lapsed without waiting.
            UnbiasedTime.Instance.timeOffset += TimeSpan.FromMinutes(11);
            Assert.False(health.IsInfiniteLivesActive);
            Assert.True(health.ConsumeLife());
            Assert.Equal(max - 1, health.GetLivesLeft());
        }

        [Fact]
        public void AChestOpensIntoDifferentRewardsDrawnByTheirWeights()
        {
            DordaTo dordaTo = Boot();
            string map = dordaTo.memoryCard.user.GetCurrentMap();
            // Chests as the items data lists them: how many rewards come out, and their weights.
            BoxesJson Chest(string name, int amount) => new BoxesJson
            {
                name = name,
                ammount = amount,
                boxVariant = new List<BoxVariant>
                {
                    new BoxVariant
                    {
                        // Gems carry weight 100 and discs weight 0, so a single draw yields the
                        // gems, as the assertions below expect.
                        BoxPossibleRewards = new List<BoxReward>
                        {
                            new BoxReward { itemRewards = DordaTo.HARD_COIN_KEY, quantity = 5, percent = 100 },
                            new BoxReward { itemRewards = DordaTo.SOFT_COIN_KEY, quantity = 50, percent = 0 },
                        },
                    },
                },
            };
            // Adding the chests to the configuration's box list is what lets the reward controller
            // find them by name.
            dordaTo.configuration.items.Boxes.Add(Chest("SmallChest", 1));
            dordaTo.configuration.items.Boxes.Add(Chest("BigChest", 5));
            int gems = dordaTo.currencyController.HardCoins;
            int discs = dordaTo.currencyController.SoftCoins;
            var opened = new List<string>();
            // Records each opened chest's name with the number of rewards it gave.
            Action<string, List<Reward>> onOpened = (name, contents) => opened.Add(name + ":" + contents.Count);
            RewardController.OnChestOpened += onOpened;
            Ended += () => RewardController.OnChestOpened -= onOpened;

            // A chest won as a plain reward is known by its name; one draw takes the weighted reward.
            dordaTo.rewardController.SendRewardToInbox(new Reward("SmallChest", 1, "Currency"), map);
            // Processing the inbox without showing anything opens the chest, because the reward's
            // name matches a configured box.
            dordaTo.rewardController.CheckRewardsQuietly();
            Assert.Equal(new[] { "SmallChest:1" }, opened);
            Assert.Equal(gems + 5, dordaTo.currencyController.HardCoins);
            Assert.Equal(discs, dordaTo.currencyController.SoftCoins);

            // More draws than rewards give each reward once.
            dordaTo.rewardController.OpenChest("BigChest", map);
            Assert.Equal("BigChest:2", opened[1]);
            Assert.Equal(gems + 10, dordaTo.currencyController.HardCoins);
            Assert.Equal(discs + 50, dordaTo.currencyController.SoftCoins);
        }
    }
}
