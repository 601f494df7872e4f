using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The home screen's options popup (sound toggles, about with its links) and the rate popup.</summary>
    public class HomeAndOptionsTests : MenuTest
    {
        [Fact]
        public void OptionsTogglesTheSoundAndOpensTheAboutPopup()
        {
            ToHome();
            Tap("OptionsButton");
            WaitFor("options", () => Shows(WindowId.OptionsPopup));
            bool music = Singleton<MasterSoundManager>.Instance.IsMusicMute();
            bool fx = Singleton<MasterSoundManager>.Instance.IsSFXMute();

            Tap("musicButton");
            Tap("fxButton");
            Assert.Equal(!music, Singleton<MasterSoundManager>.Instance.IsMusicMute());
            Assert.Equal(!fx, Singleton<MasterSoundManager>.Instance.IsSFXMute());
            Assert.Equal(!music, Device.Find("musicOff").activeInHierarchy);
            Assert.Equal(music, Device.Find("musicOn") != null && Device.Find("musicOn").activeInHierarchy);

            Tap("aboutButton");
            WaitFor("about", () => Shows(WindowId.AboutPopup));
            // The website's link asks first; answered yes, the device opens the game's localized address.
            Tap("websiteButton");
            WaitFor("dialog", () => Shows(WindowId.DialogPopup));
            Tap("YesButton");
            WaitFor("website", () => Application.OpenedURLs.Contains("https://cytera.example/"));

            PressBack();
            WaitFor("about closed", () => !Shows(WindowId.AboutPopup));
            Assert.True(Shows(WindowId.OptionsPopup));
            Tap("closeButton");
            WaitFor("options closed", () => !Shows(WindowId.OptionsPopup));
        }

        [Fact]
        public void ResetDataDeletesTheSaveAndThePreferencesAndQuits()
        {
            ToHome();
            string saves = System.IO.Path.Combine(Application.persistentDataPath, "SaveGame");
            Assert.True(System.IO.Directory.Exists(saves));
            Tap("ResetButton");
            Assert.True(EngineHost.QuitRequested);
            Assert.False(PlayerPrefs.HasKey("AcceptedTerms"));
            Assert.False(System.IO.Directory.Exists(saves));
        }

        [Fact]
        public void AfterLevelTwosWinTheMapAsksForARating_WhichOpensTheStorePageAndIsRemembered()
        {
            ToDroidBay();
            // Back on the map after a win (as a won level leaves the save and the blackboard), the map's flow counts it; its
            // rule (the configuration's rateSettings) asks from level 2 on, once 2 wins are counted: after level 2's win.
            for (int level = 1; level <= 2; level++)
            {
                DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, DordaTo.CORE_MEMORY_KEY, level - 1, 1, 500);
                BlackBoard.Instance.cameFromGame = BlackBoard.Instance.isWin = true;
                BlackBoard.Instance.LevelNumber = level;
                if (level == 2) Tap("backButton");
                Tap("goButton");
                WaitFor("map flow", () => Shows(WindowId.RatePopup) || (Singleton<MapController>.IsInstanceValid && !Singleton<MapController>.Instance.flowManager.IsRunning));
                Assert.Equal(level == 2, Shows(WindowId.RatePopup));
            }
            Tap("rateButton");
            Assert.Contains(Application.OpenedURLs, url => url.StartsWith("market://details?id="));
            Assert.True(PlayerPrefs.HasKey("AppRater_RatedVersion"));
            WaitFor("rate popup closed", () => !Shows(WindowId.RatePopup));
        }
    }
}
