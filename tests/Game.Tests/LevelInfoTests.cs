/*
 * Opens the level info popup from node 1 of the Jakku map and checks it against the BlackBoard and
 * the popup's tier panels. It then taps play while listening to the popup view's static
 * OnPlayLevel event. Finally it waits for the game scene to load and the loading screen to go.
 */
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
    /// <summary>A map node's level info popup shows the level's tiers and its play button starts the level.</summary>
    public class LevelInfoTests : MenuTest
    {
        /// <summary>
        /// Returns false both for a path that finds nothing and for an inactive object, so an
        /// assertion fails instead of throwing.
        /// </summary>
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
            // The first tier shows its base background and the second its locked one.
            Assert.True(Active("NormalPanel/Tier2/lockedBackground"));
            // The collect goal shows the picture of its colour's tile.
            Assert.Contains(Device.Find("LevelInfoPopup").GetComponentsInChildren<UnityEngine.UI.Image>(), image => image.sprite != null && image.sprite.name == "Thumbnail_Red");

            int played = 0;
            Action<int> onPlay = level => played = level;
            // The event is static, so the handler is removed in finally; otherwise a failed tap
            // would leave it attached for later tests.
            LevelInfoPopUpWindowViewV2.OnPlayLevel += onPlay;
            try
            {
                Tap("playButton");
            }
            finally
            {
                LevelInfoPopUpWindowViewV2.OnPlayLevel -= onPlay;
            }
            // 1 here shows the event passed the tapped node's level number.
            Assert.Equal(1, played);
            Assert.True(BlackBoard.isLoadingLevel);
            WaitFor("game scene", () => SceneManager.GetActiveScene().name == "3_Game" && !LoadingScreen.isInstanced());
        }
    }
}
