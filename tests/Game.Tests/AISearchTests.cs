using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 9: helper aiming (AISearchController and the searches it builds from the level).</summary>
    public class AISearchTests : LevelTest
    {
        [Fact]
        public void TheHelperAimsAtWhatTheLevelsGoalAsksFor()
        {
            EnterLevel(1);
            AISearchController search = Object.FindObjectOfType<AISearchController>();

            // Level 1 asks for red tiles: a crystal bomb landed on the board as a character throws one hands itself to the
            // helper's search, which aims it at a red tile resting on the board.
            AbstractTile landed = Tile(0, 0);
            CrystalBombTile bomb = (CrystalBombTile)Board.boardRenderer.SpawnSpecificTileAt(new BoardCoord(0, 0), TileType.CrystalBomb, landed.tileColor);
            landed.DestroyGameObject();
            AbstractTile target = bomb.GetBestTarget().Tile;
            Assert.Same(bomb, search.OwnerTile);
            Assert.NotNull(target);
            Assert.Equal(1, target.tileColor);
            Assert.Same(target, target.BoardPiece.Tile);
        }
    }
}
