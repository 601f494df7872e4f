/*
 * Sets CultureInfo.CurrentUICulture to choose the device's language. The value found at
 * construction is kept in a field and put back in Dispose. One test boots as a returning player
 * and reads the age gate's labels in Spanish. The other checks how Localization.Get falls back and
 * how the forced language set through DordaTo's fields takes over, using the static
 * OnLanguageSetted event.
 */
using System.Globalization;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Localization, the Localize labels and the romanic / non-romanic label selectors.</summary>
    public class LocalizationTests : MenuTest
    {
        /// <summary>
        /// Read when the test class is built, before any test changes the culture.
        /// </summary>
        private readonly CultureInfo deviceCulture = CultureInfo.CurrentUICulture;

        public override void Dispose()
        {
            // The culture is put back before the base class disposes, so later tests start with
            // the device's language.
            CultureInfo.CurrentUICulture = deviceCulture;
            base.Dispose();
        }

        [Fact]
        public void TheAgeGateLabelsShowTheDevicesLanguage()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
            BootReturning();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.AGEGATE_SCENE, 30f));
            // Frames run after the scene switch before the label texts are read.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal("¿Cuántos años tienes?", Device.Find("Title").GetComponent<Text>().text);
            Assert.Equal("Borrar", Device.Find("backButton/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void GetFallsBackToEnglishThenToTheKeyAndFollowsAForcedLanguage()
        {
            // No French column ships: the English one is used.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            ToMap();
            DordaTo dordaTo = DordaTo.Instance;
            Localization localization = dordaTo.localization;
            Assert.Equal("How old are you?", localization.Get("agegate_title"));
            // With no entry for the key, Get returns the key itself.
            Assert.Equal("no_such_key", localization.Get("no_such_key"));
            // The number given is put into the localized text: 7 gives "Play level 7".
            Assert.Equal("Play level 7", localization.GetFormatted("home_quickAction_play_level", 7));

            string announced = null;
            System.Action<string> listener = language => announced = language;
            Localization.OnLanguageSetted += listener;
            try
            {
                // With forceLanguage on, the language chosen through the enum field takes the
                // place of the device's culture for the next Get.
                dordaTo.forceLanguage = true;
                dordaTo.languangesAvailables = Localization.ForceLanguagesEnum.SpanishCastilian;
                Assert.Equal("¿Cuántos años tienes?", localization.Get("agegate_title"));
                // The event announces the enum member's name.
                Assert.Equal("SpanishCastilian", announced);

                // A non-romanic language without its column: English texts, which the level info's title shows in its
                // selector's legacy label.
                dordaTo.languangesAvailables = Localization.ForceLanguagesEnum.Japanese;
                Assert.Equal("How old are you?", localization.Get("agegate_title"));
                Tap(DordaTo.JAKKU_MAP + "/Nodes/1");
                WaitFor("level info", () => Shows(WindowId.LevelInfoPopup));
                // The selector holds a romanic and a non-romanic label; for Japanese the text goes
                // to the non-romanic one.
                LocalizeNonRomanicSelector title = Device.Find("NormalPanel").GetComponent<LevelInfoPanel>().titleText;
                Assert.Equal("Level 1", title.nonRomanic.text);
                Assert.False(title.romanic.gameObject.activeSelf);
            }
            finally
            {
                // The listener is removed in finally because the event is static and would outlive
                // this test.
                Localization.OnLanguageSetted -= listener;
            }
        }
    }
}
