using Core.Json.Missions;
using ObnoNex.AppManager;
using ObnoNex.Missions;
using ObnoNex.UI.PopUps;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 11: missions, their progress and their rewards (the shipped Jakku missions).</summary>
    public class MissionTests : GameTest
    {
        private const string CORE = DordaTo.CORE_MEMORY_KEY;

        /// <summary>Levels won, as EndingGameState writes them.</summary>
        private static void WinLevels(DordaTo dordaTo, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, CORE, i, 3, 1000);
            }
        }

        [Fact]
        public void ACompletedMissionIsCollectedOnTheMapAndPaysTheCharactersLevelReward()
        {
            DordaTo dordaTo = Boot();
            MissionsManager missions = dordaTo.missionsManager;
            WinLevels(dordaTo, 3);
            SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            AbstractMission reach3 = missions.GetMission("Rey_progress_1");
            Assert.True(reach3.GetIsCompleted());
            Assert.Equal(MissionState.ACTIVE, reach3.GetState());
            int discs = dordaTo.currencyController.SoftCoins;
            string levelUp = null, finished = null;
            MissionsManager.OnCharacterLevelUp += (character, mission) => levelUp = character;
            MissionsManager.OnFinishCollectRewardProcess += character => finished = character;

            // The map's missions popup is open and its collect button is tapped.
            missions.ShowMissionsPopup();
            EngineHost.RunSeconds(1f);
            missions.ExecuteRewardsSequenceForMissionId(reach3.id);
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<RewardsPopupWindowLogic>() != null, 10f));
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"50\"", ScreenView.Text());
            Assert.Equal(discs + 50, dordaTo.currencyController.SoftCoins);

            // A tap on the rewards popup ends the sequence.
            Object.FindObjectOfType<RewardsPopupWindowLogic>().Tap();
            Assert.True(EngineHost.RunUntil(() => finished != null, 10f));
            Assert.Equal("Rey", finished);
            Assert.Equal("Rey", levelUp);
            Assert.Equal(MissionState.FINISHED, reach3.GetState());
            Assert.Equal(2, reach3.Character.GetLevel());
            Assert.Equal(discs + 50, dordaTo.currencyController.SoftCoins);
        }

        [Fact]
        public void MissionsActivateAndCompleteWithLevelsWonAndPayTheirXpOnce()
        {
            DordaTo dordaTo = Boot();
            MissionsManager missions = dordaTo.missionsManager;
            AbstractMission unkar = missions.GetMission("Unkar_progress_1");
            AbstractMission rey2 = missions.GetMission("Rey_progress_2");

            // Unkar's first mission starts with 4 levels won and is done with 7 (activation 4, target 7).
            WinLevels(dordaTo, 2);
            Assert.Equal(MissionState.NOT_ACTIVE, unkar.GetState());
            Assert.Equal(MissionState.NOT_ACTIVE, rey2.GetState());
            WinLevels(dordaTo, 4);
            Assert.Equal(MissionState.ACTIVE, unkar.GetState());
            WinLevels(dordaTo, 6);
            Assert.Equal(2f / 3f, unkar.GetPercentageCompleted(), 3);
            Assert.False(unkar.GetIsCompleted());
            WinLevels(dordaTo, 7);
            Assert.True(unkar.GetIsCompleted());

            // Collected once: its XP levels Unkar up, a second collection gives nothing.
            int levelUps = 0;
            MissionsManager.OnCharacterLevelUp += (character, mission) => levelUps++;
            missions.SetMissionAsCollected(unkar.id);
            missions.SetMissionAsCollected(unkar.id);
            Assert.Equal(1, levelUps);
            Assert.Equal(MissionState.FINISHED, unkar.GetState());
            Assert.Equal(2, unkar.Character.GetLevel());
            Assert.Equal(0, unkar.Character.GetCurrentLevelXP());

            // Rey's second level spans 100 to 250 XP: her second mission's 150 XP fill it.
            missions.SetMissionAsCollected("Rey_progress_1");
            Assert.True(rey2.GetLevelUp());
        }
    }
}
