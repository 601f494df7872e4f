/*
 * Drives the droid bay screen by mirroring DroidBayFSM. Each FSM state switches on its own group
 * of objects and switches off every other group. In the bay state it also shows the selected
 * memory's name, description, lock text, completion percentage, mission badge and download state.
 * Start applies the current state and subscribes to the FSM's change event, and OnDestroy
 * unsubscribes; each change runs UpdateUI. Promotion banners are instantiated under
 * bannerTransform. Minimalist strips arrows and buttons from the first state entry and makes
 * UpdateUI return early.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine;

namespace ObnoNex.UI.Windows
{
    public class DroidBayWindow : WindowViewConfigurator
    {
        #region Inspector

        [Header("References")]
        [SerializeField] private Text droidName = null;
        [SerializeField] private Text droidDescription = null;

        [Space]
        [SerializeField] private AlbumUIController albumUiController = null;

        [SerializeField][Space]
        private GameObject[] selectorArrows = null;

        [SerializeField]
        private GameObject lockedGraphic = null;

        public Button goButton = null;

        [SerializeField]
        private GameObject commingSoon = null;

        [SerializeField]
        private Button optionsButton = null;

        [Space]
        [SerializeField]
        private TextMeshProUGUI lockedChapterInfoTextMeshPro = null;

        [SerializeField]
        private Text lockedChapterInfoTextNonRomanic = null;

        /// <summary>
        /// Localization entry formatted with a "memory_" key naming the chapter that must be
        /// completed first; see UpdateSelection.
        /// </summary>
        [SerializeField]
        private string lockedChapterInfoText = null;


        [Header("Containers")]
        [SerializeField]
        private RectTransform optionsTransform = null;

        [SerializeField]
        private RectTransform paginationTransform = null;

        [SerializeField]
        private RectTransform memoryNameTransform = null;

        [SerializeField]
        private RectTransform bannerTransform = null;

        [SerializeField]
        private RectTransform promotionButtonTransform = null;


        /// <summary>
        /// Progress bar group, shown by UpdateSelection when chapter levels still need downloading
        /// but the bundles are ready.
        /// </summary>
        [Space,Header("Progress Bar")]
        public GameObject progressBarGo;
        public Image progressBarImage;
        public TextMeshProUGUI progressBarText;

        /// <summary>
        /// This and downloadWifiText are mutually exclusive. UpdateDownloadText picks the Wi-Fi one
        /// on a carrier network.
        /// </summary>
        public Text downloadText;
        public Text downloadWifiText;
        
        /// <summary>
        /// Has effect only in the macOS or Windows editor, where it makes UpdateDownloadText behave
        /// as on a carrier network.
        /// </summary>
        public bool debugSimulate3g = false;

        [Header("Mission References")]
        [SerializeField]
        private GameObject goButtonNotificationsContent = null;

        [SerializeField]
        private TextMeshProUGUI goButtonNotificationsCountText = null;

        [SerializeField]
        private TextMeshProUGUI mapPercentageText = null;

        [SerializeField]
        private Text mapPercentageTextNonRomanic = null;

        [SerializeField]
        private Image mapPercentageBarImage = null;

        [SerializeField]
        private GameObject characterIconInfoPrefab = null;
        [SerializeField]
        private RectTransform characterIconInfoContent = null;

        [SerializeField]
        private Animator missionAnimator = null;

        #endregion

        #region PrivateMembers

        /// <summary>
        /// Icon instances that ClearCharacterIconInfo destroys and then removes from the list.
        /// </summary>
        private List<GameObject> charactersIconInfoInstances = new List<GameObject>();

        /// <summary>
        /// Every value used by the UpdateAs methods needs a matching windowStates entry, or
        /// GetWindowState throws.
        /// </summary>
        public enum WindowStateEnum
        {
            DroidBay,
            Loading,
            Planet,
            Unloading
        }

        /// <summary>
        /// One entry per screen state. Its objectsExclusive are switched on when this state is
        /// applied and off when any other state is applied.
        /// </summary>
        [System.Serializable]
        public class DroidBayWindowState
        {
            public WindowStateEnum name;
            public List<GameObject> objectsExclusive;
        }

        /// <summary>
        /// Map keys compared with the user's current map in UpdateSelection. A match hides the
        /// character icon content.
        /// </summary>
        public List<string> worldsToHideCharacterPortraits;

        public DroidBayWindowState[] windowStates;

        /// <summary>
        /// Set only by ApplyWindowState. ShowArrows reads it, so a state must be applied first.
        /// </summary>
        private DroidBayWindowState currentWindowState;
        /// <summary>
        /// Memory selected in the FSM, cached by UpdateSelection. UpdateCompletedMissions does
        /// nothing while it is null.
        /// </summary>
        private DroidMemoryData currentMemoryData;

        /// <summary>
        /// Set by Minimalist, so ShowArrows can no longer bring the arrows back.
        /// </summary>
        private bool arrowsAreLocked;

        private bool disableCharacterIcons;

        private bool disabledNow;

        public bool ShowingMissionButton
        {
            get { return showingMissionButton; }
        }

        private bool showingMissionButton;

        /// <summary>
        /// Starts above the 0.5 second interval, so UpdateBanners checks banner visibility as soon
        /// as the 0.25 second warm-up in promotionToShow has passed.
        /// </summary>
        private float promotionTimer = 2.5f;
        private float promotionToShow = 0f;

        private bool isMinimalist;
        /// <summary>
        /// Set by Minimalist. It stops ApplyWindowState from switching the options button back on.
        /// </summary>
        private bool unableOptions;

        /// <summary>
        /// Null until AddPromotionBanners first runs. It maps each promotion to the copy
        /// instantiated under bannerTransform, not to the source object.
        /// </summary>
        private Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> promotionsBannerGo = null;

        #endregion

        #region Events
        /// <summary>
        /// Both percentage texts start hidden. UpdateCompletedMissions later shows the one that
        /// matches the script type.
        /// </summary>
        private void Awake()
        {
            mapPercentageText.gameObject.SetActive(false);
            mapPercentageTextNonRomanic.gameObject.SetActive(false);
        }

        private void Start()
        {
            // Applies the current FSM state before subscribing, so the window is correct even if
            // no state change follows.
            ConfigureByDroidBayFSMState();

            // The event is reached through the type, so the handler is removed again in OnDestroy.
            // Otherwise it would keep firing for a destroyed window.
            DroidBayFSM.OnDroidBayFSMChangedState += HandleOnDroidBayFSMChangedState;
            UpdateAlbumNotification();
        }

        private void UpdateBanners()
        {
            // Time.deltaTime is summed, so this expects one call per frame. It waits 0.25 seconds
            // of warm-up, then checks visibility every 0.5 seconds while any banner exists.
            if (promotionToShow < 0.25f)
            {
                promotionToShow += Time.deltaTime;
            }
            else if (promotionsBannerGo != null && promotionsBannerGo.Count > 0)
            {
                if (promotionTimer < 0.5f)
                {
                    promotionTimer += Time.deltaTime;
                }
                else
                {
                    promotionTimer = 0f;
                    // Banners are hidden while an interstitial popup window is active. They are
                    // shown again on the first check after the popup closes.
                    if (Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup) == null)
                    {
                        bannerTransform.gameObject.SetActive(true);
                    }
                    else
                    {
                        bannerTransform.gameObject.SetActive(false);
                    }
                }
            }
        }
        private void OnDestroy()
        {
            DroidBayFSM.OnDroidBayFSMChangedState -= HandleOnDroidBayFSMChangedState;
        }

        private void HandleOnDroidBayFSMChangedState()
        {
            UpdateUI();
        }

#endregion

#region Public Methods

        public void ShowArrows()
        {
            if (arrowsAreLocked)
                return;

            // The first arrow stands for all of them. Arrows are shown only when the current state
            // lists it, so they stay hidden in states that do not own them.
            if (currentWindowState.objectsExclusive.Contains(selectorArrows[0]))
            {

                foreach (GameObject arrow in selectorArrows)
                {
                    arrow.SetActive(true);
                }
            }
        }

        public void HideArrows()
        {
            foreach (GameObject arrow in selectorArrows)
            {
                arrow.SetActive(false);
            }
        }

#endregion

#region Private Methods
        /// <summary>
        /// Linear search. If two entries share a name the first one wins, and a missing name
        /// throws.
        /// </summary>
        private DroidBayWindowState GetWindowState(WindowStateEnum _name)
        {
            for (int i = 0; i < windowStates.Length; i++)
            {
                if (windowStates[i].name == _name)
                {
                    return windowStates[i];
                }
            }
            throw new System.Exception("Window State " + _name.ToString() + " not found");
        }

        private void ApplyWindowState(DroidBayWindowState _windowState)
        {
            // Entries are compared by reference and handled in array order. An object shared with
            // a later entry ends up inactive, because the later entry switches it off afterwards.
            // An object shared with an earlier entry ends up active.
            for (int i = 0; i < windowStates.Length; i++)
            {
                if (windowStates[i] == _windowState)
                {
                    foreach (GameObject go in windowStates[i].objectsExclusive)
                    {
                        if (go != null)
                            go.SetActive(true);
                    }
                }
                else
                {
                    foreach (GameObject go in windowStates[i].objectsExclusive)
                    {
                        if (go != null)
                            go.SetActive(false);
                    }
                }
            }

            // Options and album are shown only in the DroidBay and Planet states. After
            // Minimalist, the options button is left as it is.
            bool showOtherButtons = _windowState.name == WindowStateEnum.DroidBay || _windowState.name == WindowStateEnum.Planet;
            
            if(!unableOptions)
                optionsButton.gameObject.SetActive(showOtherButtons);
            albumUiController.SetActive(showOtherButtons);

            this.currentWindowState = _windowState;
        }

        public void UpdateAsDroidBayState()
        {
            ApplyWindowState(GetWindowState(WindowStateEnum.DroidBay));
        }

        public void UpdateAsLoadingState()
        {
            ApplyWindowState(GetWindowState(WindowStateEnum.Loading));
            // Loading fires the mission animator's Exit trigger, and Unloading fires its Entry
            // trigger.
            missionAnimator.SetTrigger("Exit");
        }

        public void UpdateAsPlanetState()
        {
            ApplyWindowState(GetWindowState(WindowStateEnum.Planet));
        }

        public void UpdateAsUnloadingState()
        {
            ApplyWindowState(GetWindowState(WindowStateEnum.Unloading));
            missionAnimator.SetTrigger("Entry");
        }

        private void UpdateSelection()
        {
            // Caches the FSM's selection, so UpdateCompletedMissions, called later in UpdateUI,
            // reads the same memory.
            this.currentMemoryData = Singleton<DroidBayFSM>.Instance.CurrentMemoryData;

            bool isLocked = this.currentMemoryData.Locked;
            ChapterSettings currentChapterSettings = Singleton<DordaTo>.Instance.configuration.progression.GetChapterInfo(currentMemoryData.memoryName);
            
            bool areBundlesReady = false;

            // Bundles count as ready if the chapter is already loaded, if it has no bundle list,
            // or if none of its needed bundles must be downloaded.
            if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsChapterLoaded(currentChapterSettings.name))
            {
                //Loaded in memory
                areBundlesReady = true;
            }
            else // Not really loaded but need to check if the assets are downlaoded 
            {
                var bundlesPerChapter = Singleton<DordaTo>.Instance.configuration.assetBundles.GetBundlesPerChapter(currentChapterSettings.name);

                if (bundlesPerChapter == null)
                {
                    areBundlesReady = true;
                }
                else
                {
                    var needBundles = Singleton<DordaTo>.Instance.configuration.assetBundles.NeedDownloadPlanetAssets(currentChapterSettings.name, bundlesPerChapter.bundlesNeeded);
                    areBundlesReady = !needBundles;
                }
            }

            // The go button starts hidden on every selection. It is shown again only from the
            // download callback, once levels are present and bundles are ready.
            goButton.gameObject.SetActive(false);
            commingSoon.SetActive(currentChapterSettings.isComingSoon);

            if (!isLocked)
            {

                bool areChapterLevelsDownloaded = true;
                {
                    if (areChapterLevelsDownloaded)
                    {
                        // Only unlocked memories reach this call. In the callback, downloaded
                        // levels plus ready bundles show the go button and hide the progress bar.
                        // Missing levels with ready bundles show the progress bar and download
                        // text. Bundles that are not ready leave both as they are.
                        Singleton<DordaTo>.Instance.externalDataController.bundlesController.CheckAndDownloadChapterLevels(currentChapterSettings.name, (bool areDownloaded) =>
                        {
                            if (areDownloaded)
                            {
                                if (areBundlesReady)
                                {
                                    progressBarGo.SetActive(false);
                                    goButton.gameObject.SetActive(true);                                  
                                }
                            }
                            else
                            {
                                if (areBundlesReady)
                                {
                                    progressBarGo.SetActive(true);
                                    UpdateDownloadText();
                                }
                            }
                        });
                    }
                }
            }
            // Coming-soon chapters show no locked text even when locked. Otherwise the key names
            // the chapter to finish first; for example, "Chapter2" gives "memory_chapter2".
            if (isLocked && !currentChapterSettings.isComingSoon)
            {
                //Need to show the locked text
                var key = "memory_" + currentChapterSettings.previousChapterCompleted.ToLower();
                // Romanic scripts use the TextMeshPro label and others use the UI Text label. The
                // other label is hidden, so only one is ever visible.
                if (Singleton<DordaTo>.Instance.localization.IsRomanic)
                {
                    lockedChapterInfoTextMeshPro.gameObject.SetActive(isLocked);
                    lockedChapterInfoTextMeshPro.text = Singleton<DordaTo>.Instance.localization.GetFormattedWithParamsLocalization(lockedChapterInfoText, key, true);
                    lockedChapterInfoTextNonRomanic.gameObject.SetActive(false);
                }
                else
                {
                    lockedChapterInfoTextNonRomanic.gameObject.SetActive(isLocked);
                    lockedChapterInfoTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.GetFormattedWithParamsLocalization(lockedChapterInfoText, key, true);
                    lockedChapterInfoTextMeshPro.gameObject.SetActive(false);
                }
            }
            else
            {
                lockedChapterInfoTextNonRomanic.gameObject.SetActive(false);
                lockedChapterInfoTextMeshPro.gameObject.SetActive(false);
            }


            // The coming soon marker follows the chapter's coming soon flag.
            commingSoon.gameObject.SetActive(currentChapterSettings.isComingSoon);
            lockedGraphic.SetActive(isLocked);

            // The name comes from the memory's localization key, upper-cased, and the description
            // from its description key.
            droidName.text = Singleton<DordaTo>.Instance.localization.Get(this.currentMemoryData.memoryLocalizationKey).ToUpper();
            droidDescription.text = Singleton<DordaTo>.Instance.localization.Get(this.currentMemoryData.memoryDescription);
            // The check uses the user's current map, not the selected memory. On the first match
            // the icons are hidden and the loop stops, and nothing here shows them again.
            string currentWorldKey = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();

            foreach(string str in worldsToHideCharacterPortraits)
            {
                if(str == currentWorldKey)
                {
                    disableCharacterIcons = true;
                    disabledNow = true;
                    if (characterIconInfoContent != null)
                    {
                        characterIconInfoContent.gameObject.SetActive(false);
                    }
                    break;
                }
            }

        }

        public void UpdateDownloadText()
        {
            // On a carrier data network, or when simulating one in the editor, the Wi-Fi hint
            // replaces the plain download text.
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Simulating3G())
            {
                downloadText.gameObject.SetActive(false);
                downloadWifiText.gameObject.SetActive(true);
            }
            else
            {
                downloadText.gameObject.SetActive(true);
                downloadWifiText.gameObject.SetActive(false);
            }
        }


        private bool Simulating3G() 
        {
            return ((Application.platform == RuntimePlatform.OSXEditor) 
                    || (Application.platform == RuntimePlatform.WindowsEditor)) 
                && debugSimulate3g ;
        }

        private void ConfigureByDroidBayFSMState()
        {
            // Without a valid FSM, or with the FSM in its planet state, the window navigates to
            // MapMain instead of applying a state. An FSM in none of the four checked states
            // leaves the window unchanged.
            if (Singleton<DroidBayFSM>.IsInstanceValid)
            {
                if (Singleton<DroidBayFSM>.Instance.IsFsmInPlanetState())
                {
                    Singleton<WindowManager>.Instance.NavigateTo(WindowId.MapMain, null, NavigationActionPriority.ExecuteWhenReady);
                }
                else if (Singleton<DroidBayFSM>.Instance.IsFsmInDroidBayState())
                {
                    UpdateAsDroidBayState();
                }
                else if (Singleton<DroidBayFSM>.Instance.IsFsmInLoadingState())
                {
                    UpdateAsLoadingState();
                }
                else if (Singleton<DroidBayFSM>.Instance.IsFsmInUnloadingState())
                {
                    UpdateAsUnloadingState();
                }
            }
            else
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.MapMain, null, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        public void UpdateUI()
        {
            // A minimalist window or a missing FSM skips all updates.
            if (!Singleton<DroidBayFSM>.IsInstanceValid || isMinimalist)
                return;

            ConfigureByDroidBayFSMState();
            UpdateAlbumNotification();

            // With a MapController present, or with the FSM outside its DroidBay state, only the
            // state and album badge are refreshed. Selection, missions and download text wait for
            // the bay state.
            if (Singleton<MapController>.IsInstanceValid || !Singleton<DroidBayFSM>.Instance.IsFsmInDroidBayState())
                return;
            UpdateSelection();
            UpdateMissionsInfo();
            UpdateDownloadText();
        }

        public void EnableAlbum()
        {
            albumUiController.SetActive(true);
        }
        public void DisableAlbum()
        {
            albumUiController.SetActive(false);

        }

        /// <summary>
        /// Removes the arrows, the go button group and the memory name from the first windowStates
        /// entry, so later ApplyWindowState calls cannot reactivate them. It then hides them along
        /// with pagination and options, and blocks the arrows and options. It also stops this
        /// object's Animator. characterIconInfoContent must be assigned, because its parent is
        /// hidden directly.
        /// </summary>
        public void Minimalist()
        {
            isMinimalist = true;
            HideArrows();
            foreach (GameObject arrow in selectorArrows)
            {
                windowStates[0].objectsExclusive.Remove(arrow);
            }
            windowStates[0].objectsExclusive.Remove(goButton.transform.parent.gameObject);
            windowStates[0].objectsExclusive.Remove(memoryNameTransform.gameObject);

            arrowsAreLocked = true;
            paginationTransform.gameObject.SetActive(false);
            memoryNameTransform.gameObject.SetActive(false);
            optionsTransform.gameObject.SetActive(false);
            goButton.transform.parent.gameObject.SetActive(false);

            GetComponent<Animator>().enabled = false;
            unableOptions = true;
            characterIconInfoContent.parent.gameObject.SetActive(false);
            disableCharacterIcons = true;
        }

        #endregion

        #region PrivateMethods
        private void ConfigureGoButtonNotifications(int activeNotifications)
        {
            // A positive count shows the badge with the number, and zero or a negative count hides
            // it. Unassigned references are skipped.
            if (activeNotifications > 0)
            {

                if (this.goButtonNotificationsContent != null)
                {
                    this.goButtonNotificationsContent.SetActive(true);
                }

                if (this.goButtonNotificationsCountText != null)
                {
                    this.goButtonNotificationsCountText.text = activeNotifications.ToString();
                }

            }
            else if (this.goButtonNotificationsContent != null)
            {
                this.goButtonNotificationsContent.SetActive(false);
            }

        }


        private void UpdateMissionsInfo()
        {
	        // The percentage refreshes only while the droid bay is active, but the notification
	        // count is refreshed on every call.
	        if(this.IsDroidBayActive())
	        {
		        this.UpdateCompletedMissions();
	        }
	        
	        int currentCompletedMSsionsForMemory = Singleton<DordaTo>.Instance.missionsManager.GetCurrentCompletedMissionsCount();

	        ConfigureGoButtonNotifications(currentCompletedMSsionsForMemory);
        }

        private void UpdateCompletedMissions()
        {
            if (currentMemoryData == null)
            {
                return;
            }

            bool isLocked = this.currentMemoryData.Locked;

            if (!isLocked)
            {
                float ratio = 0L;

                // The result is used as a 0 to 1 fraction. It becomes the bar's fillAmount and is
                // multiplied by 100 for the text.
                ratio += Singleton<DroidBayFSM>.Instance.GetPercentageOfStarsArchievedForCurrentMemory();
                
                // Text is written only when both labels are assigned. The bar is handled on its
                // own.
                if (mapPercentageText != null && mapPercentageTextNonRomanic != null)
                {
                    if (Singleton<DordaTo>.Instance.localization.IsRomanic)
                    {
                        mapPercentageText.text = GetPercentageCompletedFormated(ratio);
                        mapPercentageText.gameObject.SetActive(true);
                        mapPercentageTextNonRomanic.gameObject.SetActive(false);
                    }
                    else{
                        mapPercentageTextNonRomanic.text = GetPercentageCompletedFormated(ratio);
                        mapPercentageTextNonRomanic.gameObject.SetActive(true);
                        mapPercentageText.gameObject.SetActive(false);
                    }
                }
                if (mapPercentageBarImage != null)
                {
                    mapPercentageBarImage.gameObject.SetActive(true);
                    mapPercentageBarImage.fillAmount = ratio;
                }
            }
            else
            {
                // Locked memories hide the percentage labels and the bar.
                if (mapPercentageText != null)
                {
                    mapPercentageText.gameObject.SetActive(false);
                }
                if (mapPercentageTextNonRomanic != null)
                {
                    mapPercentageTextNonRomanic.gameObject.SetActive(false);
                }
                if (mapPercentageBarImage != null)
                {
                    mapPercentageBarImage.gameObject.SetActive(false);
                }
            }

        }

        private string GetPercentageCompletedFormated(float ratio)
        {
            // Rounds to a whole percent: 0.456 becomes 45.6 and then 46, which is inserted into
            // the localized "percentage_completed" format.
            string fullPercentage = Mathf.RoundToInt(ratio * 100).ToString();
            return string.Format(Singleton<DordaTo>.Instance.localization.Get("percentage_completed"), fullPercentage);
        }

        /// <summary>
        /// With clearData left true, the icon instances are destroyed as well as hidden.
        /// </summary>
        public void HideCharacterIconsData(bool clearData = true)
        {
            if(clearData){
                ClearCharacterIconInfo();
            }
            if(characterIconInfoContent != null){
                characterIconInfoContent.gameObject.SetActive(false);
            }
        }

        private void ClearCharacterIconInfo()
        {
            if (this.charactersIconInfoInstances == null)
            {
                return;
            }

            for (int i = 0; i < this.charactersIconInfoInstances.Count; i++)
            {
                GameObject go = this.charactersIconInfoInstances[i];
                // Entries that Unity has already destroyed compare equal to null and are skipped.
                // The list is emptied afterwards either way.
                if (go == null)
                {
                    continue;
                }

                Object.DestroyImmediate(go);
            }

            this.charactersIconInfoInstances.Clear();
        }

        /// <summary>
        /// True only when the FSM exists and no MapController does. IsMapActive is true only when
        /// both exist.
        /// </summary>
        private bool IsDroidBayActive()
        {
            bool isActive = false;

            if (Singleton<DroidBayFSM>.IsInstanceValid)
            {
                if (Singleton<MapController>.IsInstanceValid)
                {
                    isActive = false;
                }
                else
                {
                    isActive = true;
                }
            }
            else
            {
                isActive = false;
            }

            return isActive;
        }

        private bool IsMapActive()
        {
            bool isActive = false;

            if (Singleton<DroidBayFSM>.IsInstanceValid)
            {
                if (Singleton<MapController>.IsInstanceValid)
                {
                    isActive = true;
                }
                else
                {
                    isActive = false;
                }
            }
            else
            {
                isActive = false;
            }

            return isActive;
        }

        public void UpdateAlbumNotification()
        {
            albumUiController.UpdateNotification();
        }

        public void AddPromotionBanners(Dictionary<InterstitialPopupConfigurator.InfoPromotionData,GameObject> _promotions)
        {
            // Created on first use. Promotions already present are skipped, so calling again with
            // the same keys adds no duplicates.
            if(promotionsBannerGo == null)
            {
                promotionsBannerGo = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject>();
            }
            foreach(KeyValuePair<InterstitialPopupConfigurator.InfoPromotionData,GameObject> kvp in _promotions)
            {
                if (!promotionsBannerGo.ContainsKey(kvp.Key))
                {
                    // The copy is parented under bannerTransform and given the source's anchored
                    // position, size and scale. The source must carry a PromotionConfigurator,
                    // which is initialised with the promotion data.
                    GameObject go = Instantiate(kvp.Value, bannerTransform);
                    (go.transform as RectTransform).anchoredPosition3D = (kvp.Value.transform as RectTransform).anchoredPosition3D;
                    (go.transform as RectTransform).sizeDelta = (kvp.Value.transform as RectTransform).sizeDelta;
                    go.transform.localScale = (kvp.Value.transform as RectTransform).localScale;

                    go.GetComponent<PromotionConfigurator>().InitComponent(kvp.Key);
                    promotionsBannerGo.Add(kvp.Key, go);
                }
            }
        }

        public void RemoveAllPromotionsBanner()
        {
            // Destroys every child of bannerTransform, tracked or not, from the last index down.
            // Destroy takes effect at the end of the frame, while the map is cleared at once.
            for (int i = bannerTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(bannerTransform.GetChild(i).gameObject);
            }
            if(promotionsBannerGo != null)
            {
                promotionsBannerGo.Clear();
            }
        }

        public void RemovePromotionBanner(InterstitialPopupConfigurator.InfoPromotionData _promotion)
        {
            // Unlike RemoveAllPromotionsBanner, this uses DestroyImmediate, so the banner is gone
            // before its key is removed. Unknown promotions are ignored.
            if (promotionsBannerGo != null && promotionsBannerGo.ContainsKey(_promotion))
            {
                DestroyImmediate(promotionsBannerGo[_promotion]);
                promotionsBannerGo.Remove(_promotion);
            }
        }

        public void GoToEvent()
        {
            Singleton<DordaTo>.Instance.eventsController.GoToEventScene();
        }
#endregion
    }
}
