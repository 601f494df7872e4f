/*
 * Drives the droid bay menu through taps on named objects and checks the bay's state machine, the
 * windows shown and the scenes loaded. Each test starts either in the bay through ToDroidBay or on
 * a map through ToMap, taps, then waits until the machine's planet or bay state and the matching
 * main window appear together. Static events and log handlers subscribed here are removed
 * afterwards, in a finally block or through Ended, so handlers from one test are not left attached
 * to shared statics.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;
using StandInPlayer;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The droid bay shows the chapter (memory) and its go button loads the chapter's map on top.</summary>
    public class DroidBayTests : MenuTest
    {
        [Fact]
        public void TheGoButtonLoadsTheChosenChapterMap()
        {
            ToDroidBay();
            // The bay opens on the first chapter, whose title reads in capitals while the events
            // below report it as "Jakku".
            Assert.Equal("JAKKU", Device.Find("droidName").GetComponent<Text>().text);
            Assert.True(Device.Find("goButton").activeInHierarchy);

            // Both handlers append to this one list, so the final assertion checks the order as
            // well: the selection comes before the load.
            List<string> events = new List<string>();
            Action<string> selected = map => events.Add("select " + map);
            Action<string> loaded = map => events.Add("loaded " + map);
            DroidBayWindowLogic.OnSelectMap += selected;
            DroidBayFSM.OnPlanetLoaded += loaded;
            try
            {
                Tap("goButton");
                // Just after the tap the machine may still be loading or may already be in the
                // planet state, so either state is accepted.
                Assert.True(DroidBayFSM.Instance.IsFsmInLoadingState() || DroidBayFSM.Instance.IsFsmInPlanetState());
                WaitFor("planet state", () => DroidBayFSM.Instance.IsFsmInPlanetState() && Shows(WindowId.MapMain));
            }
            finally
            {
                // Removed in finally so a wait that fails does not leave these handlers on the
                // static events.
                DroidBayWindowLogic.OnSelectMap -= selected;
                DroidBayFSM.OnPlanetLoaded -= loaded;
            }
            Assert.Equal(new[] { "select Jakku", "loaded Jakku" }, events);
            // The map scene is loaded, the save records it as the current map, and its
            // MapController singleton exists.
            Assert.True(SceneManager.GetSceneByName(DordaTo.JAKKU_MAP).isLoaded);
            Assert.Equal(DordaTo.JAKKU_MAP, DordaTo.Instance.memoryCard.user.GetCurrentMap());
            Assert.True(Singleton<MapController>.IsInstanceValid);
        }

        [Fact]
        public void TheSecondChapterRefusesEntryUntilTheFirstIsDone()
        {
            ToDroidBay();
            // One step right shows the second chapter; being locked, it has no go button at all,
            // so Find returns null rather than an inactive object.
            Tap("rightArrow");
            Assert.Equal("TAKODANA", Device.Find("droidName").GetComponent<Text>().text);
            Assert.True(DroidBayFSM.Instance.CurrentMemoryData.Locked);
            Assert.Null(Device.Find("goButton"));

            // Jakku's last level won opens the next chapter (as EndingGameState does); its map holds its three levels.
            DordaTo.Instance.memoryCard.planetProgression.LockProgression(SceneMap.TAKODANA_MAP, "coreMemories", false);
            // Stepping away and back makes the bay show the chapter again, now unlocked, so the go
            // button can be tapped.
            Tap("leftArrow");
            Tap("rightArrow");
            var errors = new List<string>();
            // Any log line that mentions "Exception" is collected, whatever its log type.
            UnityEngine.Application.LogCallback onLog = (text, stack, type) => { if (text.Contains("Exception")) errors.Add(text); };
            UnityEngine.Application.logMessageReceived += onLog;
            Ended += () => UnityEngine.Application.logMessageReceived -= onLog;
            Tap("goButton");
            WaitFor("Takodana's map", () => DroidBayFSM.Instance.IsFsmInPlanetState() && Shows(WindowId.MapMain));
            // Its first map's flow opens the share popup with no configuration: it shows with no error.
            WaitFor("share popup", () => Shows(WindowId.SharePowerUpPopup));
            Assert.Empty(errors);
            // The path drawer's object carries the map scene's name, which tells which map was
            // loaded.
            Assert.Equal(SceneMap.TAKODANA_MAP, Singleton<MapController>.Instance.pathDrawer.name);
            Assert.Equal(3, Singleton<MapController>.Instance.pathDrawer.GetComponentsInChildren<ObnoNex.Maps.Bases.Abstract.AbstractLevelButton>().Length);
            // Waits until the screen text reports Takodana's music playing on the Music channel.
            WaitFor("Takodana's music", () => ScreenView.Text().Contains("sound \"MusicDroidBayTakodana\" on Music"));
        }

        [Fact]
        public void ALockedChapterThatIsNotComingSoonShowsNoComingSoonMarker()
        {
            ToDroidBay();
            Tap("rightArrow");
            Assert.True(DroidBayFSM.Instance.CurrentMemoryData.Locked);
            Assert.NotNull(Device.Find("lockedGraphic"));
            // A locked graphic is shown but the marker, named "commingSoon" as it stands, is
            // absent.
            Assert.Null(Device.Find("commingSoon"));
        }

        [Fact]
        public void LeavingTheMapUnloadsThePlanetAndReturnsToTheBay()
        {
            ToMap();
            Tap("backButton");
            WaitFor("droid bay again", () => DroidBayFSM.Instance.IsFsmInDroidBayState() && Shows(WindowId.DroidBayMain));
            Assert.False(SceneManager.GetSceneByName(DordaTo.JAKKU_MAP).isLoaded);
            Assert.False(Singleton<MapController>.IsInstanceValid);
            // Back in the bay the map scene and its controller are gone and the first chapter's go
            // button is active again.
            Assert.True(Device.Find("goButton").activeInHierarchy);
            // In the bay the back key asks to quit the game.
            PressBack();
            WaitFor("quit dialog", () => Shows(WindowId.DialogPopup));
        }
    }
}
