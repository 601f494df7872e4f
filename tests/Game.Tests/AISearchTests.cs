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

            // Level 1 asks for red tiles: the goal's search, as a crystal bomb asks it (matches first), aims at a red tile
            // resting on the board.
            AbstractTile target = search.GetTarget(new AbstractAISearch.AISearchData(true)).Tile;
            Assert.NotNull(target);
            Assert.Equal(1, target.tileColor);
            Assert.Same(target, target.BoardPiece.Tile);
        }
    }
}
