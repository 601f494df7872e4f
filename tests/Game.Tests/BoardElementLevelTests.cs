using System.Linq;
using ObnoNex.Game.Match3Engine.BoardPieces;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The goals of the shipped levels 11 to 14 (drop, find symbols, illuminate, collect in sequence), level 15's portal.</summary>
    public class BoardElementLevelTests : LevelTest
    {
        private T Goal<T>() where T : AbstractWinCondition
        {
            return Manager.WinConditions.GetWinConditions().OfType<T>().Single();
        }

        /// <summary>Plays matches (those inside the cells given first, else the lowest) until done or the level ends.</summary>
        private bool PlayUntil(System.Func<bool> done, System.Func<int, int, bool> prefer)
        {
            while (!done() && Manager.logic.IsPlaying)
            {
                var swap = FindSwap(true, 0, prefer);
                for (int row = Board.boardData.numRows - 1; row >= 0 && swap == null; row--) swap = FindSwap(true, 0, (r, c) => r >= row);
                Assert.True(swap != null, "no move left on the board");
                Swipe(swap.Value.row, swap.Value.col, swap.Value.dir, 0.5f);
                EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() || !Manager.logic.IsPlaying, 30f);
            }
            return done();
        }

        [Fact]
        public void ADropReachingTheBottomRow_IsTakenOffAndCounted()
        {
            // A seed whose first drop reaches the bottom alone.
            UnityEngine.Random.InitState(1);
            EnterLevel(11);
            SWDropWinCondition goal = Goal<SWDropWinCondition>();
            Assert.Equal(2, goal.destroyTiles[0].number);
            System.Func<AbstractTile> drop = () => Board.boardData.GetAllTilesInBoard().FirstOrDefault(t => t is DropTile);
            Assert.NotNull(drop());

            Assert.True(PlayUntil(() => goal.destroyTiles[0].current > 0, (r, c) => drop() != null && r > drop().BoardPiece.BoardPosition.row
                && Mathf.Abs(c - drop().BoardPiece.BoardPosition.col) <= 1), "no drop reached the bottom");
            Assert.Equal(1, goal.destroyTiles[0].current);
        }

        [Fact]
        public void ClearingTheSandOverABuriedSymbol_FindsIt()
        {
            EnterLevel(12);
            WinFindSymbols goal = Goal<WinFindSymbols>();
            BurriedSymbol[] symbols = Object.FindObjectsOfType<BurriedSymbol>();
            Assert.Equal(2, goal.targetDroidsToFind);
            Assert.Equal(2, symbols.Length);
            Assert.All(symbols, s => Assert.Equal(4, s.CoveredPieces.Count));

            Assert.True(PlayUntil(() => goal.currentDroidsFound > 0, (r, c) => r >= 5), "no symbol found");
            Assert.Contains(symbols, s => s.PendingPiecesCount == 0);
        }

        [Fact]
        public void MatchesOnHoloLayers_LightThem()
        {
            EnterLevel(13);
            WinIlluminablesOn goal = Goal<WinIlluminablesOn>();
            Assert.Equal(6, goal.targetIlluminations);
            Assert.Equal(0, goal.currentIlluminations);

            Assert.True(PlayUntil(() => goal.currentIlluminations > 0, (r, c) => r >= 4 && r <= 7), "no holo-layer lit");
            Assert.Contains(Board.boardData.GetAllPieces().OfType<IlluminableDroidBoardPiece>(), p => p.NumLayers == 0);
        }

        [Fact]
        public void ATileWaitingAboveTheExitPortal_ComesOutOfTheEntryPortal()
        {
            EnterLevel(15);
            PortalBoardPiece exit = (PortalBoardPiece)Board.boardData[8, 0], entry = (PortalBoardPiece)Board.boardData[0, 8];
            // The tile above the exit portal waits there: it does not fall into the portal's cell.
            Assert.Null(exit.Tile);
            Assert.NotNull(Tile(7, 0));
            // The tile taken is destroyed once its copy leaves the entry portal: its cell is kept.
            AbstractBoardPiece takenFrom = null;
            entry.OnTeleportFrom += (tile, from, to) => takenFrom = takenFrom ?? tile.BoardPiece;

            // Matches in the entry portal's column free the cell below it.
            Assert.True(PlayUntil(() => takenFrom != null, (r, c) => c >= 7), "no tile went through the portal");
            Assert.Same(exit.Top, takenFrom);
            EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() || !Manager.logic.IsPlaying, 30f);
            Assert.Null(exit.Tile);
            Assert.Null(entry.Tile);
            Assert.NotNull(Tile(1, 8));
        }

        [Fact]
        public void ColoursCollectedInSequence_CountOnlyForTheCurrentStep()
        {
            EnterLevel(14);
            WinCollectTilesSequential goal = Goal<WinCollectTilesSequential>();
            Assert.Equal(new[] { 1, 2, 3 }, goal.destroyTiles.Select(p => p.tileColor));

            // Matches of the second colour only: nothing counts while the first step is open.
            for (int move = 0; move < 3; move++)
            {
                var swap = FindSwap(true, 2);
                if (swap == null) break;
                Swipe(swap.Value.row, swap.Value.col, swap.Value.dir);
            }
            Assert.Equal(0, goal.CurrentStep);
            Assert.Equal(0, goal.destroyTiles[1].current);

            Assert.True(PlayUntil(() => goal.CurrentStep > 0, null), "the first step was never done");
            Assert.Equal(goal.destroyTiles[0].number, goal.destroyTiles[0].current);
        }
    }
}
