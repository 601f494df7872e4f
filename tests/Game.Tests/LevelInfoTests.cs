using System;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using ObnoNex.UI.Windows;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 5: a map node's level info popup shows the level's tiers and its play button starts the level.</summary>
    public class LevelInfoTests : MenuTest
    {
        private static bool Active(string path)
        {
            GameObject go = Device.Find(path);
            return go != null && go.activeInHierarchy;
        }

        [Fact]
        public void ThePlayButtonLoadsTheLevelThroughTheLoadingScreen()
        {
            ToMap();
            Tap(DordaTo.JAKKU_MAP + "/Nodes/1");
            WaitFor("level info", () => Shows(WindowId.LevelInfoPopup));
            Assert.Equal(1, BlackBoard.Instance.LevelNumber);
            Assert.Equal(DordaTo.JAKKU_MAP, BlackBoard.Instance.chapterName);
            Assert.True(Active("NormalPanel/Tier1/baseBackground"));
            Assert.True(Active("NormalPanel/Tier2/lockedBackground"));

            int played = 0;
            Action<int> onPlay = level => played = level;
            LevelInfoPopUpWindowViewV2.OnPlayLevel += onPlay;
            try
            {
                Tap("playButton");
            }
            finally
            {
                LevelInfoPopUpWindowViewV2.OnPlayLevel -= onPlay;
            }
            Assert.Equal(1, played);
            Assert.True(BlackBoard.isLoadingLevel);
            WaitFor("game scene", () => SceneManager.GetActiveScene().name == "3_Game" && !LoadingScreen.isInstanced());
        }

        [Fact]
        public void TheTiersFollowTheStarsWonOnTheLevel()
        {
            ToDroidBay();
            // One star won: Normal is done and Expert is the tier to play next.
            DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", 0, 1, 500);
            Tap("goButton");
            WaitFor("map", () => Shows(WindowId.MapMain) && Device.Find(DordaTo.JAKKU_MAP + "/Nodes/1") != null);
            EngineHost.RunSeconds(1f);
            Tap(DordaTo.JAKKU_MAP + "/Nodes/1");
            WaitFor("level info", () => Shows(WindowId.LevelInfoPopup));
            Assert.True(Active("NormalPanel/Tier1/doneBackground"));
            Assert.True(Active("NormalPanel/Tier2/baseBackground"));
            Assert.True(Active("NormalPanel/Tier3/lockedBackground"));

            Tap("closeButton");
            WaitFor("level info closed", () => !Shows(WindowId.LevelInfoPopup));
        }
    }
}
