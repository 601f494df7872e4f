using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The splashes lead to the age gate, whose terms form and age keypad lead to the home screen.</summary>
    public class SplashAndAgeGateTests : MenuTest
    {
        [Fact]
        public void TheSplashesAgeGateAndTermsLeadToTheHomeScreen()
        {
            ToAgeGate();
            // The splashes show for their duration before the age gate loads.
            Assert.True(Time.time >= 3f);
            // Both splash steps of the first-time funnel reach analytics.
            Assert.Contains(SwrveSDK.Records, r => r.Name == "funnel.ftue.2_logos");
            Assert.Contains(SwrveSDK.Records, r => r.Name == "funnel.ftue.3_title");
            Assert.True(Device.Find("LegalForm").activeInHierarchy);

            // The form's toggle, drawn unticked, accepts the terms with one tick and the form goes.
            Tap("AcceptToggle");
            Assert.Equal(1, PlayerPrefs.GetInt("AcceptedTerms", 0));
            Assert.False(GameObject.Find("LegalForm") != null && GameObject.Find("LegalForm").activeInHierarchy);

            Tap("2");
            Tap("5");
            Tap("introButton");
            WaitFor("home screen", () => SceneManager.GetActiveScene().name == DordaTo.MAIN_SCENE && Shows(WindowId.Splash));
            Assert.Equal(25, DordaTo.Instance.memoryCard.user.GetAge());
            Assert.True(DordaTo.Instance.memoryCard.user.IsAdult());
            Assert.Contains(SwrveSDK.Records, r => r.Name == "agegate.pass");
        }

        [Fact]
        public void TheKeypadTakesThreeDigitsAndOnlyAnAgeFromOneToAHundred()
        {
            // Terms accepted on an earlier run are not asked again.
            PlayerPrefs.SetInt("AcceptedTerms", 1);
            ToAgeGate();
            Assert.False(Device.Find("LegalForm") != null && Device.Find("LegalForm").activeInHierarchy);
            Text display = Device.Find("display").GetComponent<Text>();
            Button enter = Device.Find("introButton").GetComponent<Button>();
            int ageBefore = DordaTo.Instance.memoryCard.user.GetAge();
            Assert.False(enter.interactable);

            Tap("0");
            Tap("introButton");
            Tap("backButton");
            foreach (string digit in new[] { "1", "0", "1", "5" }) Tap(digit);
            Assert.Equal("101", display.text);
            Tap("introButton");
            EngineHost.RunSeconds(3f);
            Assert.Equal(DordaTo.AGEGATE_SCENE, SceneManager.GetActiveScene().name);
            Assert.Equal(ageBefore, DordaTo.Instance.memoryCard.user.GetAge());

            // A child's age is taken, but not as an adult's.
            Tap("backButton");
            Tap("introButton");
            WaitFor("home screen", () => SceneManager.GetActiveScene().name == DordaTo.MAIN_SCENE);
            Assert.Equal(10, DordaTo.Instance.memoryCard.user.GetAge());
            Assert.False(DordaTo.Instance.memoryCard.user.IsAdult());
        }
    }
}
