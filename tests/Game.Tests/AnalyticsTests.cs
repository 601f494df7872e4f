using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObnoNex.AppManager;
using SwrveUnity.ResourceManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 21: AnalyticsManager and AnalyticsSwrve (records of the Swrve stand-in), remote A/B values.</summary>
    public class AnalyticsTests : LevelTest
    {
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
            PlayOut(1);
            Match3Logic.OnWinGame -= onWin;
            Dictionary<string, string> success = Last("action.success").Payload;
            Assert.Equal("1", success["level_number"]);
            Assert.True(movesAtWin > 0);
            Assert.Equal(movesAtWin.ToString(), success["moves_remaining"]);
            Assert.NotNull(Last("timing"));

            SwrveSDK.Records.Clear();
            EngineHost.SendApplicationPause(true);
            SwrveSDK.Record session = SwrveSDK.Records.Single();
            Assert.Equal("user_update", session.Kind);
            Assert.Contains(DordaTo.JAKKU_MAP, session.Payload.Values);
        }

        [Fact]
        public void ALevelEndCarriesItsResultsAndTheDynamicDifficulty()
        {
            DordaTo dordaTo = Boot();
            AnalyticsManager analytics = dordaTo.analyticsController.analyticsManager;
            analytics.GameAction_Fail(analytics.GetUserId(), "Jakku", 4, 0, 0.75f, 2, 1, "m5", 3, 0, 1, 2, "retries", 0.5f, 5);
            Dictionary<string, string> fail = Last("action.fail").Payload;
            Assert.Equal("4", fail["level_number"]);
            Assert.Equal("fail", fail["tier1"]);
            Assert.StartsWith("2|m5", fail["tier2"]);
            Assert.Equal("retries", fail["dinamic_diff"]);
            Assert.Equal("5", fail["extra_moves"]);
        }

        [Fact]
        public void RemoteValuesForThisVersionChangeTheConfigurationAndAreSaved()
        {
            DordaTo dordaTo = Boot();
            Assert.False(dordaTo.configuration.settings.DynamicDifficultyEnabled);
            SwrveResourceManager resources = dordaTo.analyticsController.analyticsManager.analyticsSwerve.SDK.ResourceManager;
            resources.UserResources["ab_old"] = new SwrveResource(new Dictionary<string, string>
            {
                { "uid", "ab_old" }, { "item_class", "value" }, { "minVersion", "0.1" }, { "maxVersion", "0.9" }, { "dynamicDifficultyEnabled", "true" },
            });
            ObnoNex.RewardsSystem.SwrveResourcesController swrve = dordaTo.externalDataController.swrveResourcesController;
            dordaTo.StartCoroutine(swrve.UpdateSwrveData());
            Assert.True(EngineHost.RunUntil(() => !swrve.isDownloading, 10f));
            Assert.False(dordaTo.configuration.settings.DynamicDifficultyEnabled);

            resources.UserResources["ab_new"] = new SwrveResource(new Dictionary<string, string>
            {
                { "uid", "ab_new" }, { "item_class", "value" }, { "minVersion", "1.0" }, { "dynamicDifficultyEnabled", "true" },
            });
            dordaTo.StartCoroutine(swrve.UpdateSwrveData());
            Assert.True(EngineHost.RunUntil(() => !swrve.isDownloading, 10f));
            Assert.True(dordaTo.configuration.settings.DynamicDifficultyEnabled);
            Assert.True(swrve.wasSwrveUpdated);
            Assert.True(File.Exists(Path.Combine(DordaTo.JSON_PERSISTENT_FULL_PATH, "Configuration.json")));
        }
    }
}
