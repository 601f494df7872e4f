using System;
using System.Collections.Generic;
using System.IO;
using Core.Json;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using SaveGame.Slots;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 17: EventsController picks the live event chapter by its dates; the event pass and its resets.</summary>
    public class EventsTests : LevelTest
    {
        /// <summary>The event shipped with the game (its levels in Json/Events).</summary>
        private const string EVENT = "Outpost";

        /// <summary>The plainest event chapter: no bundles, one period of dates.</summary>
        private static EventChapter AddEvent(DordaTo dordaTo, DateTime start, DateTime end)
        {
            EventChapter chapter = new EventChapter();
            chapter.startTeaser = TimeSpan.FromHours(2);
            DateTimeLevelInterval period = new DateTimeLevelInterval();
            period.dateTimeInterval = new DateTimeInterval(start, end);
            period.startLevel = 1;
            period.endLevel = 10;
            period.variation = 0;
            period.levelsSet = "Default";
            chapter.dateAndLevels.Add(period);
            dordaTo.gameChapters[EVENT] = chapter;
            return chapter;
        }

        [Fact]
        public void ALiveEventIsEnteredOnItsMap()
        {
            DordaTo dordaTo = Boot();
            // The droid bay brought the window manager up before its event button was tapped.
            if (!Singleton<WindowManager>.Instance.Initialized) Singleton<WindowManager>.Instance.Init(WindowId.Empty);
            DateTime now = UnbiasedTime.Instance.Now();
            EventChapter chapter = AddEvent(dordaTo, now.AddDays(-1), now.AddDays(1));
            // Its levels' boards came down with an earlier connection, in this variation of the event; its art bundles
            // can't be had here.
            PlayerPrefs.SetInt(EVENT + "_levelsJson", 1);
            PlayerPrefs.SetInt(EVENT + "_Event_Variation", 0);
            Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + EVENT);
            File.Copy(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku/Jakku_01.json", DordaTo.LEVELS_PERSISTENT_FULL_PATH + EVENT + "/Outpost_01.json", true);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            EventsController events = dordaTo.eventsController;
            events.GetEventData();
            Assert.False(events.InEvent);

            events.GoToEventScene();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE, 30f));
            EngineHost.RunSeconds(2f);
            Assert.True(events.InEvent);
            Assert.Equal(EVENT, dordaTo.memoryCard.user.GetCurrentMap());
            Assert.True(dordaTo.memoryCard.eventProgression.ExistProgression(EVENT, "coreMemories"));
            Assert.Equal(WindowId.MapMain, Singleton<WindowManager>.Instance.CurrentWindow.WindowId);

            // The event map's flow ends the loading screen and shows the rules, whose close opens the first level's info.
            Assert.True(EngineHost.RunUntil(() => !LoadingScreen.isInstanced(), 30f));
            Assert.True(EngineHost.RunUntil(() => Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.EventRulesPopup) != null, 10f));
            Device.Tap("EventRulesPopup/closeButton");
            Assert.True(EngineHost.RunUntil(() => Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.EventLevelInfoPopup) != null, 10f));
            Assert.Equal(EVENT, BlackBoard.Instance.chapterName);
            Assert.NotNull(BlackBoard.Instance.Level as EventLevel);

            // Closed, back leaves the event for the droid bay.
            WindowManager windows = Singleton<WindowManager>.Instance;
            EngineHost.RunUntil(() => windows.IsReady, 10f);
            Device.Tap("closeButton");
            Assert.True(EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventLevelInfoPopup) == null, 10f));
            Device.Tap("backButton");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.DROIDBAY_SCENE && !LoadingScreen.isInstanced(), 60f));
            Assert.False(events.InEvent);

            // Entered again, its first level is played from the event map.
            events.GoToEventScene();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE && !LoadingScreen.isInstanced(), 30f));
            EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventRulesPopup) != null, 10f);
            Device.Tap("EventRulesPopup/closeButton");
            EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventLevelInfoPopup) != null, 10f);
            Device.Tap("playButton");
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic.CanPlayerMove(), 60f));

            // Won, the event's own win popup shows; its Continue goes back through the droid bay to the event's map.
            PlayOut(1);
            Assert.True(EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.WinPopup) != null, 60f));
            Assert.IsType<EventWinPopupWindowLogic>(windows.GetActiveWindow(WindowId.WinPopup).WindowLogic);
            Device.Tap("ContinueButton");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE && !LoadingScreen.isInstanced(), 60f));
            Assert.True(events.InEvent);

            // Its last node won, the run is complete: the event starts over, a run counted, and shows its first level.
            Assert.True(EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventLevelInfoPopup) != null, 10f));
            Assert.Equal(1, dordaTo.memoryCard.eventProgression.GetEventProgression(EVENT).timesCompleted);
            // Its time left counts down, as on a first entry.
            UnityEngine.UI.Text timer = UnityEngine.Object.FindObjectOfType<TimerEventUIController>().GetComponentInChildren<UnityEngine.UI.Text>(true);
            string left = timer.text;
            EngineHost.RunSeconds(2f);
            Assert.NotEqual(left, timer.text);

            // An event with a pass: after a completed run the pass is bought; entered again, the locked popup shows its prices.
            chapter.eventPass = true;
            Device.Tap("closeButton");
            EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventLevelInfoPopup) == null, 10f);
            Device.Tap("backButton");
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == DordaTo.DROIDBAY_SCENE && !LoadingScreen.isInstanced(), 60f));
            events.GoToEventScene();
            Assert.True(EngineHost.RunUntil(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventLockedPopup) != null, 60f));
            Assert.Equal(chapter.passGemsCost.ToString(), Device.Find("gemsButton/gemsQuantity").GetComponent<UnityEngine.UI.Text>().text);
            // Without a valid pass the map hides its time left.
            Assert.False(UnityEngine.Object.FindObjectOfType<TimerEventUIController>().GetComponentInChildren<UnityEngine.UI.Text>(true).gameObject.activeInHierarchy);
        }

        /// <summary>The buttons the events controller offers the map.</summary>
        private static Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> MapButtons(EventsController events)
        {
            var buttons = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
            bool done = false;
            events.StartCoroutine(events.PopulateMapInfo(buttons, () => done = true));
            Assert.True(EngineHost.RunUntil(() => done, 5f));
            return buttons;
        }

        [Fact]
        public void AnEventIsLiveOnlyOnlineAndInsideItsDates()
        {
            DordaTo dordaTo = Boot();
            DateTime now = UnbiasedTime.Instance.Now();
            EventChapter chapter = AddEvent(dordaTo, now.AddDays(-1), now.AddDays(1));
            EventsController events = dordaTo.eventsController;
            // The chapter's variation is the one already loaded: its bundles are not asked for again.
            PlayerPrefs.SetInt(EVENT + "_Event_Variation", chapter.variation);

            // No network: no event is offered.
            Application.internetReachability = NetworkReachability.NotReachable;
            events.GetEventData();
            Assert.NotEqual(EVENT, events.CurrentEventChapterName);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            events.GetEventData();
            Assert.Equal(EVENT, events.CurrentEventChapterName);
            Assert.Same(chapter, events.CurrentEventChapter);
            // The live event's floating map button (shipped in Resources) is offered to the map.
            chapter.mapElements.Add(new MapElement { element = PromotionsController.MapElementsType.mapFloatingButton, prefab = "Promotions/Outpost_EventButton" });
            Assert.Single(MapButtons(events));

            // Starting in an hour: only its teaser time.
            chapter.dateAndLevels[0].dateTimeInterval = new DateTimeInterval(now.AddHours(1), now.AddDays(1));
            events.GetEventData();
            Assert.NotEqual(EVENT, events.CurrentEventChapterName);

            // Over.
            chapter.dateAndLevels[0].dateTimeInterval = new DateTimeInterval(now.AddDays(-2), now.AddDays(-1));
            events.GetEventData();
            Assert.NotEqual(EVENT, events.CurrentEventChapterName);
            Assert.Empty(MapButtons(events));
        }

        [Fact]
        public void ALostTryWithAnExpiredPassStartsTheEventOver()
        {
            DordaTo dordaTo = Boot();
            DateTime now = UnbiasedTime.Instance.Now();
            EventChapter chapter = AddEvent(dordaTo, now.AddDays(-1), now.AddDays(1));
            chapter.eventPass = true;
            chapter.passTime = TimeSpan.FromHours(12);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            dordaTo.eventsController.GetEventData();
            dordaTo.memoryCard.user.SetCurrentMap(EVENT);

            dordaTo.memoryCard.eventProgression.AddProgression(EVENT, "coreMemories");
            EventProgressionSlot progression = dordaTo.memoryCard.eventProgression.GetEventProgression(EVENT);
            progression.farthestLevelFinished = 5;
            progression.timesCompleted = 1;
            // Its first level is a checkpoint: a lost try with a valid pass would only go back to it.
            var levels = (Dictionary<string, object>[])((Dictionary<string, object>)((Dictionary<string, object>)((Dictionary<string, object>)dordaTo.gameLevels)["chapter"])[EVENT])["coreMemories"];
            levels[0]["isCheckpoint"] = true;
            Assert.True(chapter.HasToPurchasePass(EVENT));

            chapter.PurchaseEventPass(EVENT, now);
            Assert.True(chapter.IsPassValid(EVENT, now.AddHours(11)));
            Assert.False(chapter.IsPassValid(EVENT, now.AddHours(13)));

            // Bought a day ago: expired.
            chapter.PurchaseEventPass(EVENT, now.AddDays(-1));
            dordaTo.eventsController.ResetEventProgressionByLose();
            Assert.Equal(-1, progression.farthestLevelFinished);
            Assert.Equal(1, progression.timesCompleted);
        }
        [Fact]
        public void APromotionForThisDeviceIsOfferedInsideItsTime()
        {
            DordaTo dordaTo = Boot();
            DateTime now = UnbiasedTime.Instance.Now();
            Func<string, int, SwrvePromotionJson> promotion = (uid, days) => new SwrvePromotionJson
            {
                uid = uid,
                bundle = "promotions/" + uid,
                time = new[] { now.AddDays(days - 2).ToString("s"), now.AddDays(days + 2).ToString("s") },
                devicesConfig = new[] { new StoreDeviceConfig { deviceId = dordaTo.configuration.store.GetDeviceId() } },
            };
            PromotionsController promotions = dordaTo.promotionsController;
            promotions.AddPromotions(new List<SwrvePromotionJson> { promotion("old_offer", -10) });
            Assert.False(promotions.HasPromotion);

            promotions.AddPromotions(new List<SwrvePromotionJson> { promotion("spring_offer", 0) });
            Assert.True(promotions.HasPromotion);
            Assert.Equal("spring_offer", promotions.CurrentPromotion.uid);
            Assert.Equal("spring_offer", promotions.CurrentPromotionData.name);
        }

        [Fact]
        public void ACampaignsDeepLinkSendsItsEventOrOpensItsPage()
        {
            DordaTo dordaTo = Boot();
            SwrveUnity.Messaging.ISwrveCustomButtonListener deepLinks = dordaTo.analyticsController.analyticsManager.analyticsSwerve.SDK.GlobalCustomButtonListener;
            deepLinks.OnAction("swpd://campaign?event=campaign.spring&other=1");
            Assert.Contains(SwrveSDK.Records, r => r.Name == "campaign.spring");
            deepLinks.OnAction("https://example.com/news");
            Assert.Contains("https://example.com/news", Application.OpenedURLs);
        }
    }
}
