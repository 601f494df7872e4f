/*
 * Configures the map's main window view: the top-bar resource counters and buttons, a text
 * motivator animation, the missions button with its completed-missions badge, character icon
 * instances, and instantiated promotion buttons. MapMainWindowLogic refreshes this view through
 * UpdateUI when the window is shown or brought to the foreground. Missions popup requests from
 * here are routed back to that window logic. Start subscribes to the missions panel close event
 * and to window manager show and hide events, and OnDestroy removes those handlers. Promotion
 * buttons play their exit animation while a character tutorial or dialogue popup is open, and
 * return when the last such popup hides.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.UI.PopUps;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    public class MapMainViewConfigurator : WindowViewConfigurator
    {
        [Space]
        [SerializeField]
        [Header("References")]
        private LivesUIController livesUiController;

        [SerializeField]
        private GemsUIController gemsUiController;

        [SerializeField]
        private MemoryShardUIController memoryShardUiController;

        [SerializeField]
        private AlbumUIController albumUiController;

        [SerializeField]
        private TimerEventUIController timerEventUiController;

        [Space]
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button optionsButton;

        [SerializeField]
        [Header("Containers")]
        private RectTransform optionsTransform;
        
        [SerializeField]
        private RectTransform bannerTransform;

        [SerializeField]
        private RectTransform promotionButtonTransform;

        #region Motivator

        /// <summary>
        /// ShowMotivator writes the same text into every entry; a null array is skipped.
        /// </summary>
        [Header("Motivator References")]
        public LocalizeNonRomanicSelector[] motivatorText;

        public Animator motivatorAnimator;

        /// <summary>
        /// Busy flag that ShowMotivator sets and only MotivatorEnded clears. While it is set,
        /// further ShowMotivator calls are refused.
        /// </summary>
        public bool isMotivatorWorking;
        /// <summary>
        /// Id of the running motivator. It is passed to OnMotivatorEnded and reset to empty
        /// afterwards.
        /// </summary>
        public string motivatorId;
        
        //event system
        public static event Action<string> OnMotivatorEnded;

        #endregion

        #region PowerUp

        [Header("PowerUp References")]
        public Transform powerUpIconTransform;

        #endregion
        
        #region Mission

        [Header("Mission References")]
        public GameObject missionsButton;

        public GameObject missionsButtonIcon;

        public Animator missionsButtonAnimator;

        [SerializeField]
        private GameObject missionsButtonNotificationsContent;

        [SerializeField]
        private TextMeshProUGUI missionsButtonNotificationsCountText;

        /// <summary>
        /// Taken from missionsButton in Start. DisableTopButtons and EnableTopButtons use it, so
        /// they depend on Start having run.
        /// </summary>
        private Button missionButton;
        /// <summary>
        /// Makes repeated ShowMissionsButton or HideMissionsButton calls do nothing. It only
        /// changes when missionsButton is assigned.
        /// </summary>
        private bool showingMissionButton;
        
        #endregion

        #region CharacterIconComponent

        [SerializeField]
        private GameObject characterIconInfoPrefab;

        [SerializeField]
        private RectTransform characterIconInfoContent;

        /// <summary>
        /// ClearCharacterIconInfo destroys every object held here and then empties the list.
        /// </summary>
        private List<GameObject> charactersIconInfoInstances = new List<GameObject>();

        #endregion

        /// <summary>
        /// Counts character tutorial and dialogue popups currently shown. For example, two popups
        /// opening bring it to 2, hiding one leaves 1 and the promotion buttons stay hidden, and
        /// hiding the other reaches 0, at which point Entry runs on them.
        /// </summary>
        private int showFloatingButtonCounter;
        /// <summary>
        /// Keyed by promotion data so that AddPromotionButton skips promotions already
        /// instantiated. It is created on the first add, so it may still be null.
        /// </summary>
        private Dictionary<InterstitialPopupConfigurator.InfoPromotionData, InfoConfigurator> promotionsButtonGo;

        public bool DisableUpdateForSoftCoinsCounter { get; set; }

        /// <summary>
        /// Refreshes and shows the event timer only while an event is active; otherwise its
        /// visibility is left as it was.
        /// </summary>
        protected internal override void StaticConfigure()
        {
            if (DordaTo.Instance.eventsController.InEvent)
            {
                timerEventUiController.UpdateCounterText();
                timerEventUiController.SetActive(true);
            }
        }

        #region Properties

        public bool ShowingMissionButton => showingMissionButton;

        #endregion

        #region Overrided Methods

        /// <summary>
        /// Every handler added here is removed in OnDestroy. One left attached to the static
        /// missions event or the window manager would keep calling into a destroyed view.
        /// </summary>
        private void Start()
        {
            missionButton = missionsButton.GetComponent<Button>();

            MissionsPopupWindowLogic.OnCloseMissionsPanel += HandleOnCloseMissionsPanel;
            WindowManager.Instance.OnWindowPreShow += WindowManager_Instance_OnWindowPreShow;
            WindowManager.Instance.OnWindowHidden += WindowManager_Instance_OnWindowHidden;
            
            UpdateAlbumNotification();
        }

        private void UpdateBanners()
        {
            
        }

        private void OnDestroy()
        {
            MissionsPopupWindowLogic.OnCloseMissionsPanel -= HandleOnCloseMissionsPanel;

            // Only unsubscribes from the window manager while its instance is valid.
            if(WindowManager.IsInstanceValid)
            {
                WindowManager.Instance.OnWindowPreShow -= WindowManager_Instance_OnWindowPreShow;
                WindowManager.Instance.OnWindowHidden -= WindowManager_Instance_OnWindowHidden;
            }
        }

        /// <summary>
        /// Re-shows the missions button each time the missions panel reports closing;
        /// ShowMissionsButton ignores this if the button is already shown.
        /// </summary>
        private void HandleOnCloseMissionsPanel()
        {
            this.ShowMissionsButton();
        }

        /// <summary>
        /// Only character tutorial and dialogue popups hide the promotion buttons; the forward flag
        /// plays no part.
        /// </summary>
        private void WindowManager_Instance_OnWindowPreShow(Window window, bool forward)
        {
            if(window.WindowId == WindowId.CharacterTutorialPopup || window.WindowId == WindowId.CharacterDialoguePopup)
            {
                HideFloatingButton(window.WindowId);
            }
        }

        /// <summary>
        /// Mirrors the pre-show handler, so each matching hide undoes one matching show in the
        /// floating-button counter.
        /// </summary>
        private void WindowManager_Instance_OnWindowHidden(Window window)
        {
            if(window.WindowId == WindowId.CharacterTutorialPopup || window.WindowId == WindowId.CharacterDialoguePopup)
            {
                ShowFloatingButton(window.WindowId);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshes the gem and life counters, the album badge and the missions badge from the
        /// missions manager's completed count.
        /// </summary>
        public void UpdateUI()
        {
            gemsUiController.UpdateGemsCounter();
            livesUiController.UpdateLivesCounter();

            UpdateAlbumNotification();
            UpdateMissionsInfo();
        }
        
        /// <summary>
        /// Covers the back, lives, shards, gems, album and options buttons, but not the missions
        /// button that DisableTopButtons and EnableTopButtons also set.
        /// </summary>
        public void InteractableTopPanelButtons(bool interactable)
        {
            backButton.interactable = interactable;
            livesUiController.SetButtonInteractable(interactable);
            memoryShardUiController.SetButtonInteractable(interactable);
            gemsUiController.SetButtonInteractable(interactable);
            albumUiController.SetButtonInteractable(interactable);
            optionsButton.interactable = interactable;
        }
        
        public void DisableBackButton()
        {
            backButton.interactable = false;
        }
        
        public void EnableBackButton()
        {
            backButton.interactable = true;
        }
        
        public void DisableGems()
        {
            gemsUiController.SetActive(false);
        }
        
        public void EnableGems()
        {
            gemsUiController.SetActive(true);
        }
        
        public void DisableLives()
        {
            livesUiController.SetActive(false);
        }
        
        public void EnableLives()
        {
            livesUiController.SetActive(true);
        }
        
        public void DisableShards()
        {
            memoryShardUiController.SetActive(false);
        }
        
        public void EnableShards()
        {
            memoryShardUiController.SetActive(true);
        }
        
        public void EnableAlbum()
        {
            albumUiController.SetActive(true);
        }
        
        public void DisableAlbum()
        {
            albumUiController.SetActive(false);
        }
        
        #region Motivator
        
        /// <summary>
        /// While a motivator is running, returns false and changes nothing. Otherwise it stores the
        /// id, sets every text, and fires the animator trigger named after the enum member:
        /// LeftToRight fires "LeftToRight". The animator's trigger names must match the enum member
        /// names.
        /// </summary>
        public bool ShowMotivator(string text, WindowMotivatorsEnum motivatorFLow, string id)
        {
            if (!isMotivatorWorking)
            {
                motivatorId = id;
                isMotivatorWorking = true;
                
                if(motivatorText != null)
                {
                    for(int i = 0; i < motivatorText.Length; i++)
                    {
                        motivatorText[i].text = text;
                    }
                }

                motivatorAnimator.SetTrigger(motivatorFLow.ToString());
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Called at the end of the motivator animation. The busy flag is reset whether or not
        /// something listens to OnMotivatorEnded.
        /// </summary>
        public void MotivatorEnded()
        {
            if(OnMotivatorEnded != null)
            {
                OnMotivatorEnded(motivatorId);
            }
            // The flag is cleared only after listeners run, so a listener that calls ShowMotivator
            // from inside the event is refused.
            isMotivatorWorking = false;
            motivatorId = string.Empty;
        }
        
        #endregion
        
        #region Missions

        /// <summary>
        /// Activates the button and sets its badge from the completed-missions count. If
        /// missionsButton is missing, nothing happens and showingMissionButton stays false.
        /// </summary>
        public void ShowMissionsButton(bool animate = false)
        {
            if(showingMissionButton)
                return;
            
            if(missionsButton == null)
                return;
            
            missionsButton.SetActive(true);
            ConfigureMissionsButton(DordaTo.Instance.missionsManager.GetCurrentCompletedMissionsCount());

            showingMissionButton = true;
        }

        /// <summary>
        /// Deactivates the button only if it is marked as shown; the badge is left untouched.
        /// </summary>
        public void HideMissionsButton(bool animate = false)
        {
            if(!showingMissionButton)
                return;
            
            if(missionsButton == null)
                return;
            
            missionsButton.SetActive(false);
            
            showingMissionButton = false;
        }

        /// <summary>
        /// A count above zero shows the badge with the number, so 3 shows "3". Zero or less hides
        /// the badge and leaves the old text in place. Each badge reference is null-checked, so
        /// both are optional.
        /// </summary>
        private void ConfigureMissionsButton(int activeNotifications)
        {
            if(activeNotifications > 0)
            {
                if(missionsButtonNotificationsContent != null)
                    missionsButtonNotificationsContent.SetActive(true);

                if(missionsButtonNotificationsCountText != null)
                    missionsButtonNotificationsCountText.text = activeNotifications.ToString();
            }
            else
            {
                if(missionsButtonNotificationsContent != null)
                    missionsButtonNotificationsContent.SetActive(false);
            }
        }
        
        private void UpdateMissionsInfo()
        {
            var numNotifications = DordaTo.Instance.missionsManager.GetCurrentCompletedMissionsCount();
            ConfigureMissionsButton(numNotifications);
        }
        
         /// <summary>
         /// Forwards to the window logic's ShowMissionsPopup. Returns quietly when no window is
         /// attached or its logic is not a MapMainWindowLogic.
         /// </summary>
         public void ShowMissionPopup(bool isDelayed = false, List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
        {
            if(Window == null)
                return;
                
            var mapMainWindow = Window.WindowLogic as MapMainWindowLogic;
            if(mapMainWindow == null)
                return;

            mapMainWindow.ShowMissionsPopup(isDelayed, missionsIdToShow, missionsIdToDisableEntryAnim);
        }

        /// <summary>
        /// Passes the flag to the window logic's CloseMissionsPopup, which does nothing if the
        /// missions popup is not showing.
        /// </summary>
        public void HideMissionPopup(bool hideMissionsButtonAfterClose = false)
        {
            (Window.WindowLogic as MapMainWindowLogic).CloseMissionsPopup(hideMissionsButtonAfterClose);
        }

        #endregion

        #region Character Icon Info

        /// <summary>
        /// Passing false hides the container but keeps the instantiated icons in the list.
        /// </summary>
        public void HideCharacterIconsData(bool clearData = true)
        {
            if(clearData)
                ClearCharacterIconInfo();

            if(characterIconInfoContent != null)
                characterIconInfoContent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Entries already destroyed compare equal to null under Unity's rules and are skipped.
        /// DestroyImmediate removes the rest in the same frame, and then the list is emptied.
        /// </summary>
        private void ClearCharacterIconInfo()
        {
            if(charactersIconInfoInstances == null)
                return;

            for(var i = 0; i < charactersIconInfoInstances.Count; i++)
            {
                var icon = charactersIconInfoInstances[i];
                if(icon == null)
                    continue;

                DestroyImmediate(icon);
            }
            charactersIconInfoInstances.Clear();
        }

        #endregion
        
        #region Buttons

        /// <summary>
        /// The sender only appears in the log. This covers the missions, back, lives, shards and
        /// gems buttons, but not album or options.
        /// </summary>
        public void DisableTopButtons(object sender)
        {
            Debug.Log("Droidbay Buttons disabled by " + sender);
            missionButton.interactable = false;
            backButton.interactable = false;
            livesUiController.SetButtonInteractable(false);
            memoryShardUiController.SetButtonInteractable(false);
            gemsUiController.SetButtonInteractable(false);
        }

        public void EnableTopButtons(object sender)
        {
            Debug.Log("Droidbay Buttons enabled by " + sender);
            missionButton.interactable = true;
            backButton.interactable = true;
            livesUiController.SetButtonInteractable(true);
            memoryShardUiController.SetButtonInteractable(true);
            gemsUiController.SetButtonInteractable(true);
        }
        
        #endregion

        public void UpdateAlbumNotification()
        {
            albumUiController.UpdateNotification();
        }
        
        /// <summary>
        /// Each new promotion's prefab is instantiated under promotionButtonTransform, and its
        /// anchored position, size and scale are copied from the prefab. Its InfoConfigurator is
        /// then initialised with the key. Keys already present are skipped, so passing the same
        /// promotions again creates no duplicates. Each prefab needs a RectTransform and an
        /// InfoConfigurator.
        /// </summary>
        public void AddPromotionButton(Dictionary<InterstitialPopupConfigurator.InfoPromotionData, GameObject> _promotions)
        {
            if(promotionsButtonGo == null)
            {
                promotionsButtonGo = new Dictionary<InterstitialPopupConfigurator.InfoPromotionData, InfoConfigurator>();
            }

            foreach(KeyValuePair<InterstitialPopupConfigurator.InfoPromotionData, GameObject> kvp in _promotions)
            {
                if(!promotionsButtonGo.ContainsKey(kvp.Key))
                {
                    GameObject p = Instantiate(kvp.Value, promotionButtonTransform);
                    (p.transform as RectTransform).anchoredPosition3D = (kvp.Value.transform as RectTransform).anchoredPosition3D;
                    (p.transform as RectTransform).sizeDelta = (kvp.Value.transform as RectTransform).sizeDelta;
                    (p.transform as RectTransform).localScale = (kvp.Value.transform as RectTransform).localScale;
                    InfoConfigurator pInfoComp = p.GetComponent<InfoConfigurator>();
                    pInfoComp.InitComponent(kvp.Key);
                    promotionsButtonGo.Add(kvp.Key, pInfoComp);
                }
            }
        }

        #region Floating Button Methods

        /// <summary>
        /// Exit runs on the promotion buttons on each matching pre-show while any buttons exist,
        /// even if they are already hidden.
        /// </summary>
        private void HideFloatingButton(WindowId windowId)
        {
            showFloatingButtonCounter++;
            if(showFloatingButtonCounter > 0 && promotionsButtonGo != null && promotionsButtonGo.Count > 0)
			{
                foreach(KeyValuePair<InterstitialPopupConfigurator.InfoPromotionData, InfoConfigurator> b in promotionsButtonGo)
                {
                    if(b.Value.animations != null)
                    {
                        b.Value.animations.Exit();
                    }
                }
            }
        }
        
        /// <summary>
        /// Clamping at zero stops an unmatched hide from driving the count negative. Otherwise
        /// later pre-shows would be needed before Entry could run again.
        /// </summary>
        private void ShowFloatingButton(WindowId windowId)
        {
            showFloatingButtonCounter--;
            if(showFloatingButtonCounter < 0)
                showFloatingButtonCounter = 0;

            if(showFloatingButtonCounter == 0 && promotionsButtonGo != null && promotionsButtonGo.Count > 0)
			{
                foreach(KeyValuePair<InterstitialPopupConfigurator.InfoPromotionData, InfoConfigurator> b in promotionsButtonGo)
                {
                    if(b.Value.animations != null)
                    {
                        b.Value.animations.Entry();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Walks the container's children from last to first and destroys every child, not only
        /// tracked buttons. Clearing the dictionary lets AddPromotionButton create the buttons
        /// again. MapMainWindowLogic calls this when its window is hidden.
        /// </summary>
        public void RemoveAllPromotionsButton()
        {
            for(int i = promotionButtonTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(promotionButtonTransform.GetChild(i).gameObject);
            }

            if(promotionsButtonGo != null)
            {
                promotionsButtonGo.Clear();
            }
        }

        /// <summary>
        /// Same action as MapMainWindowLogic.GoToEvent, exposed on the view as well.
        /// </summary>
        public void GoToEvent()
        {
            DordaTo.Instance.eventsController.GoToEventScene();
        }

        /// <summary>
        /// ShowMotivator uses these member names as animator trigger names, so renaming one breaks
        /// its animation.
        /// </summary>
        public enum WindowMotivatorsEnum
        {
            LeftToLeft,
            LeftToRight,
            RightToRight,
            RightToLeft,
            EventComplete,
            LeftToRight_LevelUp  //Player level up
        }
        #endregion
    }
}
