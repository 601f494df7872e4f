using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tutorials (a level's board tutorial queued by the TutorialsItemsGenerator, played by the TutorialsManager) and the
    /// first-time experience (the FTUEController's progression and game tweaks).
    /// </summary>
    public class TutorialTests : LevelTest
    {
        [Fact]
        public void AFirstStartPlaysLevelZeroFromTheDroidBaysWelcomeWithItsTweaks_AndTheNextStartTakesNoStep()
        {
            // A fresh save: the splashes lead to the first-time droid bay, whose welcome plays Level 0.
            Random.InitState(2);
            Boot();
            WindowManager windows = Singleton<WindowManager>.Instance;
            Assert.True(EngineHost.RunUntil(() => Device.Find("MapTutorialPopup/continueButton") != null && windows.IsReady, 30f), "no welcome");
            Assert.Equal(DordaTo.DROIDBAY_SCENE_FTUE, SceneManager.GetActiveScene().name);
            Assert.Contains("WindowManager MapTutorialPopup", Crittercism.Breadcrumbs);
            Device.Tap("MapTutorialPopup/continueButton");
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Manager.logic.CanPlayerMove() && !LoadingScreen.isInstanced(), 60f), "no Level 0");
            Assert.Equal(DordaTo.JAKKULEVEL0_MAP, Singleton<BlackBoard>.Instance.chapterName);

            // Its game tweaks: the power-ups are locked and no hint comes.
            EngineHost.RunSeconds(10f);
            Assert.False(Device.Find("BlasterButton").GetComponent<Button>().interactable);
            Assert.True(Manager.hintsController.IsLocked);

            // Won, the next start goes from the splashes to the age gate.
            PlayOut(1);
            Assert.True(EngineHost.RunUntil(() => Singleton<BlackBoard>.Instance.isWin, 60f), "Level 0 lost");
            // The loading screen's tips: the power-ups' one stays locked through the level's scenes.
            for (int i = 0; i < 10; i++) Assert.NotEqual("PowerUps", Singleton<DordaTo>.Instance.tipsController.GetValidTip().name);
            Restart.QuitAndStartAgain();
            Boot();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.AGEGATE_SCENE, 30f));
        }

        [Fact]
        public void LevelTwoReachedByWinningLevelOne_ShowsItsBoardTutorial_WhichTakesOnlyItsMove_AndIsNotShownAgain()
        {
            DordaTo dordaTo = EnterLevel(1);
            PlayOut(1);
            WindowManager windows = Singleton<WindowManager>.Instance;
            Assert.True(EngineHost.RunUntil(() => windows.GetActiveWindow(WindowId.WinPopup) != null && windows.IsReady, 60f), "no win panel");
            EngineHost.RunSeconds(5f);
            // In one session, as a first-time player goes on: continue, on the map level 2's popup (its node tapped
            // when the map's flow has not opened it), play.
            Device.Tap("ContinueButton");
            string node = DordaTo.JAKKU_MAP + "/Nodes/2";
            Assert.True(EngineHost.RunUntil(() => (Device.Find("playButton") != null || Device.Find(node) != null) && windows.IsReady, 60f), "no map");
            // The map's flow locks the nodes while it runs.
            Assert.True(EngineHost.RunUntil(() => Singleton<ObnoNex.Maps.MapController>.IsInstanceValid && !Singleton<ObnoNex.Maps.MapController>.Instance.flowManager.IsRunning, 30f), "map flow");
            if (Device.Find("playButton") == null) Device.Tap(node);
            Assert.True(EngineHost.RunUntil(() => Device.Find("playButton") != null && windows.IsReady, 10f), "no level info");
            EngineHost.RunSeconds(1f);
            // A seed whose board for level 2 has tiles of the tutorial's colour beside the tutorial's cells.
            UnityEngine.Random.InitState(5);
            Device.Tap("playButton");
            TutorialsManager tutorials = dordaTo.tutorialsManager;
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Manager.LoseCondition != null && tutorials.IsPlayingTutorial()
                && Manager.tileSwitchInput.IsInputEnabled(), 60f), "level 2's tutorial did not start");
            EngineHost.RunSeconds(2f);
            Assert.NotNull(Object.FindObjectOfType<MatchBoardTutorialItem>());

            // The tutorial's green tiles are on their cells, none taken by a match the board made by itself.
            foreach ((int row, int col) in new[] { (6, 1), (6, 2), (5, 3) }) Assert.Equal(3, Tile(row, col).tileColor);
            Assert.Equal(20, Manager.LoseCondition.RemainingMoves);
            // While the board is locked, a match away from the tutorial's tiles is refused, and so is a move between lit
            // cells that is not the shown one, though on this board it makes a match.
            var elsewhere = FindSwap(true, 0, (r, c) => r < 4).Value;
            AbstractTile tile = Tile(elsewhere.row, elsewhere.col);
            Swipe(elsewhere.row, elsewhere.col, elsewhere.dir);
            Assert.Same(tile, Tile(elsewhere.row, elsewhere.col));
            Assert.NotNull(FindSwap(true, 0, (r, c) => r == 6 && c >= 2 && c <= 3));
            Swipe(6, 2, "right");
            Assert.Equal(3, Tile(6, 2).tileColor);
            Assert.Equal(20, Manager.LoseCondition.RemainingMoves);
            Assert.True(tutorials.IsPlayingTutorial());

            // The move the tutorial asks for: the green tile at (5,3) down into the row of greens.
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
            // Its power-ups are not held locked for a tutorial that does not come.
            Device.Tap("DroidButton");
            EngineHost.RunSeconds(0.5f);
            Assert.True(GameObject.Find("DroidButton").GetComponent<ObnoNex.PowerUps.Abstract.CommonPowerUp>().isSelected);
        }
    }
}
