using System.Globalization;
using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 19: Localization, the Localize labels and the romanic / non-romanic label selectors.</summary>
    public class LocalizationTests : GameTest
    {
        private readonly CultureInfo deviceCulture = CultureInfo.CurrentUICulture;

        public override void Dispose()
        {
            CultureInfo.CurrentUICulture = deviceCulture;
            base.Dispose();
        }

        [Fact]
        public void TheAgeGateLabelsShowTheDevicesLanguage()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
            BootReturning();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.AGEGATE_SCENE, 30f));
            EngineHost.RunSeconds(0.5f);
            Assert.Equal("¿Cuántos años tienes?", Device.Find("Title").GetComponent<Text>().text);
            Assert.Equal("Borrar", Device.Find("backButton/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void GetFallsBackToEnglishThenToTheKeyAndFollowsAForcedLanguage()
        {
            // No French column ships: the English one is used.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            DordaTo dordaTo = Boot();
            Localization localization = dordaTo.localization;
            Assert.Equal("How old are you?", localization.Get("agegate_title"));
            Assert.Equal("no_such_key", localization.Get("no_such_key"));
            Assert.Equal("Play level 7", localization.GetFormatted("home_quickAction_play_level", 7));

            string announced = null;
            System.Action<string> listener = language => announced = language;
            Localization.OnLanguageSetted += listener;
            try
            {
                dordaTo.forceLanguage = true;
                dordaTo.languangesAvailables = Localization.ForceLanguagesEnum.SpanishCastilian;
                Assert.Equal("¿Cuántos años tienes?", localization.Get("agegate_title"));
                Assert.Equal("SpanishCastilian", announced);

                // A non-romanic language without its column: English texts, shown by the selector's legacy label.
                dordaTo.languangesAvailables = Localization.ForceLanguagesEnum.Japanese;
                Assert.Equal("How old are you?", localization.Get("agegate_title"));
                Assert.False(localization.IsRomanic);
                GameObject go = new GameObject("Title", typeof(LocalizeNonRomanicSelector));
                LocalizeNonRomanicSelector selector = go.GetComponent<LocalizeNonRomanicSelector>();
                selector.romanic = new GameObject("Romanic", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
                selector.nonRomanic = new GameObject("NonRomanic", typeof(Text)).GetComponent<Text>();
                selector.text = localization.Get("home_play");
                Assert.Equal("Play", selector.nonRomanic.text);
                Assert.False(selector.romanic.gameObject.activeSelf);
                Assert.Equal("Play", selector.text);
            }
            finally
            {
                Localization.OnLanguageSetted -= listener;
            }
        }
    }
}
