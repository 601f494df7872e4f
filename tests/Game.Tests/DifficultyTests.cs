using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 24: DynamicDifficultyController eases a level by the player's failed tries.</summary>
    public class DifficultyTests : LevelTest
    {
        [Fact]
        public void ALevelLostThenRetriedStartsAgainWithTheSeverityOfItsFailedTry()
        {
            // A seed whose board the moves below do not win.
            UnityEngine.Random.InitState(3);
            DordaTo dordaTo = EnterLevel(7);
            // The six levels before it were won, as the map asks.
            for (int level = 0; level < 6; level++) dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", level, 1, 100);
            DynamicDifficultyController difficulty = dordaTo.dynamicDifficultyController;
            Assert.Equal(DynamicDifficultyController.DynamicDifficultyMode.None, difficulty.CurrentMode);
            PlayOut(3, 4, 5);
            EngineHost.RunSeconds(3f);
            Device.Tap("SoftLosePopup/DeclineButton");
            EngineHost.RunSeconds(3f);
            Board lost = Board;
            Device.Tap("RetryButton");
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Board != null && Board != lost && Manager.logic.CanPlayerMove(), 60f), "retry did not restart the level");

            // The lost try is kept in the level's save slot; the shipped configuration eases the level from one.
            Assert.Equal(1, dordaTo.memoryCard.planetProgression.GetLevelInfo(DordaTo.JAKKU_MAP, "coreMemories", 6).retries);
            Assert.Equal(DynamicDifficultyController.DynamicDifficultyMode.Retries, difficulty.CurrentMode);
            Assert.Equal(0.2f, difficulty.CurrentSeverity, 3);
        }
    }
}
