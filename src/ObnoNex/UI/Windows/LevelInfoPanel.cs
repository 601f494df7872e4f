/*
 * Fills one level-info panel with the level title, one reward container per configured difficulty,
 * and the goal and mission widgets. Configure runs these four steps in a fixed order. The reward
 * step gives each difficulty tier a state by comparing it with the player's current difficulty and
 * with the highest tier the current map allows, then passes that tier's reward list from the level
 * data. Refresh later forwards to every reward container so their layouts are rebuilt.
 */
using System.Collections.Generic;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.UI.Planet;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    public class LevelInfoPanel : MonoBehaviour
    {
        [Header("Title Config")] 
        public LocalizeNonRomanicSelector titleText;

        [Header("Difficulty Config")] 
        public DifficultyContainerConfig[] difficultyContainers;

        [Header("Goals Config")] 
        public TargetGoalUIWrapper goalsWrapper;
        
        [Header("Missions Config")] 
        public CollectMissionUIWrapper missionWrapper;

        public void Configure(Core.Json.Levels.PlanetLevel planetLevel, BlackBoard.DifficultEnum currentDifficulty, int levelNumber, int levelNumberToStart)
        {
            ConfigureTitle(levelNumber,levelNumberToStart);
            ConfigureRewards(currentDifficulty, planetLevel);
            ConfigureGoals();
            ConfigureMissions();
        }

        public void Refresh()
        {
            for (int i = 0; i < difficultyContainers.Length; i++)
            {
                difficultyContainers[i].rewardContainer.Refresh();
            }
        }
        
        private void ConfigureTitle(int levelNumber, int levelNumberToStart)
        {
            if (titleText != null)
            {
                // The displayed number is the sum of both inputs: levelNumber 5 with
                // levelNumberToStart 20 formats the "level" key with "25".
                var title = AppManager.DordaTo.Instance.localization.GetFormatted("level", (levelNumber + levelNumberToStart).ToString());
                titleText.text = title;
            }
        }

        private void ConfigureRewards(BlackBoard.DifficultEnum currentDifficulty, Core.Json.Levels.PlanetLevel planetLevel)
        {
            for (int i = 0; i < difficultyContainers.Length; i++)
            {
                var currentTier = difficultyContainers[i];
                var rewardContainer = currentTier.rewardContainer;
                var rewards = GetRewardsByDifficulty(currentTier.difficulty, planetLevel);
                var isAvailable = IsAvailableDifficulty(currentTier.difficulty);
                // Availability is checked first, so a tier past the map's limit shows Coming_Soon
                // even when it is below the current difficulty. Among available tiers, one lower
                // in enum order than the current difficulty is Done, an equal one is Unlocked, and
                // a higher one keeps this Locked default.
                var state = LevelInfoRewardContainerV2.TierState.Locked;
                
                if (!isAvailable)
                {
                    state = LevelInfoRewardContainerV2.TierState.Coming_Soon;
                }
                else if (currentTier.difficulty < currentDifficulty)
                {
                    state = LevelInfoRewardContainerV2.TierState.Done;
                }
                else if(currentTier.difficulty == currentDifficulty)
                {
                    state = LevelInfoRewardContainerV2.TierState.Unlocked;
                }
                
                rewardContainer.Configure(state, rewards);
            }
        }

        private List<RewardsSystem.Reward> GetRewardsByDifficulty(BlackBoard.DifficultEnum difficulty, Core.Json.Levels.PlanetLevel planetLevel)
        {
            // Difficulties other than the three mapped ones return null, which the container
            // treats as no rewards and so leaves its reward list unchanged.
            List<RewardsSystem.Reward> rewards = null;
            switch (difficulty)
            {
                case BlackBoard.DifficultEnum.Normal:
                    rewards = planetLevel.tier1;
                    break;
                case BlackBoard.DifficultEnum.Expert:
                    rewards = planetLevel.tier2;
                    break;
                case BlackBoard.DifficultEnum.Master:
                    rewards = planetLevel.tier3;
                    break;
                default:
                    break;
            }

            return rewards;
        }

        private bool IsAvailableDifficulty(BlackBoard.DifficultEnum difficulty)
        {
            // Compares the tier's int value plus one with the maximum tier of the player's current
            // map: a value of 1 with a maximum of 2 gives 2 and is allowed, while a value of 2
            // gives 3 and is not.
            var tierMax = Core.Json.Levels.LevelDataController.GetChapterMaxTierInt(AppManager.DordaTo.Instance.memoryCard.user.GetCurrentMap());

            if ((int) difficulty + 1 > tierMax)
            {
                return false;
            }

            return true;
        }


        protected void ConfigureGoals()
        {
            // Goal and mission wrappers are optional, and an unassigned one is skipped.
            if (goalsWrapper != null)
            {
                goalsWrapper.ShowGoals(0); 
            }
        }
        
        private void ConfigureMissions()
        {
            if (missionWrapper != null)
            {
               missionWrapper.ShowMissionsInfo();
            }
        }
    }
}
