using System.Collections.Generic;
using System.Reflection;
using Core.Json;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 24: DynamicDifficultyController eases a level by the player's failed tries.</summary>
    public class DifficultyTests : GameTest
    {
        /// <summary>Boots with dynamic difficulty switched on (a remote value) and level 1 on the BlackBoard, as its map button puts it.</summary>
        private DordaTo BootEnabled(out Core.Json.Levels.BoardData board)
        {
            DordaTo dordaTo = Boot();
            dordaTo.configuration.UpdateValues(new Dictionary<string, string> { { "dynamicDifficultyEnabled", "true" } });
            dordaTo.dynamicDifficultyController.InitComponent();
            AbstractLevel level = LevelDataController.GetAbstractLevel(dordaTo.gameLevels, DordaTo.JAKKU_MAP, 0);
            Singleton<BlackBoard>.Instance.Level = level;
            board = level.puzzle[0];
            board.dynamicDifficultyNormalEnabled = true;
            board.dynamicDifficultyConfigurationNormal = new DynamicDifficultyConfiguration(1, 0.2f, 3, 0.6f);
            return dordaTo;
        }

        private static void PlayLevel()
        {
            SceneManager.LoadScene(DordaTo.GAME_SCENE);
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic != null, 20f));
            EngineHost.RunSeconds(1f);
        }

        [Fact]
        public void LostTriesOfALevelRaiseItsSeverityWhenItIsPlayedAgain()
        {
            Core.Json.Levels.BoardData board;
            DordaTo dordaTo = BootEnabled(out board);
            DynamicDifficultyController difficulty = dordaTo.dynamicDifficultyController;
            for (int tries = 0; tries < 2; tries++)
            {
                PlayLevel();
                Assert.Equal(tries == 0 ? 0f : 0.2f, difficulty.CurrentSeverity, 3);
                // The level runs out of moves: the flow logic loses it.
                typeof(Match3Logic).GetMethod("LoseGame", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Singleton<Match3Manager>.Instance.logic, null);
                SceneManager.LoadScene(DordaTo.GAME_EMPTY);
                EngineHost.RunSeconds(0.5f);
            }
            // Lost tries are kept in the level's save slot; the level is not finished by them.
            Assert.Equal(-1, dordaTo.memoryCard.planetProgression.FarthestLevelFinished(DordaTo.JAKKU_MAP));
            PlayLevel();
            Assert.Equal(DynamicDifficultyController.DynamicDifficultyMode.Retries, difficulty.CurrentMode);
            Assert.Equal(0.4f, difficulty.CurrentSeverity, 3);
        }

        [Fact]
        public void TheBoardsConfigurationForTheDifficultyPlayedWinsOverTheGlobalOne()
        {
            Core.Json.Levels.BoardData board;
            DordaTo dordaTo = BootEnabled(out board);
            DynamicDifficultyController difficulty = dordaTo.dynamicDifficultyController;
            Assert.Equal(0.6f, difficulty.GetSeverity(board, BlackBoard.DifficultEnum.Normal, 5), 3);
            Assert.Equal(0f, difficulty.GetSeverity(board, BlackBoard.DifficultEnum.Normal, 0));
            // No expert configuration on the board and the shipped global one is empty: no easing.
            Assert.Equal(0f, difficulty.GetSeverity(board, BlackBoard.DifficultEnum.Expert, 5));

            dordaTo.configuration.UpdateValues(new Dictionary<string, string> { { "dynamicDifficultyEnabled", "false" } });
            difficulty.InitComponent();
            Assert.Equal(0f, difficulty.GetSeverity(board, BlackBoard.DifficultEnum.Normal, 5));
        }
    }
}
