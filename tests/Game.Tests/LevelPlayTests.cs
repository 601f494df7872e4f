using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Utils;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Playing a level (swaps, matches, refill, moves and score, goals, win); a level lost is played in DifficultyTests,
    /// one left from the pause panel in AnalyticsTests.
    /// </summary>
    public class LevelPlayTests : LevelTest
    {
        [Fact]
        public void ASwapIntoALine_MatchesRefillsTheBoardAndCostsAMove()
        {
            EnterLevel(1);
            var swap = FindSwap().Value;
            int row2 = swap.dir == "down" ? swap.row + 1 : swap.row, col2 = swap.dir == "right" ? swap.col + 1 : swap.col;
            AbstractTile moved = Tile(swap.row, swap.col), other = Tile(row2, col2);

            Swipe(swap.row, swap.col, swap.dir);

            Assert.Equal(19, Manager.LoseCondition.RemainingMoves);
            Assert.True(Manager.scoreSystem.Score > 0);
            // At least one of the two switched tiles was in the line and left the board; the holes were filled.
            Assert.True(moved == null || other == null || moved.BoardPiece.Tile != moved || other.BoardPiece.Tile != other);
            for (int r = 0; r < Board.boardData.numRows; r++)
                for (int c = 0; c < Board.boardData.numColumns; c++) Assert.NotNull(Tile(r, c));
            Assert.True(Manager.logic.CanPlayerMove());
        }

        [Fact]
        public void ASwapThatLinesUpNothing_IsUndoneAndCostsNoMove()
        {
            EnterLevel(1);
            var swap = FindSwap(false).Value;
            AbstractTile tile = Tile(swap.row, swap.col);

            Swipe(swap.row, swap.col, swap.dir);

            Assert.Same(tile, Tile(swap.row, swap.col));
            Assert.Equal(tile.BoardPiece.LocalPosition, tile.transform.localPosition);
            Assert.Equal(20, Manager.LoseCondition.RemainingMoves);
            Assert.Equal(0, Manager.scoreSystem.Score);
        }

        [Fact]
        public void AMatchOfFour_MakesALineDestroyer_AndTwoSpecialsSwappedTogetherFireTheirCombination()
        {
            EnterLevel(1);
            // Three tiles of a colour level 1 never spawns on row 3 and a fourth above the gap.
            foreach ((int r, int c) in new[] { (3, 0), (3, 1), (3, 3), (2, 2) }) Place(r, c, TileType.Normal, 5);
            EngineHost.RunSeconds(1f);
            Swipe(2, 2, "down");

            AbstractTile line = null;
            for (int c = 0; c < 4; c++) line = Tile(3, c) != null && Tile(3, c).tileColor == 5 ? Tile(3, c) : line;
            Assert.NotNull(line);
            // A row of four makes the tile that clears a column.
            Assert.Equal(TileType.VerticalDirectional, line.tileType);
            Assert.Equal(19, Manager.LoseCondition.RemainingMoves);

            // A bomb swapped onto it: both go off as one combination, wider than either alone.
            int col = line.BoardPiece.BoardPosition.col;
            AbstractTile bomb = Place(4, col, TileType.Bomb, 1);
            EngineHost.RunSeconds(1f);
            var destroyed = new System.Collections.Generic.List<AbstractTile>();
            Match3TurnDirector.OnAnyTileDestroyed += destroyed.Add;
            Ended += () => Match3TurnDirector.OnAnyTileDestroyed -= destroyed.Add;
            Swipe(3, col, "down", 2f);
            Assert.Contains(line, destroyed);
            Assert.Contains(bomb, destroyed);
            Assert.True(((TriggerTile)line).isTriggerCombined);
            Assert.True(destroyed.Count > 9);
        }

        /// <summary>Puts a tile of that type and colour on a cell, in place of the one there.</summary>
        private AbstractTile Place(int row, int col, int type, int colour)
        {
            AbstractTile old = Tile(row, col);
            AbstractTile tile = Board.boardRenderer.SpawnSpecificTileAt(new BoardCoord(row, col), type, colour, false);
            old.DestroyGameObject();
            return tile;
        }

        [Fact]
        public void MatchesBesideABlocker_TakeALayerOffIt()
        {
            EnterLevel(5);
            // Level 5 has a wall of two-layer blockers on row 4, columns 2 to 6.
            System.Func<int> layers = () =>
            {
                int sum = 0;
                for (int c = 2; c <= 6; c++) sum += Tile(4, c) is BlockerTile blocker ? blocker.NumLayers : 0;
                return sum;
            };
            Assert.Equal(10, layers());
            // Matches played next to the wall (rows 2 to 6, blockers excepted) until one hits it.
            for (int move = 0; move < 10 && layers() == 10; move++)
            {
                var swap = (FindSwap(true, 0, (r, c) => r >= 2 && r <= 6 && r != 4 && c >= 1 && c <= 7) ?? FindSwap()).Value;
                Swipe(swap.row, swap.col, swap.dir);
            }

            Assert.True(layers() < 10);
        }

        [Fact]
        public void CellsEmptiedUnderABlocker_FillFromTheSide()
        {
            // A seed whose level 5 has reds at (5,2), (6,2) and (7,1), under the wall's first blocker.
            UnityEngine.Random.InitState(159);
            EnterLevel(5);
            Swipe(7, 1, "right");

            Assert.Equal(19, Manager.LoseCondition.RemainingMoves);
            Assert.IsType<BlockerTile>(Tile(4, 2));
            for (int row = 5; row <= 7; row++) Assert.NotNull(Tile(row, 2));
        }

        [Fact]
        public void ALevelPlayedToItsGoal_IsWonAndSavedWithItsStars()
        {
            DordaTo dordaTo = EnterLevel(1);
            int lives = dordaTo.healthController.GetLivesLeft();

            PlayOut(1);
            Assert.True(Manager.WinConditions.IsReached);
            Assert.True(EngineHost.RunUntil(() => Singleton<BlackBoard>.Instance.isWin, 60f), "the free fall never finished");

            Assert.True(dordaTo.memoryCard.planetProgression.GetLevelInfo("Jakku", "coreMemories", 0).stars >= 1);
            // The life taken when the level started is given back.
            Assert.Equal(lives + 1, dordaTo.healthController.GetLivesLeft());

            // The win panel opens with the level and its final score (a tap while it opens is taken by nothing); its
            // continue button leads to the droid bay.
            WindowManager windows = Singleton<WindowManager>.Instance;
            Assert.True(EngineHost.RunUntil(() => windows.GetActiveWindow(WindowId.WinPopup) != null, 10f), "no win panel");
            Device.Tap("ContinueButton");
            Assert.True(EngineHost.RunUntil(() => windows.IsReady, 10f));
            Assert.Equal(WindowId.WinPopup, windows.CurrentPopup.WindowId);
            EngineHost.RunSeconds(5f);
            Assert.Equal(dordaTo.localization.GetNumberFormatted(Manager.scoreSystem.Score), Device.Find("NormalPanel/Score").GetComponent<UnityEngine.UI.Text>().text);
            // The line a replay of a maxed level shows is translated already, hidden until then.
            Assert.Equal("You already have all this level's rewards.", Device.Find("NormalPanel/Rewards").transform.Find("NoRewardText").GetComponent<UnityEngine.UI.Text>().text);
            Device.Tap("ContinueButton");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == StarWarsUtils.DROID_BAY_SCENE, 30f), "continue did not leave the level");
        }

        [Fact]
        public void AnEventLevelWonAgain_KeepsItsTier()
        {
            // The shipped event's level, won, then played again from its loading screen and won while it counts as finished.
            const string EVENT = "Outpost";
            DordaTo dordaTo = EnterLevel(1, EVENT);
            int maxTier = Core.Json.Levels.LevelDataController.GetChapterMaxTierInt(EVENT);
            PlayOut(1);
            Until(() => Singleton<BlackBoard>.Instance.isWin, "the free fall never finished");
            Assert.Equal(maxTier, dordaTo.memoryCard.eventProgression.GetLevelInfo(EVENT, DordaTo.CORE_MEMORY_KEY, 0).stars);

            // Back on the map the win is cleared; the level is loaded again.
            Singleton<BlackBoard>.Instance.isWin = false;
            Board first = Board;
            BlackBoard.isLoadingLevel = ObnoNex.Menu.Loading.LoadingScreen.Instance.LoadScene(DordaTo.GAME_SCENE, ScreenOrientation.Portrait, -1, true, true);
            Until(() => Singleton<Match3Manager>.IsInstanceValid && Board != null && Board != first && Manager.logic.CanPlayerMove() && !ObnoNex.Menu.Loading.LoadingScreen.isInstanced());
            PlayOut(1);
            Until(() => Singleton<BlackBoard>.Instance.isWin, "the free fall never finished");
            Assert.Equal(maxTier, dordaTo.memoryCard.eventProgression.GetLevelInfo(EVENT, DordaTo.CORE_MEMORY_KEY, 0).stars);
        }

        [Fact]
        public void ALevelRetriedOrLeftBeforeItsFirstMoveKeepsTheLives()
        {
            DordaTo dordaTo = EnterLevel(1);
            int max = dordaTo.healthController.MaxLives;
            // Retried from the pause panel before a move: the new load takes only the life the first one gave back.
            Board first = Board;
            Device.Tap("PauseButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("retryButton");
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Board != null && Board != first && Manager.logic.CanPlayerMove() && !ObnoNex.Menu.Loading.LoadingScreen.isInstanced(), 60f));
            Assert.Equal(max - 1, dordaTo.healthController.GetLivesLeft());

            // Left before a move (the back key opens the pause panel), straight to the droid bay: the life comes back.
            Device.Key("Escape");
            EngineHost.RunSeconds(1f);
            Device.Tap("exitButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("YesButton");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == StarWarsUtils.DROID_BAY_SCENE, 30f));
            Assert.Equal(max, dordaTo.healthController.GetLivesLeft());
        }

        [Fact]
        public void ALevelLeftBeforeItsFirstMoveAfterTheTimerRefilledTheLivesKeepsTheMaximum()
        {
            DordaTo dordaTo = EnterLevel(1);
            // The timer brings back the life the load took before the first move: leaving gives nothing more.
            UnbiasedTime.Instance.timeOffset += System.TimeSpan.FromSeconds(dordaTo.configuration.settings.RegenerationTimeInSeconds);
            Device.Tap("PauseButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("exitButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("YesButton");
            Until(() => SceneManager.GetActiveScene().name == StarWarsUtils.DROID_BAY_SCENE);
            Assert.Equal(dordaTo.healthController.MaxLives, dordaTo.healthController.GetLivesLeft());
        }
    }
}
