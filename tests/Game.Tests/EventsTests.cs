using System;
using System.Collections.Generic;
using Core.Json;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shipped event entered from the map's button, its pass; EventsController picks the live event by its dates;
    /// promotions and deep links.
    /// </summary>
    public class EventsTests : LevelTest
    {
        /// <summary>The event shipped with the game (events.zip, its board in outpostLevels.zip).</summary>
        private const string EVENT = "Outpost";

        /// <summary>Its floating button on the map (Promotions/Outpost_EventButton).</summary>
        private const string BUTTON = "Outpost_EventButton(Clone)";

        /// <summary>A later start's droid bay, its first memory's map, and the live event's button there.</summary>
        private static void ToEventButton()
        {
            WindowManager windows = Singleton<WindowManager>.Instance;
            Until(() => windows.IsReady && Device.Find("goButton") != null, "no droid bay");
            Device.Tap("goButton");
            Until(() => windows.IsReady && Device.Find(BUTTON) != null, "no event button on the map");
            EngineHost.RunSeconds(1f);
            Device.Tap(BUTTON);
        }

        private static bool Shows(WindowId id)
        {
            WindowManager windows = Singleton<WindowManager>.Instance;
            return windows.IsReady && windows.GetActiveWindow(id) != null;
        }

        [Fact]
        public void TheShippedEventIsEnteredFromTheMapsButton_ItsRunWonWithTheFreePass_AndLockedOnceThePassLapses()
        {
            DordaTo dordaTo = BootReturning();
            SceneManager.LoadScene(DordaTo.DROIDBAY_SCENE);
            EventsController events = dordaTo.eventsController;
            WindowManager windows = Singleton<WindowManager>.Instance;
            int gems = dordaTo.currencyController.HardCoins;
            ToEventButton();
            Until(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE && !LoadingScreen.isInstanced());
            Assert.True(events.InEvent);
            Assert.Equal(EVENT, events.CurrentEventChapterName);
            Assert.Equal(EVENT, dordaTo.memoryCard.user.GetCurrentMap());
            EventChapter chapter = events.CurrentEventChapter;
            // The first run's pass is free.
            Assert.True(chapter.IsPassValid(EVENT, UnbiasedTime.Instance.Now()));
            Assert.Equal(gems, dordaTo.currencyController.HardCoins);

            // The event map's flow shows the rules, then the first level's info under the pass's time left.
            Until(() => Shows(WindowId.EventRulesPopup));
            Device.Tap("EventRulesPopup/closeButton");
            Until(() => Shows(WindowId.EventTimeRemainingPopup));
            Device.Tap("EventTimeRemainingPopup/closeButton");
            Until(() => Shows(WindowId.EventLevelInfoPopup));
            Assert.Equal(EVENT, BlackBoard.Instance.chapterName);
            Assert.NotNull(BlackBoard.Instance.Level as EventLevel);
            // Its Play button, tapped by its label.
            Device.Tap("Play");
            Until(() => Singleton<Match3Manager>.IsInstanceValid && Manager.logic.CanPlayerMove() && !LoadingScreen.isInstanced());

            // Won, the event's own win popup shows; its Continue goes back through the droid bay to the event's map.
            PlayOut(1);
            Until(() => Shows(WindowId.WinPopup));
            Assert.IsType<EventWinPopupWindowLogic>(windows.GetActiveWindow(WindowId.WinPopup).WindowLogic);
            Device.Tap("ContinueButton");
            Until(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE && !LoadingScreen.isInstanced());
            Assert.True(events.InEvent);

            // Its one level won, the run is complete: the event starts over, a run counted, and shows its first level.
            Until(() => Shows(WindowId.EventLevelInfoPopup));
            Assert.Equal(1, dordaTo.memoryCard.eventProgression.GetEventProgression(EVENT).timesCompleted);
            Assert.Contains("MapAction: ShowEventCompleteAnimation condition TRUE. Executing action.", Crittercism.Breadcrumbs);
            // Its time left counts down, as on a first entry.
            UnityEngine.UI.Text timer = UnityEngine.Object.FindObjectOfType<TimerEventUIController>().GetComponentInChildren<UnityEngine.UI.Text>(true);
            string left = timer.text;
            EngineHost.RunSeconds(2f);
            Assert.NotEqual(left, timer.text);

            // The pass's time on, it has lapsed: left and entered again from the map, the event shows its locked popup,
            // the pass for gems.
            UnbiasedTime.Instance.timeOffset += chapter.passTime;
            Device.Tap("closeButton");
            Until(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventLevelInfoPopup) == null);
            Device.Tap("backButton");
            Until(() => SceneManager.GetActiveScene().name == DordaTo.DROIDBAY_SCENE && !LoadingScreen.isInstanced());
            Assert.False(events.InEvent);
            ToEventButton();
            // The lapsed pass's time-up popup comes first.
            Until(() => Shows(WindowId.EventPassTimeUpPopup));
            Device.Tap("EventPassTimeUpPopup/closeButton");
            Until(() => Shows(WindowId.EventLockedPopup));
            Assert.False(chapter.IsPassValid(EVENT, UnbiasedTime.Instance.Now()));
            Assert.Equal(chapter.passGemsCost.ToString(), Device.Find("gemsButton/gemsQuantity").GetComponent<UnityEngine.UI.Text>().text);
            // Without a valid pass the map hides its time left.
            Assert.False(UnityEngine.Object.FindObjectOfType<TimerEventUIController>().GetComponentInChildren<UnityEngine.UI.Text>(true).gameObject.activeInHierarchy);

            // The event-over popup, opened as the map's flow opens it (with no configuration), shows with no error.
            var errors = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error && text.Contains("Exception")) errors.Add(text); };
            Application.logMessageReceived += onLog;
            Ended += () => Application.logMessageReceived -= onLog;
            Device.Tap("EventLockedPopup/closeButton");
            windows.NavigateTo(WindowId.EventComingSoonAfterPopup);
            Until(() => Shows(WindowId.EventComingSoonAfterPopup));
            Assert.Empty(errors);
        }

        /// <summary>The buttons the events controller offers the map.</summary>
        private static Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> MapButtons(EventsController events)
        {
            var buttons = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
            bool done = false;
            events.StartCoroutine(events.PopulateMapInfo(buttons, () => done = true));
            Until(() => done);
            return buttons;
        }

        [Fact]
        public void AnEventIsLiveOnlyOnlineAndInsideItsDates()
        {
            DordaTo dordaTo = Boot();
            EventsController events = dordaTo.eventsController;
            EventChapter chapter = (EventChapter)dordaTo.gameChapters[EVENT];
            DateTimeInterval dates = chapter.dateAndLevels[0].dateTimeInterval;
            DateTime now = UnbiasedTime.Instance.Now();

            // No network: no event is offered.
            Application.internetReachability = NetworkReachability.NotReachable;
            events.GetEventData();
            Assert.NotEqual(EVENT, events.CurrentEventChapterName);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            events.GetEventData();
            Assert.Equal(EVENT, events.CurrentEventChapterName);
            Assert.Same(chapter, events.CurrentEventChapter);
            Assert.Single(MapButtons(events));

            // The clock an hour before its dates, then an hour after them: not live, no button.
            UnbiasedTime.Instance.timeOffset = dates.startDateTime.AddHours(-1) - now;
            events.GetEventData();
            Assert.NotEqual(EVENT, events.CurrentEventChapterName);

            UnbiasedTime.Instance.timeOffset = dates.endDateTime.AddHours(1) - now;
            events.GetEventData();
            Assert.NotEqual(EVENT, events.CurrentEventChapterName);
            Assert.Empty(MapButtons(events));
        }

        [Fact]
        public void BetweenAnEventsIntervalsItKeepsTheEndedIntervalsLevelsAndWaitsForTheNextOne()
        {
            // Three intervals of two days, a day apart between them: levels 1 to 5, 6 to 10, 11 to 15.
            DateTime start = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var chapter = new EventChapter();
            for (int i = 0; i < 3; i++)
            {
                chapter.dateAndLevels.Add(new DateTimeLevelInterval { dateTimeInterval = new DateTimeInterval(start.AddDays(3 * i), start.AddDays(3 * i + 2)), startLevel = 5 * i + 1, endLevel = 5 * i + 5 });
            }

            // Half a day after the first interval ended: its levels stay, the next one starts in half a day.
            DateTime gap = start.AddDays(2.5);
            Assert.Equal(new List<int> { 0, 4 }, chapter.GetCurrentLevelRangeByDate(gap));
            Assert.Equal(TimeSpan.FromDays(0.5), chapter.GetTimeUntilNextIntervalActivation(gap));
        }

        [Fact]
        public void TheShippedPromotionIsOfferedInsideItsTime()
        {
            DordaTo dordaTo = Boot();
            // The shipped welcome pack: the map's interstitial once two Jakku levels are won.
            SwrvePromotionJson welcome = dordaTo.configuration.swrvePromotionConf.GetPromotions().Find(p => p.uid == "welcome_pack");
            for (int index = 0; index < 2; index++) dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, DordaTo.CORE_MEMORY_KEY, index, 3, 1000);
            PromotionsController promotions = dordaTo.promotionsController;
            Func<bool> offered = () =>
            {
                promotions.RequestMapPromotions();
                Until(() => !promotions.isRequestingMapPromotions);
                return promotions.mapInterstitials.Count == 1;
            };
            Assert.True(offered());

            // The clock an hour before its time, then an hour after it: not offered.
            foreach (DateTime outside in new[] { DateTime.Parse(welcome.time[0]).AddHours(-1), DateTime.Parse(welcome.time[1]).AddHours(1) })
            {
                UnbiasedTime.Instance.timeOffset += outside - UnbiasedTime.Instance.Now();
                Assert.False(offered());
            }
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

        [Fact]
        public void AnEventLevelLostShowsTheEventsLosePopupAndStartsOnlyWithAValidPass()
        {
            DordaTo dordaTo = Boot();
            WindowManager windows = Singleton<WindowManager>.Instance;
            // The shipped Outpost, entered from the map's event button: its first pass is free.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            dordaTo.eventsController.GetEventData();
            SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            Until(() => Device.Find("Outpost_EventButton(Clone)") != null && windows.IsReady);
            Device.Tap("Outpost_EventButton(Clone)");
            Until(() => Shows(WindowId.EventRulesPopup) && !LoadingScreen.isInstanced());
            Device.Tap("EventRulesPopup/closeButton");
            Until(() => Shows(WindowId.EventTimeRemainingPopup));
            Device.Tap("EventTimeRemainingPopup/closeButton");
            Until(() => Shows(WindowId.EventLevelInfoPopup) && windows.GetActiveWindow(WindowId.EventTimeRemainingPopup) == null);
            Device.Tap("playButton");
            Until(() => Singleton<Match3Manager>.IsInstanceValid && Manager.logic.CanPlayerMove() && !LoadingScreen.isInstanced());

            // Left before its first move (the pause's exit, then the event's lose popup's): the life its load took comes back.
            int lives = dordaTo.healthController.GetLivesLeft();
            Device.Tap("PauseButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("exitButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("YesButton");
            Until(() => Shows(WindowId.EventLosePopup));
            Device.Tap("EventLosePopup/exitButton");
            Until(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE && Shows(WindowId.EventKeepPlayingPopup));
            Assert.Equal(lives + 1, dordaTo.healthController.GetLivesLeft());
            Device.Tap("EventKeepPlayingPopup/closeButton");
            Until(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventKeepPlayingPopup) == null);
            Device.Tap(EVENT + "/Nodes/1");
            Until(() => Shows(WindowId.EventLevelInfoPopup));
            Device.Tap("playButton");
            Until(() => Singleton<Match3Manager>.IsInstanceValid && Manager.logic.CanPlayerMove() && !LoadingScreen.isInstanced());

            // The pass runs out during the level: the pause's retry doesn't start it again, the event's lose popup says
            // so; its retry goes back to the level.
            EventChapter chapter = dordaTo.eventsController.CurrentEventChapter;
            chapter.PurchaseEventPass(EVENT, UnbiasedTime.Instance.Now().AddDays(-4));
            Board board = Board;
            Device.Tap("PauseButton");
            EngineHost.RunSeconds(1f);
            Device.Tap("retryButton");
            Until(() => Shows(WindowId.EventLosePopup));
            Device.Tap("EventLosePopup/retryButton");
            Until(() => Manager.logic.CanPlayerMove());
            Assert.Same(board, Board);

            // Lost, its retry offers moves; declined, the event's lose popup comes back, not the ordinary one.
            Manager.LoseCondition.RemainingMoves = 1;
            PlayOut(2, 3, 4, 5);
            Until(() => Shows(WindowId.EventLosePopup));
            Device.Tap("EventLosePopup/retryButton");
            Until(() => UnityEngine.Object.FindObjectOfType<ObnoNex.UI.Windows.SoftLosePanelWindowLogic>() != null && windows.IsReady);
            Device.Tap("SoftLosePopup/DeclineButton");
            Until(() => Shows(WindowId.EventLosePopup));
            Assert.Null(windows.GetActiveWindow(WindowId.LosePopup));
            Device.Tap("EventLosePopup/exitButton");
            // The pass ran out: its time-up popup says so.
            Until(() => SceneManager.GetActiveScene().name == DordaTo.EVENT_SCENE && Shows(WindowId.EventPassTimeUpPopup));
            Device.Tap("EventPassTimeUpPopup/closeButton");
            Until(() => Shows(WindowId.EventTryAgainPopup));
            Device.Tap("EventTryAgainPopup/closeButton");

            // Without a pass the event map's level doesn't start: the locked popup offers the pass again.
            Until(() => windows.IsReady && windows.GetActiveWindow(WindowId.EventTryAgainPopup) == null);
            Device.Tap(EVENT + "/Nodes/1");
            Until(() => Shows(WindowId.EventLevelInfoPopup));
            Device.Tap("playButton");
            Until(() => Shows(WindowId.EventLockedPopup));
            EngineHost.RunSeconds(5f);
            Assert.False(BlackBoard.isLoadingLevel);
            Assert.Equal(DordaTo.EVENT_SCENE, SceneManager.GetActiveScene().name);
        }
    }
}
