using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 8: characters on the board (a level's character collects its tiles, then acts in its turn).</summary>
    public class CharacterTests : LevelTest
    {
        [Fact]
        public void ACharacterThatCollectedItsTiles_ActsInItsTurn()
        {
            EnterLevel(3);
            CharacterBehaviour character = Object.FindObjectOfType<CharacterBehaviour>();
            Assert.NotNull(character);
            CollectTilesActionController collect = character.GetComponent<CollectTilesActionController>();
            Assert.Equal(3, collect.Remaining);
            bool acted = false;
            AbstractBaseBehaviour.OnActionFinished += b => acted |= b.myCharacterBehaviour == character;

            // Level 3's character wants three green tiles; then it throws a crystal bomb onto the board.
            while (!acted && Manager.logic.IsPlaying)
            {
                var swap = FindSwap(true, 2).Value;
                Swipe(swap.row, swap.col, swap.dir);
                EngineHost.RunUntil(() => acted || Manager.logic.CanPlayerMove(), 30f);
            }
            Assert.True(acted);
            Assert.True(EngineHost.RunUntil(() => Manager.logic.CanPlayerMove(), 30f));
            bool bomb = false;
            for (int r = 0; r < Board.boardData.numRows; r++)
                for (int c = 0; c < Board.boardData.numColumns; c++) bomb |= Tile(r, c) != null && Tile(r, c).tileType == TileType.CrystalBomb;
            Assert.True(bomb);
        }
    }
}
