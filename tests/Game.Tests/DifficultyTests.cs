using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>DynamicDifficultyController eases a level by the player's failed tries.</summary>
    public class DifficultyTests : LevelTest
    {
        /// <summary>Also losing a level: out of moves, the offer declined, the level is lost, a life spent, and retried.</summary>
        [Fact]
        public void ALevelLostSpendsALife_AndRetriedStartsAgainWithTheSeverityOfItsFailedTry()
        {
            // Moves kept in the top rows, away from the blockers the goal asks for, do not win.
            UnityEngine.Random.InitState(3);
            DordaTo dordaTo = EnterLevel(7);
            // The six levels before it were won, as the map asks.
            for (int level = 0; level < 6; level++) dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", level, 1, 100);
            DynamicDifficultyController difficulty = dordaTo.dynamicDifficultyController;
            Assert.Equal(DynamicDifficultyController.DynamicDifficultyMode.None, difficulty.CurrentMode);
            int max = dordaTo.healthController.MaxLives;
            int moves = Manager.LoseCondition.RemainingMoves;

            PlayOut((row, col) => row < 3, 3, 4, 5);
            Assert.False(Manager.WinConditions.IsReached);
            Assert.Equal(0, Manager.LoseCondition.RemainingMoves);
            EngineHost.RunSeconds(3f);
            // The store's offer of moves for gems comes first; declined, the level is lost.
            Device.Tap("SoftLosePopup/DeclineButton");
            EngineHost.RunSeconds(3f);
            Assert.NotNull(Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.LosePopup));
            Assert.Equal(max - 1, dordaTo.healthController.GetLivesLeft());

            // Retry on the lose panel plays the level again from the start. The lost try is kept in the level's save slot,
            // without stars; the shipped configuration eases the level from one.
            Board lost = Board;
            Device.Tap("RetryButton");
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Board != null && Board != lost && Manager.logic.CanPlayerMove(), 60f), "retry did not restart the level");
            Assert.Equal(moves, Manager.LoseCondition.RemainingMoves);
            Assert.Null(Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.LosePopup));
            var saved = dordaTo.memoryCard.planetProgression.GetLevelInfo(DordaTo.JAKKU_MAP, "coreMemories", 6);
            Assert.Equal(1, saved.retries);
            Assert.Equal(0, saved.stars);
            Assert.Equal(DynamicDifficultyController.DynamicDifficultyMode.Retries, difficulty.CurrentMode);
            Assert.Equal(0.2f, difficulty.CurrentSeverity, 3);
        }
    }
}
