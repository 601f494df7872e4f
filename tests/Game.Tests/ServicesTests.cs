using ObnoNex.AppManager;
using ObnoNex.Menu.Loading;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Achievements (kept locally: not signed in), local notifications, crash breadcrumbs and the internet check.
    /// </summary>
    public class ServicesTests : MenuTest
    {
        [Fact]
        public void LeavingTheGameSchedulesTheLivesReminderAndComingBackCancelsIt()
        {
            DordaTo dordaTo = Boot();
            EngineHost.SendApplicationPause(true);
            Assert.Empty(AndroidLocalNotification.Scheduled);
            EngineHost.SendApplicationPause(false);

            Assert.True(dordaTo.healthController.ConsumeLife());
            EngineHost.SendApplicationPause(true);
            AndroidLocalNotification.Notification reminder = AndroidLocalNotification.Scheduled[1];
            Assert.Equal("Your lives are full again!", reminder.Message);
            Assert.InRange(reminder.DelaySeconds, dordaTo.healthController.GetSecondsToRefillLives() - 1, dordaTo.healthController.GetSecondsToRefillLives() + 1);

            EngineHost.SendApplicationPause(false);
            Assert.Empty(AndroidLocalNotification.Scheduled);
            Assert.Contains(1, AndroidLocalNotification.Cancelled);

            // Quit with lives short (the reminder is scheduled), the next session's leaving schedules it again.
            dordaTo.SaveGame(true);
            Restart.QuitAndStartAgain();
            Boot();
            EngineHost.SendApplicationPause(true);
            Assert.True(AndroidLocalNotification.Scheduled.ContainsKey(1));
        }

        [Fact]
        public void AFinishedMapUnlocksItsAchievementLocallyAtTheNextStart()
        {
            DordaTo dordaTo = Boot();
            for (int level = 0; level <= 54; level++)
            {
                dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", level, 1, 100);
            }
            dordaTo.SaveGame(true);
            PlayerPrefs.DeleteKey(AchievementController.NOT_NOTIFIED_ACHIEVEMENTS_SEARCH);
            Restart.QuitAndStartAgain();

            Boot();
            Assert.Equal((int)GeotermicPlayer.AchievementState.UnlockInLocalButNotOnline, PlayerPrefs.GetInt(GPGSIdsUtils.achievement_jakku_map_complete));
            Assert.False(PlayerPrefs.HasKey(GPGSIdsUtils.achievement_takodana_map_complete));
        }

        [Fact]
        public void ALevelsNodeLeavesACrashBreadcrumbAndTheStoreButtonWaitsForTheInternetCheck()
        {
            // Two levels won: the map shows its gems (a first-time tweak hides them until then) and, once, the promotion.
            ToHome();
            for (int index = 0; index < 2; index++) DordaTo.Instance.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, "coreMemories", index, 2, 1000);
            Tap("PlayButton");
            WaitFor("droid bay", () => Shows(WindowId.DroidBayMain) && !LoadingScreen.isInstanced());
            Tap("goButton");
            WaitFor("promotion", () => Shows(WindowId.InterstitialPopup));
            Tap("InterstitialPopup/closeButton");
            EngineHost.RunSeconds(3f);
            Tap(DordaTo.JAKKU_MAP + "/Nodes/1");
            WaitFor("level info", () => Shows(WindowId.LevelInfoPopup));
            Assert.Contains("Loading core level from LevelDatacontroller: 1", Crittercism.Breadcrumbs);
            PressBack();

            // Offline, the internet check answers at once that there is none: the store's no-connection notice.
            Application.internetReachability = NetworkReachability.NotReachable;
            Tap("gemsUiController/button");
            WaitFor("no-connection notice", () => ScreenView.Text().Contains("\"No connection\""));
            Tap("DialogOkPopup/okButton");

            // Online, its ping reaches this machine: the store goes on to its notice of real-money purchases.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Tap("gemsUiController/button");
            WaitFor("store notice", () => ScreenView.Text().Contains("\"Purchases in the store are paid with real money.\""));
            Assert.Equal("MapMain", System.Linq.Enumerable.Last(SwrveSDK.Records, r => r.Name == "action.store_launch").Payload["location_where_store_was_launched"]);
        }
    }
}
