using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 10: tutorials (a level's board tutorial queued by the TutorialsItemsGenerator, played by the TutorialsManager).</summary>
    public class TutorialTests : LevelTest
    {
        [Fact]
        public void ABoardTutorial_LocksTheBoard_WaitsForItsMove_AndIsNotShownAgain()
        {
            DordaTo dordaTo = EnterLevel(2);
            TutorialsManager tutorials = dordaTo.tutorialsManager;
            Assert.True(EngineHost.RunUntil(() => tutorials.IsPlayingTutorial() && Manager.tileSwitchInput.IsInputEnabled(), 10f));
            EngineHost.RunSeconds(2f);
            Assert.IsType<MatchBoardTutorialItem>(tutorials.CurrentItem);

            // A match away from the tutorial's tiles is refused while the board is locked.
            var elsewhere = FindSwap(true, 0, (r, c) => r < 4).Value;
            AbstractTile tile = Tile(elsewhere.row, elsewhere.col);
            Swipe(elsewhere.row, elsewhere.col, elsewhere.dir);
            Assert.Same(tile, Tile(elsewhere.row, elsewhere.col));
            Assert.True(tutorials.IsPlayingTutorial());

            // The move the tutorial asks for: the blue tile at (5,3) down into the row of blues.
            Swipe(5, 3, "down");
            Assert.True(EngineHost.RunUntil(() => !tutorials.IsPlayingTutorial(), 10f));
            Assert.Equal(19, Manager.LoseCondition.RemainingMoves);
            Assert.True(tutorials.HasBeenExecutedTutorialGroup("Jakku_02"));

            // Played again, the level has no tutorial any more.
            Singleton<ObnoNex.Menu.Loading.LoadingScreen>.Instance.LoadScene(DordaTo.GAME_SCENE, ScreenOrientation.Portrait, -1, true, true);
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Manager.logic.CanPlayerMove() && Manager.LoseCondition.RemainingMoves == 20, 60f));
            EngineHost.RunSeconds(2f);
            Assert.False(tutorials.IsPlayingTutorial());
            Assert.Null(Object.FindObjectOfType<MatchBoardTutorialItem>());
        }
    }
}
