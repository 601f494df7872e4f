using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Helper aiming (AISearchController and the searches it builds from the level).</summary>
    public class AISearchTests : LevelTest
    {
        [Fact]
        public void TheHelperAimsAtWhatTheLevelsGoalAsksFor()
        {
            EnterLevel(1);

            // Level 1 asks for red tiles: a crystal bomb set off hands itself to the helper's search, which aims its trail
            // at a red tile resting on the board and marks it so nothing else aims at it.
            AbstractTile landed = Tile(0, 0);
            AbstractTile bomb = Board.boardRenderer.SpawnSpecificTileAt(new BoardCoord(0, 0), TileType.CrystalBomb, landed.tileColor);
            landed.DestroyGameObject();
            bomb.Destroy();
            AbstractTile target = null;
            Until(() => (target = System.Array.Find(Object.FindObjectsOfType<AbstractTile>(), t => t.cantBeTarget)) != null);
            Assert.Equal(1, target.tileColor);
            Assert.Same(target, target.BoardPiece.Tile);
        }
    }
}
