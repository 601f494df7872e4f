using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using StandInPlayer;
using SwrveUnity.ResourceManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>AnalyticsManager and AnalyticsSwrve (records of the Swrve stand-in), remote A/B values.</summary>
    public class AnalyticsTests : LevelTest
    {
        /// <summary>
        /// This gives the newest record with that event name, or null when none was sent, so
        /// callers that read .Payload at once fail with a null reference if the event is missing.
        /// </summary>
        private static SwrveSDK.Record Last(string name)
        {
            return SwrveSDK.Records.LastOrDefault(r => r.Name == name);
        }

        [Fact]
        public void APlayedLevelSendsItsStartAndItsSuccessAndAPauseSendsTheSessionData()
        {
            EnterLevel(1);
            Dictionary<string, string> start = Last("action.start").Payload;
            Assert.Equal(DordaTo.JAKKU_MAP, start["map_ID"]);
            Assert.Equal("1", start["level_number"]);
            Assert.Equal("start", start["tier1"]);
            Assert.Null(Last("action.success"));

            int movesAtWin = -1;
            System.Action onWin = () => movesAtWin = Manager.LoseCondition.RemainingMoves;
            Match3Logic.OnWinGame += onWin;
            // OnWinGame is static and keeps its handlers, so the removal is registered on Ended.
            Ended += () => Match3Logic.OnWinGame -= onWin;
            PlayOut(1);
            Dictionary<string, string> success = Last("action.success").Payload;
            Assert.Equal("1", success["level_number"]);
            // moves_remaining must equal the moves left at the moment OnWinGame fired, and at
            // least one move must have been left then.
            Assert.True(movesAtWin > 0);
            Assert.Equal(movesAtWin.ToString(), success["moves_remaining"]);
            Assert.NotNull(Last("timing"));
            Assert.NotNull(Last("funnel.ftue.2_logos"));

            // Clearing first lets Single prove that the pause sends exactly one record, a
            // user_update whose values include the map id.
            SwrveSDK.Records.Clear();
            EngineHost.SendApplicationPause(true);
            SwrveSDK.Record session = SwrveSDK.Records.Single();
            Assert.Equal("user_update", session.Kind);
            Assert.Contains(DordaTo.JAKKU_MAP, session.Payload.Values);

            // A later start: its session carries what the save kept of the level won, with the power-ups held, and the
            // first-time funnel goes on without the logos step sent on the first.
            Restart.QuitAndStartAgain();
            Boot();
            EngineHost.RunSeconds(10f);
            // Records were cleared before the pause, so a logos record here could only have come
            // from the new run.
            Assert.Null(Last("funnel.ftue.2_logos"));
            Dictionary<string, string> later = SwrveSDK.Records.First(r => r.Kind == "user_update").Payload;
            Assert.Equal("1", later["last_level"]);
            Assert.Equal("1", later["max_level_tier"]);
            Assert.Equal("1", later["overall_tier_tally"]);
            Assert.Equal("0", later["consecutive_fail_count"]);
            Assert.Equal("1", later["Droid_balance"]);
        }

        [Fact]
        public void ALevelLeftFromThePausePanelSendsItsAbandonWithTheGoalDoneSoFar()
        {
            EnterLevel(1);
            var swap = FindSwap(true, 1).Value;
            Swipe(swap.row, swap.col, swap.dir);
            // Progress is read right after the move; the abandon event must later carry this same
            // value.
            float progress = Manager.WinConditions.CalculateObjectiveProgress();
            Assert.True(progress > 0f);
            Device.Tap("PauseButton");
            EngineHost.RunSeconds(1f);
            // The exit runs once the pause panel has hidden: the question opens from there.
            Device.Tap("exitButton");
            EngineHost.RunSeconds(1f);
            Assert.NotNull(Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.QuitLevelPopup));
            Device.Tap("YesButton");
            // A move was made: leaving goes to the lose panel.
            Assert.True(EngineHost.RunUntil(() => Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.LosePopup) != null, 5f));

            Dictionary<string, string> abandon = Last("action.abandon").Payload;
            Assert.Equal("1", abandon["level_number"]);
            // The percent is the progress rounded to tenths and scaled to a whole percent: a
            // progress of 0.34 gives RoundToInt(3.4) = 3, then 30.
            Assert.Equal((Mathf.RoundToInt(progress * 10) * 10).ToString(), abandon["percent_main_goal_complete"]);
            Assert.Equal("", abandon["dinamic_diff"]);
        }

        [Fact]
        public void RemoteValuesForThisVersionChangeTheConfigurationAndAreSaved()
        {
            DordaTo dordaTo = Boot();
            Assert.True(dordaTo.configuration.settings.DynamicDifficultyEnabled);
            SwrveResourceManager resources = dordaTo.analyticsController.analyticsManager.analyticsSwerve.SDK.ResourceManager;
            // ab_old covers versions 0.1 to 0.9 and ab_new starts at 1.0. The setting stays on
            // after the first refresh and goes off after the second, which shows that only a
            // resource whose range covers the running version is applied.
            resources.UserResources["ab_old"] = new SwrveResource(new Dictionary<string, string>
            {
                { "uid", "ab_old" }, { "item_class", "value" }, { "minVersion", "0.1" }, { "maxVersion", "0.9" }, { "dynamicDifficultyEnabled", "false" },
            });
            ObnoNex.RewardsSystem.SwrveResourcesController swrve = dordaTo.externalDataController.swrveResourcesController;
            dordaTo.StartCoroutine(swrve.UpdateSwrveData());
            // UpdateSwrveData is a coroutine, so it is started on the DordaTo behaviour, and the
            // host runs frames until isDownloading turns false, for at most 10 seconds.
            Assert.True(EngineHost.RunUntil(() => !swrve.isDownloading, 10f));
            Assert.True(dordaTo.configuration.settings.DynamicDifficultyEnabled);

            resources.UserResources["ab_new"] = new SwrveResource(new Dictionary<string, string>
            {
                { "uid", "ab_new" }, { "item_class", "value" }, { "minVersion", "1.0" }, { "dynamicDifficultyEnabled", "false" },
            });
            dordaTo.StartCoroutine(swrve.UpdateSwrveData());
            Assert.True(EngineHost.RunUntil(() => !swrve.isDownloading, 10f));
            Assert.False(dordaTo.configuration.settings.DynamicDifficultyEnabled);
            Assert.True(swrve.wasSwrveUpdated);
            // Applied values must also be written to Configuration.json under the persistent JSON
            // path.
            Assert.True(File.Exists(Path.Combine(DordaTo.JSON_PERSISTENT_FULL_PATH, "Configuration.json")));
        }
    }
}
