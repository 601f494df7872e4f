/*
 * Chooses which timed event chapter is live, makes sure its asset bundles are present, builds the
 * promotional elements shown in the droid bay and on the map, and moves the player into and out of
 * the event scene. GetEventData runs from InitComponent and again each time every bundle finishes
 * downloading. It clears earlier results, then walks the event chapters: a chapter whose bundles
 * are not ready is skipped after requesting them, one inside its teaser window is stored in
 * teasersEventChapter, and the first one inside a live interval becomes currentEventChapter and
 * eventIdToLoad, ending the scan. PopulateDroidBayInfo and PopulateMapInfo only read those
 * results, and GoToEventScene starts LoadScene, which waits on bundles and level data before
 * switching the saved map and scene.
 */
using Core.Json;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Menu.Loading;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventsController : MonoBehaviour
{

    public const string BUNDLE_PREFIX = "events/";
    public const string EVENT_MAIN_PREFAB = "event_main";
    public const string EVENT_NODE_MAP = "Event_NodeMap";
    public const string EVENT_NODE_MAP_CHECKPOINT = "Event_NodeMap_Checkpoint";
    public const string EVENT_NODE_UI = "Event_NodeUI";
    public const string EVENT_RULES_CONTENT = "EventRules_Content";
    public const string EVENT_TRYAGAIN_CONTENT = "EventTryAgain_Content";
    public const string EVENT_CHARACTER_LOCKED_CONTENT = "CharacterLocked_Content";
    public const string EVENT_CHARACTER_LEVELUP_CONTENT = "CharacterLevelUp_Content";
    public const string EVENT_LINE_RENDERER_ON = "Line_Renderer_Path_On";
    public const string EVENT_LINE_RENDERER_OFF = "Line_Renderer_Path_Off";
    public const string EVENT_COMINGSOON_IMAGE = "EventComingSoon";
    public const string EVENT_UNLOCKED_IMAGE = "EventUnlocked";

    public const string MAP_REWARD_SUFFIX = "_Map";

    public GameObject nodeMap;
    public GameObject nodeMapCheckpoint;
    public GameObject nodeUI;
    public GameObject eventRulesContent;
    public GameObject eventTryAgainContent;
    /// <summary>
    /// These two are replaced at runtime by PopulateDroidBayInfo with the prefabs of the same name
    /// loaded from the event bundle.
    /// </summary>
    public GameObject characterLockedContent;
    public GameObject characterLevelUpContent;
    public GameObject lineRendererOn;
    public GameObject lineRendererOff;
    public Sprite comingSoonImage;
    public Sprite unlockedImage;

    public Dictionary<string, GameObject> rewards = new Dictionary<string, GameObject>();

    /// <summary>
    /// Build bundle name
    /// </summary>
    public string Bundle
    {
        // Built from the chapter name in lowercase, e.g. a chapter named "Hoth" gives
        // "events/hoth".
        get
        {
            return BUNDLE_PREFIX + CurrentEventChapterName.ToLower();
        }
    }

    /// <summary>
    /// Set only by GetEventData, and left null when no event chapter is inside a live interval.
    /// </summary>
    private EventChapter currentEventChapter;
    /// <summary>
    /// Maps each teaser chapter to the window from its teaser start up to its event start. It is
    /// created in InitComponent, so GetEventData run before InitComponent would fail on the Clear
    /// call.
    /// </summary>
    private Dictionary<EventChapter, DateTimeInterval> teasersEventChapter;
    /// <summary>
    /// Holds the interval that last matched in IsInIntervalTime. Because the scan stops at the
    /// first live chapter, this is that chapter's interval.
    /// </summary>
    private DateTimeInterval currentDateTimeInterval;

    public string CurrentEventChapterName
    {
        get
        {
            // An explicit id set by GetEventData or SetEventIdToLoad takes precedence over the map
            // stored in the save.
            if (!string.IsNullOrEmpty(eventIdToLoad))
                return eventIdToLoad;
            return Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        }
    }

    public EventChapter CurrentEventChapter
    {
        get
        {
            if (currentEventChapter != null)
                return currentEventChapter;

            // Falls back to looking up the chapter by name. The `as` cast yields null when that
            // chapter is not an event.
            return LevelDataController.GetAbstractChapter(CurrentEventChapterName) as EventChapter;
        }
    }

    private string eventIdToLoad = string.Empty;
    private string promotionsBundle = "promotions/{0}";

    public bool InEvent
    {
        get
        {
            // Both conditions are needed. eventLoaded is set when LoadScene starts the event scene
            // or by EventLoadedInDevelopmentScene, and ExitEvent clears it.
            return LevelDataController.GetAbstractChapter(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap()) is EventChapter && eventLoaded;
        }
    }

    /// <summary>
    /// Set true by HandleOnFinishCollectRewardProcess, and cleared by ResetVariables and
    /// ResetEventProgressionToEventComplete.
    /// </summary>
    public bool EventCompleted { get; set; }

    /// <summary>
    /// Return the current map is event and enters date to show on album
    /// Use the values from StarwarsCasual event json to define show
    /// Ej: albumPlayButtonPlanetName: "MusteFarm2" albumPlayButtonMinLevel: "1" 
    /// The album play button of the planet musteFarm2 needs to be completed the 1nd level 'musteFarm2_1' to show the new event play button
    /// </summary>
    public bool IsEventActiveForAlbum
    {
        get
        {
            if (CurrentEventChapter == null)
                return false;

            string albumPlayButtonPlanetName = CurrentEventChapter.albumPlayButtonPlanetName;
            int albumPlayButtonMinLevel = CurrentEventChapter.albumPlayButtonMinLevel;

            // No planet configured means the album button is not gated by progress.
            if(string.IsNullOrEmpty(albumPlayButtonPlanetName))            
                return true;

            // The result of FarthestLevelFinished is shifted by 2. A result of 0 gives 2, which
            // passes a minimum of 1 or 2 but not 3.
            int lastLevelCompleted =
                        Singleton<DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(albumPlayButtonPlanetName, "coreMemories") + 2; //last level complete +1 = unlocked Level +1 = current

            //Has to be completed more/equal than minal level to the event
            if (lastLevelCompleted >= albumPlayButtonMinLevel)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Must run before GetEventData because it creates the teaser dictionary. The static download
    /// event is subscribed here, and OnDestroy removes the handler so the static event stops
    /// holding this destroyed component.
    /// </summary>
    public void InitComponent()
    {
        teasersEventChapter = new Dictionary<EventChapter, DateTimeInterval>();
        BundlesController.OnAllAssetBundlesDownloaded += BundlesController_OnAllAssetBundlesDownloaded;
        GetEventData();
    }

    private void OnDestroy()
    {
        BundlesController.OnAllAssetBundlesDownloaded -= BundlesController_OnAllAssetBundlesDownloaded;
    }

    public void GoToEventScene()
    {
        // Refuses only when already in an event and the map window is showing. From any other
        // window, the event scene is loaded again.
        if (InEvent && Singleton<WindowManager>.Instance.CurrentWindow.WindowId == WindowId.MapMain)
        {
            Debug.LogError("Already in event");
            return;
        }

        // Safe to repeat, because the flag in SubscribeToMissionCollectRewardProcess keeps the
        // handler from being added twice.
        SubscribeToMissionCollectRewardProcess();

        // LoadScene reads eventIdToLoad, so GetEventData or SetEventIdToLoad must have set it to
        // an existing chapter key first.
        StartCoroutine(LoadScene());
    }

    /// <summary>
    /// Lose one attempt, from Reward Screen. 
    /// </summary>
    public void ResetEventProgressionByLose() {
        // An event with a pass whose pass is no longer valid at the current unbiased time gets the
        // pass-expiry reset; every other loss returns to the last checkpoint. Both resets act on
        // the saved current map, not on eventIdToLoad.
        if (CurrentEventChapter.eventPass && !CurrentEventChapter.IsPassValid(CurrentEventChapterName, UnbiasedTime.Instance.Now()))
            ResetEventProgressionByPassExpired();
        else
            ResetEventProgressionToLastCheckpoint();        
    }

    private void ResetEventProgressionToLastCheckpoint()
    {
        Singleton<DordaTo>.Instance.memoryCard.eventProgression.ResetProgressionToLastCheckpoint(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), "coreMemories");
    }

    private void ResetEventProgressionByPassExpired()
    {
        Singleton<DordaTo>.Instance.memoryCard.eventProgression.ResetProgressionByPassExpired(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), "coreMemories");
    }

    /// <summary>
    /// Reset all proggression of the event to bgin from 0  but marked event as completed.
    /// </summary>
    public void ResetEventProgressionToEventComplete()
    {
        // Marks the event completed in the save while moving progression back to the first level,
        // then redraws the map path with false and clears EventCompleted for the next run.
        Singleton<DordaTo>.Instance.memoryCard.eventProgression.EventCompletedAndResetProgressionToFirstLevel(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), "coreMemories");
        Singleton<MapController>.Instance.pathDrawer.UpdatePathStatus(false);

        EventCompleted = false;
    }

    public void ExitEvent()
    {
        // Removing the handler and clearing its flag lets the next GoToEventScene subscribe again.
        // eventLoaded is cleared before the droid bay scene loads, so InEvent reports false from
        // here on.
        ObnoNex.Missions.MissionsManager.OnFinishCollectRewardProcess -= HandleOnFinishCollectRewardProcess;
        subscribedToCollectReward = false;
        eventLoaded = false;
        ResetVariables();
        LoadingScreen.Instance.LoadScene("2_DroidBay", ScreenOrientation.Portrait, -1, true, true);
    }

    private void ResetVariables()
    {
        EventCompleted = false;
    }

    private void BundlesController_OnAllAssetBundlesDownloaded()
    {
        // A finished download may have completed a chapter's bundle set that CheckBundles rejected
        // earlier, so the event selection is rebuilt before promotions are rechecked.
        GetEventData();
        Singleton<DordaTo>.Instance.promotionsController.RecheckPromotions();
    }

    public void GetEventData()
    {
        // All earlier results are cleared before the internet check. With no connection, no teaser
        // or live chapter is kept, and CurrentEventChapterName falls back to the saved map.
        teasersEventChapter.Clear();
        currentEventChapter = null;
        eventIdToLoad = string.Empty;
        currentDateTimeInterval = null;

        if (!CheckInternet())
            return;
     
        // The chapters are scanned in key order, and the first live chapter ends the scan, so
        // later chapters are neither checked for bundles nor stored as teasers.
        string[] keys = Singleton<DordaTo>.Instance.gameChapters.Keys.ToArray();

        for (int i = 0, count = keys.Length; i < count; i++)
        {            
            if(Singleton<DordaTo>.Instance.gameChapters[keys[i]] is EventChapter)
            {
                //We refresh the name of the event with the correct key in the eventJson
                (Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter).name = keys[i];

                // CheckBundles may start a download and return false. That chapter is then
                // reconsidered when OnAllAssetBundlesDownloaded fires and calls GetEventData
                // again.
                if (CheckBundles(Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter, keys[i]))
                {
                    // CheckTeaser records the chapter in teasersEventChapter as a side effect. A
                    // chapter in its teaser window is not checked for a live interval in the same
                    // pass.
                    if (!CheckTeaser(Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter))
                    {
                        if (CheckEvent(Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter))
                        {
                            if(teasersEventChapter.ContainsKey(Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter))
                            {
                                teasersEventChapter.Remove(Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter);
                            }

                            currentEventChapter = Singleton<DordaTo>.Instance.gameChapters[keys[i]] as EventChapter;
                            //Used for restries of game duration and psace collect.
                            currentEventChapter.SetCurrentConfiguration(UnbiasedTime.Instance.Now());

                            // Recording the key here makes CurrentEventChapterName and LoadScene
                            // target this chapter rather than the saved map.
                            eventIdToLoad = keys[i];
                            break;
                        }
                    }
                }
            }
        }
    }

    public void SetEventIdToLoad(string newEventIdToLoad)
    {
        eventIdToLoad = newEventIdToLoad;
    }

    private bool CheckBundles(EventChapter eventChapter, string eventName)
    {
        // A per-event PlayerPrefs key remembers the last seen variation. If it holds the default 0
        // and the chapter's variation is 2, it is set to 2 and every bundle is requested,
        // returning false even if the old files exist. The next call then finds a match and checks
        // each bundle.
        var activeEventKey = eventName + "_Event_Variation";
        if (PlayerPrefs.GetInt(activeEventKey, 0) != eventChapter.variation)
        {
            PlayerPrefs.SetInt(activeEventKey, eventChapter.variation);
            PlayerPrefs.Save();
            Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadBundles(eventChapter.bundles.ToArray());
            return false;
        }

        // Any single missing bundle triggers a request for the chapter's whole bundle list.
        for (int i = 0, count=eventChapter.bundles.Count; i < count; i++)
        {
            if(!Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(eventChapter.bundles[i]))
            {
                Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadBundles(eventChapter.bundles.ToArray());
                return false;
            }
        }

        PlayerPrefs.SetInt(activeEventKey, eventChapter.variation);
        PlayerPrefs.Save();

        return true;
    }

    private bool CheckTeaser(EventChapter eventChapter)
    {
        if (CheckTeaserIntervalTime(eventChapter))
        {
            return true;
        }
        return false;
    }

    private bool HasTimeToShowPassed(EventChapter eventChapter, bool isTeaser)
    {
        // Last-shown info is keyed by the lowercase chapter name, with "_teaser" appended for
        // teasers. A missing record counts as never shown, which is the else branch.
        ShownPromotionInfo lastTimeDateRewardShowed = Singleton<DordaTo>.Instance.memoryCard.store.GetPromotionShownInfo(eventChapter.name.ToLower() + (isTeaser?"_teaser":string.Empty));
        if (lastTimeDateRewardShowed != null)
        {
            // Shown at 10:00 with hoursToNextShowInfo of 24, this returns true only once the
            // current time is past 10:00 the next day.
            if (lastTimeDateRewardShowed.lastTimeShowed.AddHours(eventChapter.hoursToNextShowInfo) < UnbiasedTime.Instance.Now())
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    private bool CheckEvent(EventChapter eventChapter)
    {
        if (!CheckIntervalTime(eventChapter))
            return false;
        else
            return true;
    }

    /// <summary>
    /// Only NotReachable counts as offline; either carrier or local network reachability passes.
    /// </summary>
    private bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        return true;
    }

    /// <summary>
    /// For each date entry, the teaser window runs from the start minus startTeaser up to the
    /// start. For example, a 12:00 start with a 48-hour startTeaser opens the teaser two days
    /// earlier. The first matching entry is stored, and the loop stops.
    /// </summary>
    private bool CheckTeaserIntervalTime(EventChapter eventChapter)
    {
        foreach (DateTimeLevelInterval dateAndLevel in eventChapter.dateAndLevels)
        {
            DateTimeInterval trimDates = new DateTimeInterval(dateAndLevel.dateTimeInterval.startDateTime - eventChapter.startTeaser,
                                                        dateAndLevel.dateTimeInterval.startDateTime);
            if (trimDates.IsInRange(UnbiasedTime.Instance.Now()))
            {
                teasersEventChapter.Add(eventChapter, trimDates);
                return true;
            }
        }
        return false;
    }

    private bool CheckIntervalTime(EventChapter eventChapter)
    {
        bool isInInterval = false;
        // A chapter is live if any one of its date entries contains the current time.
        for(int i = 0, count = eventChapter.dateAndLevels.Count; i<count; i++)
        {
            if (IsInIntervalTime(eventChapter.dateAndLevels[i].dateTimeInterval))
            {
                isInInterval = true;
                break;
            }
        }

        if(!isInInterval)
            return false;
            
        return true;
    }

    private bool IsInIntervalTime(DateTimeInterval timeInterval)
    {
        DateTime startDateTime = timeInterval.startDateTime;
        DateTime endDateTime = timeInterval.endDateTime;

        DateTime currentDateTime = UnbiasedTime.Instance.Now();

        // The comparisons are strict, so the exact start or end instant counts as outside. A match
        // also stores the interval in currentDateTimeInterval, which the populate methods later
        // use for the promotion dates.
        if (currentDateTime > startDateTime && currentDateTime < endDateTime)
        {
            currentDateTimeInterval = timeInterval;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The caller supplies the two dictionaries to fill. The two content prefabs are loaded first,
    /// one after the other. Then the droid bay elements of every teaser chapter are loaded,
    /// followed by those of the live chapter, each awaited in turn, and the callback runs only at
    /// the end.
    /// </summary>
    public IEnumerator PopulateDroidBayInfo(Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> droidBayInterstitial, 
                                            Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> droidBayBottomBanner, 
                                            Action callback)
    {

        yield return StartCoroutine(Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(Bundle, EventsController.EVENT_CHARACTER_LOCKED_CONTENT, go =>
            {
                if (go != null)
                {
                    // This writes through the DordaTo singleton's eventsController rather than
                    // through this instance directly.
                    Singleton<DordaTo>.Instance.eventsController.characterLockedContent = go;
                }
                else
                {
                    Debug.LogError("CharacterLocked_Content is null");
                }
            }));

        yield return StartCoroutine(Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(Bundle, EventsController.EVENT_CHARACTER_LEVELUP_CONTENT, go =>
        {
            if (go != null)
            {
                Singleton<DordaTo>.Instance.eventsController.characterLevelUpContent = go;
            }
            else
            {
                Debug.LogError("CharacterLevelUp_Content is null");
            }
        }));

        foreach (KeyValuePair<EventChapter, DateTimeInterval> teaserEventChapter in teasersEventChapter)
        {
            yield return StartCoroutine(GetDroidBayElements(droidBayInterstitial, droidBayBottomBanner, teaserEventChapter.Key, teaserEventChapter.Value, true));
        }

        if (currentEventChapter != null)
        {
            yield return StartCoroutine(GetDroidBayElements(droidBayInterstitial, droidBayBottomBanner, currentEventChapter, currentDateTimeInterval));
        }

        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator GetDroidBayElements(Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> droidBayInterstitial, Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> droidBayBottomBanner, EventChapter eventChapter, DateTimeInterval datetimeInterval, bool isTeaser = false)
    {
        // Promotion bundles are named with promotionsBundle, e.g. "promotions/hoth" for a chapter
        // named "Hoth".
        bool isInterstitial = false;
        bool isCorrect = false;
        bool canContinue = true;

        List<DroidBayElement> localDroidBayElements;
        if (isTeaser)
        {
            localDroidBayElements = eventChapter.droidBayTeaserElements;
        }
        else
        {
            localDroidBayElements = eventChapter.droidBayElements;
        }

        for (int i = 0, count = localDroidBayElements.Count; i < count; i++)
        {
            if (localDroidBayElements[i].element == DroidBayElementType.Interstitial)
            {
                isInterstitial = true;
            }
            else
            {
                isInterstitial = false;
            }

            // Interstitials are skipped while their show cooldown has not passed. Bottom banners
            // ignore the cooldown.
            if(isInterstitial && !HasTimeToShowPassed(eventChapter, isTeaser))
            {
                continue;
            }

            isCorrect = false;
            // An element qualifies if it has no level activation, or if it has one and HasToShow
            // returns true.
            if (localDroidBayElements[i].hasLevelActivation && localDroidBayElements[i].HasToShow())
            {
                isCorrect = true;
            }
            else if (!localDroidBayElements[i].hasLevelActivation)
            {
                isCorrect = true;
            }

            if (isCorrect)
            {
                // canContinue works as a latch. It is cleared before the async request and set in
                // the callback whether or not the asset arrived, so the loop below yields frame by
                // frame until the request answers and elements load strictly one at a time.
                canContinue = false;

                Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<GameObject>(string.Format(promotionsBundle, eventChapter.name.ToLower()), localDroidBayElements[i].prefab, (GameObject go) =>
                {
                    if (go != null)
                    {
                        // The key carries the teaser-suffixed name and the interval dates; the
                        // dictionary passed in decides which collection receives the prefab.
                        InterstitialPopupConfigurator.InfoPromotionData infoAux = new InterstitialPopupConfigurator.InfoPromotionData(eventChapter.name.ToLower() + (isTeaser ? "_teaser" : string.Empty), datetimeInterval.startDateTime, datetimeInterval.endDateTime);
                        if (isInterstitial)
                        {
                            droidBayInterstitial.Add(infoAux, go);
                        }
                        else
                        {
                            droidBayBottomBanner.Add(infoAux, go);
                        }
                    }
                    canContinue = true;
                });

                while (!canContinue)
                {
                    yield return null;
                }
            }
        }
    }

    public IEnumerator PopulateMapInfo(Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> mapButtons, Action callback)
    {
        foreach (KeyValuePair<EventChapter, DateTimeInterval> teaserEventChapter in teasersEventChapter)
        {
            yield return StartCoroutine(GetMapElements(mapButtons, teaserEventChapter.Key, teaserEventChapter.Value, true));
        }

        if (currentEventChapter != null)
        {
            yield return StartCoroutine(GetMapElements(mapButtons, currentEventChapter, currentDateTimeInterval));
        }

        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator GetMapElements(Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> mapButtons, EventChapter eventChapter, DateTimeInterval datetimeInterval, bool isTeaser = false)
    {
        bool isInterstitial = false;
        bool isCorrect = false;
        bool canContinue = true;

        List<MapElement> localmapElements;
        if (isTeaser)
        {
            localmapElements = eventChapter.mapTeaserElements;
        }
        else
        {
            localmapElements = eventChapter.mapElements;
        }

        // A chapter without map elements is treated as having none rather than failing.
        if (localmapElements == null)
            localmapElements = new List<MapElement>();

        for (int i = 0, count = localmapElements.Count; i < count; i++)
        {
            if (localmapElements[i].element == MapElementType.Interstitial)
            {
                isInterstitial = true;
            }
            else
            {
                isInterstitial = false;
            }

            // Interstitial map elements are always skipped here; only non-interstitial map buttons
            // are produced.
            if (isInterstitial)
            {
                continue;
            }

            isCorrect = false;
            if (localmapElements[i].hasLevelActivation && localmapElements[i].HasToShow())
            {
                isCorrect = true;
            }
            else if (!localmapElements[i].hasLevelActivation)
            {
                isCorrect = true;
            }

            // A bundle the configuration excludes ships its map element in Resources.
            if (isCorrect && Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(string.Format(promotionsBundle, eventChapter.name.ToLower())))
            {
                // Resources.Load is synchronous, so this branch needs no wait latch. A prefab that
                // is not found is simply skipped.
                GameObject go = Resources.Load<GameObject>(localmapElements[i].prefab);
                if (go != null)
                {
                    mapButtons.Add(new InterstitialPopupConfigurator.InfoPromotionData(eventChapter.name.ToLower() + (isTeaser ? "_teaser" : string.Empty), datetimeInterval.startDateTime, datetimeInterval.endDateTime), go);
                }
            }
            else if (isCorrect)
            {
                // Same one-at-a-time latch as in GetDroidBayElements: the callback always releases
                // the wait, even when the asset is null.
                canContinue = false;

                Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<GameObject>(string.Format(promotionsBundle, eventChapter.name.ToLower()), localmapElements[i].prefab, (GameObject go) =>
                {
                    if (go != null)
                    {
                        InterstitialPopupConfigurator.InfoPromotionData infoAux = new InterstitialPopupConfigurator.InfoPromotionData(eventChapter.name.ToLower() + (isTeaser ? "_teaser" : string.Empty), datetimeInterval.startDateTime, datetimeInterval.endDateTime);
                        if (!isInterstitial)
                        {
                            mapButtons.Add(infoAux, go);
                        }
                    }
                    canContinue = true;
                });

                while (!canContinue)
                {
                    yield return null;
                }
            }
        }
    }

    private IEnumerator LoadScene()
    {
        EventChapter eventChapter = Singleton<DordaTo>.Instance.gameChapters[eventIdToLoad] as EventChapter;

        bool needDownload = false;
        List<string> bundlesToDownload = new List<string>();
        // Only the bundles not yet downloaded are requested, but the polling below checks the full
        // list.
        for (int i = 0; i < eventChapter.bundles.Count; i++)
        {
            if (!Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(eventChapter.bundles[i]))
            {
                needDownload = true;
                bundlesToDownload.Add(eventChapter.bundles[i]);
            }
        }

        if (needDownload)
        {
            // Polls every 2 seconds. The loop ends only once every bundle of the chapter reports
            // as downloaded.
            WaitForSeconds wfs = new WaitForSeconds(2.0f);
            Singleton<DordaTo>.Instance.externalDataController.bundlesController.LoadBundles(bundlesToDownload.ToArray());

            while (needDownload)
            {
                yield return wfs;
                needDownload = false;
                for (int i = 0; i < eventChapter.bundles.Count; i++)
                {
                    if (!Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(eventChapter.bundles[i]))
                    {
                        needDownload = true;
                        break;
                    }
                }
            }
        }

        //Bundles de niveles
        Singleton<DordaTo>.Instance.externalDataController.bundlesController.CheckAndDownloadChapterLevels(eventIdToLoad, (bool areDownloaded) =>
        {
            // On success, a progression is created and saved if none exists. The saved current map
            // is then switched to the event, so InEvent and CurrentEventChapterName follow it. The
            // loading image and atlas are updated, and the scene load starts only after the map
            // sounds have reloaded.
            if (areDownloaded)
            {
                if (!Singleton<DordaTo>.Instance.memoryCard.eventProgression.ExistProgression(eventIdToLoad, "coreMemories"))
                {
                    Singleton<DordaTo>.Instance.memoryCard.eventProgression.AddProgression(eventIdToLoad, "coreMemories");
                    Singleton<DordaTo>.Instance.SaveGame(false, null);
                }

                Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(eventIdToLoad);

                Singleton<DordaTo>.Instance.UpdateLoadingImageBackgroud(false);

                Singleton<DordaTo>.Instance.UpdateAtlas();

                //Se envia a Reload de sonido del evento correspondiente
                ReloadSoundAssets(MasterSoundManager.SoundLocationType.MAP, () =>
                {
                    // The scene load starts before eventLoaded is set. After that, EventCompleted
                    // is cleared and the music switches to the chapter's musicKey.
                    LoadingScreen.Instance.LoadScene("4_Event", ScreenOrientation.Portrait, -1, true, false);
                    eventLoaded = true;
                    ResetVariables();

                    string eventMusicKey = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.musicKey;
                    AudioEventsBroadcaster.SendMusicEvent(eventMusicKey, MasterSoundManager.EventOption.SWITCH, null);
                });
            }
            else
            {
                // On failure this only logs: the saved map, progression and scene stay unchanged.
                Debug.LogError("No hay level a descargar");
            }
        });
    }

    #region PROCESO DE COLECCION

    /// <summary>
    /// Guards against adding the reward handler twice. ExitEvent resets it when it removes the
    /// handler.
    /// </summary>
    bool subscribedToCollectReward = false;

    private void HandleOnFinishCollectRewardProcess(string characterName)
    {
        // Any finished collect process marks the event completed; the character name is not looked
        // at.
        EventCompleted = true;
    }

    public void SubscribeToMissionCollectRewardProcess()
    {
        if (!subscribedToCollectReward)
        {
            ObnoNex.Missions.MissionsManager.OnFinishCollectRewardProcess += HandleOnFinishCollectRewardProcess;
            subscribedToCollectReward = true;
        }
    }

    #endregion

    bool eventHasBeenLoaded = false;
    /// <summary>
    /// The flag behind InEvent.
    /// </summary>
    bool eventLoaded = false;

    public void EventLoadedInDevelopmentScene()
    {
        // Lets a scene opened without LoadScene count as being in the event.
        eventLoaded = true;
    }

    public void ReloadSoundAssets(MasterSoundManager.SoundLocationType location, Action OnReloaded = null)
    {
        // GAME selects the chapter's game sound list; every other location selects the map list.
        // This needs a non-null CurrentEventChapter.
        var notNeedResourceObjects = location.Equals(MasterSoundManager.SoundLocationType.GAME) ? CurrentEventChapter.sfxGame : CurrentEventChapter.sfxMap;
        // With no sounds to reload, OnReloaded runs immediately so callers such as LoadScene still
        // continue.
        if (notNeedResourceObjects != null && notNeedResourceObjects.Count > 0)
            Singleton<MasterSoundManager>.Instance.ForceReloadSoundAssets(notNeedResourceObjects, OnReloaded);
        else if (OnReloaded != null)
            OnReloaded();
    }
}
