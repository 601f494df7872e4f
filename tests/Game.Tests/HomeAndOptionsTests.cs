using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 3: the home screen's options popup (sound toggles, about with its links) and the rate popup.</summary>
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
            Tap("webLinkButton");
            Assert.Contains("https://cytera.example/", Application.OpenedURLs);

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
        public void TheRatePopupOpensTheStorePageAndRemembersTheRating()
        {
            ToHome();
            AppRater.ShowRate();
            WaitFor("rate popup", () => Shows(WindowId.RatePopup));
            Tap("rateButton");
            Assert.Contains(Application.OpenedURLs, url => url.StartsWith("market://details?id="));
            Assert.True(PlayerPrefs.HasKey("AppRater_RatedVersion"));
            WaitFor("rate popup closed", () => !Shows(WindowId.RatePopup));
        }
    }
}
