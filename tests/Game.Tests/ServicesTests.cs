using ObnoNex.Ads;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 23: achievements (kept locally: not signed in), local notifications, crash breadcrumbs, the internet check,
    /// ads (no fill) and the double-reward video path.
    /// </summary>
    public class ServicesTests : GameTest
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
        public void TheInternetCheckPingsThisMachineNoAdFillAndLevelBreadcrumbs()
        {
            DordaTo dordaTo = Boot();
            bool? internet = null;
            InternetChecker checker = dordaTo.cloudManager.GetComponent<InternetChecker>();
            checker.OnInternetCheckerDone += available => internet = available;
            checker.StartChecking();
            EngineHost.RunSeconds(3f);
            Assert.True(internet);

            // No video fills: the video popup shows nothing and no reward is given.
            bool rewarded = false;
            System.Action<bool> onReward = given => rewarded = true;
            AdsManager.OnGivenReward += onReward;
            new GameObject("VideoRewardPopup").AddComponent<Code.ObnoNex.VideoRewardWindowLogic>().ShowVideo();
            AdsManager.OnGivenReward -= onReward;
            Assert.False(AdsManager.IsRewardsBoostVideoReady());
            Assert.False(rewarded);
            // A watched video's reward opens the double-reward time; it applies only once a level grants it.
            Assert.False(AdsManager.IsDoubleRewardEnabled());
            AdsManager.GiveReward("rewards_boost");
            Assert.True(AdsManager.IsDoubleRewardEnabled());
            Assert.False(AdsManager.ShouldApplyDoubleReward());
            AdsManager.SetGrantedDoubleRewardInLatestLevel(true);
            Assert.True(AdsManager.ShouldApplyDoubleReward());

            SceneManager.LoadScene(DordaTo.GAME_SCENE);
            Assert.True(EngineHost.RunUntil(() => Crittercism.Breadcrumbs.Contains("Level loaded"), 20f));
        }
    }
}
