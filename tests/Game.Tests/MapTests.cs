using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.DroidBay;
using ObnoNex.Maps.Bases.Abstract;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The planet map's level buttons open up to the farthest level won; a heroic gate holds.</summary>
    public class MapTests : MenuTest
    {
        private static AbstractLevelButton Node(int level)
        {
            return Device.Find(DordaTo.JAKKU_MAP + "/Nodes/" + level).GetComponent<AbstractLevelButton>();
        }

        [Fact]
        public void BackFromAWonLevelTheMapFlowOpensTheNextLevel()
        {
            ToDroidBay();
            // As a won first level leaves the save and the blackboard (one star: no unlock animation on the node).
            DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", 0, 1, 500);
            BlackBoard.Instance.cameFromGame = true;
            BlackBoard.Instance.isWin = true;
            BlackBoard.Instance.isFarthestLevel = true;
            // The first win of level 1 plays Jakku's map event, whose cinematic reports its key when done.
            System.Collections.Generic.List<string> played = new System.Collections.Generic.List<string>();
            // The flow locks the map's top buttons while its cinematic plays.
            bool locked = false;
            System.Action<string> completed = key => { played.Add(key); locked = !Device.Find("MapMain/optionsButton").GetComponent<UnityEngine.UI.Button>().interactable; };
            CustomActionEnterMapListener.OnActionCompleted += completed;
            try
            {
                Tap("goButton");
                // The flow ends on the next level's info popup.
                WaitFor("map flow done", () => Singleton<MapController>.IsInstanceValid && Shows(WindowId.MapMain)
                    && !Singleton<MapController>.Instance.flowManager.IsRunning && Shows(WindowId.LevelInfoPopup));
            }
            finally
            {
                CustomActionEnterMapListener.OnActionCompleted -= completed;
            }
            Assert.Equal(new[] { "jakku_scavenger_greets" }, played);
            Assert.True(locked);
            Assert.True(Device.Find("MapMain/optionsButton").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.Equal(1, Node(1).GetComponentInChildren<ObnoNex.Maps.Bases.LevelButtonRenderer>().TierShown);
            Assert.True(Node(2).IsUnlocked);
            Assert.False(Node(3).IsUnlocked);
        }

        [Fact]
        public void TheMissionsPopupOpenedAndClosedOverALevelsInfoLeavesTheMapLockedUnderIt()
        {
            ToMap();
            MapController map = Singleton<MapController>.Instance;
            Tap(DordaTo.JAKKU_MAP + "/Nodes/1");
            WaitFor("level info", () => Shows(WindowId.LevelInfoPopup));
            Assert.True(map.IsInputLock);
            // The missions popup, as the map window opens it, over the level's info; then closed.
            UnityEngine.Object.FindObjectOfType<ObnoNex.UI.Windows.MapMainWindowLogic>().ShowMissionsPopup(false);
            WaitFor("missions", () => Shows(WindowId.MissionsPopup));
            Tap("MissionsPopup/closeButton");
            WaitFor("missions closed", () => !Shows(WindowId.MissionsPopup));
            EngineHost.RunSeconds(1f);
            // The level's info still open, the map and its camera stay locked under it.
            Assert.True(Shows(WindowId.LevelInfoPopup));
            Assert.True(map.IsInputLock);
            Assert.False(map.moveCameraBehaviour.isEnable);
        }

        [Fact]
        public void TheFirstWinOfTheChaptersLastLevelCompletesIt()
        {
            ToDroidBay();
            // As the first win of level 22, the last of Jakku's 22, leaves the save and the blackboard.
            for (int index = 0; index < 22; index++) DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", index, 1, 500);
            BlackBoard.Instance.cameFromGame = true;
            BlackBoard.Instance.isWin = true;
            BlackBoard.Instance.isFarthestLevel = true;
            BlackBoard.Instance.LevelNumber = 22;
            BlackBoard.Instance.chapterName = DordaTo.JAKKU_MAP;
            // The configuration's end game at Jakku's last level.
            DordaTo.Instance.configuration.settings.ComingSoon.chapterName = DordaTo.JAKKU_MAP;
            DordaTo.Instance.configuration.settings.ComingSoon.levelNumber = 22;
            DordaTo.Instance.configuration.settings.ComingSoon.endgame = true;
            Tap("goButton");
            // The map's promotion and missions popups open on the way, and the coming-soon popup that opens the end-game one: closed each time by its button.
            System.Collections.Generic.List<WindowId> closed = new System.Collections.Generic.List<WindowId>();
            while (EngineHost.RunUntil(() => Shows(WindowId.NextPlanetPopup) || Shows(WindowId.InterstitialPopup) || Shows(WindowId.MissionsPopup) || Shows(WindowId.ComingSoonPopup) || Shows(WindowId.EndGamePopup), 10f) && !Shows(WindowId.NextPlanetPopup))
            {
                closed.Add(Windows.CurrentPopup.WindowId);
                Tap(Windows.CurrentPopup.WindowId + "/closeButton");
            }
            Assert.Equal(new[] { WindowId.ComingSoonPopup, WindowId.EndGamePopup }, closed.FindAll(id => id == WindowId.ComingSoonPopup || id == WindowId.EndGamePopup));
            Assert.True(Shows(WindowId.NextPlanetPopup));
            // The camera stays on the level won, past the path's default limit.
            EngineHost.RunSeconds(5f);
            Assert.Equal(DordaTo.Instance.configuration.progression.GetNodeDistance(DordaTo.JAKKU_MAP, 21), Singleton<MapController>.Instance.moveCameraBehaviour.T_CurrentDistance);
            Assert.Equal((int)GeotermicPlayer.AchievementState.UnlockInLocalButNotOnline, PlayerPrefs.GetInt(GPGSIdsUtils.achievement_jakku_map_complete));
        }

        [Fact]
        public void LevelsOpenUpToTheOneAfterTheFarthestWonAndTheHeroicGateHolds()
        {
            // None won: only the first level opens; a locked node's tap opens nothing.
            ToMap();
            for (int level = 1; level <= 10; level++) Assert.Equal(level == 1, Node(level).IsUnlocked);
            Tap(DordaTo.JAKKU_MAP + "/Nodes/2");
            EngineHost.RunSeconds(1f);
            Assert.False(Shows(WindowId.LevelInfoPopup));

            Tap("backButton");
            WaitFor("droid bay", () => DroidBayFSM.Instance.IsFsmInDroidBayState() && Shows(WindowId.DroidBayMain));
            for (int index = 0; index < 3; index++) DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", index, 2, 1000);
            // As a lost or left fourth level leaves the blackboard: the level stays open to try again.
            BlackBoard.Instance.cameFromGame = true;
            Tap("goButton");
            WaitFor("map", () => DroidBayFSM.Instance.IsFsmInPlanetState() && Shows(WindowId.MapMain));
            EngineHost.RunSeconds(1f);
            for (int level = 1; level <= 10; level++) Assert.Equal(level <= 4, Node(level).IsUnlocked);
            // Two levels won, the map shows the shipped promotion once.
            WaitFor("promotion", () => Shows(WindowId.InterstitialPopup));
            Tap("InterstitialPopup/closeButton");
            // Under it, the flow's missions popup shows Rey's mission done (three levels won).
            WaitFor("missions", () => Shows(WindowId.MissionsPopup));
            Tap("MissionsPopup/closeButton");
            // Before levels 1 to 9 are won, the gate's popup hides its skip.
            Tap(DordaTo.JAKKU_MAP + "/Nodes/10");
            WaitFor("heroic popup", () => Shows(WindowId.HeroicMemoryInfoPopup));
            Assert.False(Device.Find("skipButton").GetComponent<UnityEngine.UI.Button>().IsInteractable());
            Tap("HeroicMemoryInfoPopup/closeButton");

            // Back in the bay, nine levels won: the tenth, a heroic gate, stays closed and asks for memory discs.
            Tap("backButton");
            WaitFor("droid bay", () => DroidBayFSM.Instance.IsFsmInDroidBayState() && Shows(WindowId.DroidBayMain));
            // Its page view names the map, the window under the popup closed.
            Assert.Equal("MapMain", System.Linq.Enumerable.Last(SwrveSDK.Records, r => r.Name == "action.page_view.DroidBayMain").Payload["from_location"]);
            for (int index = 3; index < 9; index++) DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", index, 2, 1000);
            Tap("goButton");
            WaitFor("map", () => DroidBayFSM.Instance.IsFsmInPlanetState() && Shows(WindowId.MapMain));
            EngineHost.RunSeconds(1f);
            for (int level = 1; level <= 9; level++) Assert.True(Node(level).IsUnlocked);
            Assert.False(Node(10).IsUnlocked);
            // The flow's missions popup opens for each mission news (a new collect mission, missions done): closed each time.
            while (EngineHost.RunUntil(() => Shows(WindowId.MissionsPopup), 5f)) Tap("MissionsPopup/closeButton");
            // The discs counter's popup closes by its button, and the map takes taps again.
            Tap("memoryShardUiController/button");
            WaitFor("memory locked popup", () => Shows(WindowId.MemoryLockedPopup));
            Tap("MemoryLockedPopup/closeButton");
            Tap(DordaTo.JAKKU_MAP + "/Nodes/10");
            WaitFor("heroic popup", () => Shows(WindowId.HeroicMemoryInfoPopup));
            Assert.False(Shows(WindowId.LevelInfoPopup));

            // Bought with memory discs, the gate opens.
            int discs = DordaTo.Instance.currencyController.SoftCoins;
            Tap("purchaseButton");
            WaitFor("gate open", () => Node(10).IsUnlocked && !Shows(WindowId.HeroicMemoryInfoPopup));
            Assert.Equal(discs - 60, DordaTo.Instance.currencyController.SoftCoins);
        }
    }
}
