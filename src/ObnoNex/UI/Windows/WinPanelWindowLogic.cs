/*
 * Drives the level-won popup. Just before the window shows, it picks a normal or mission panel and
 * fills in the level number, difficulty tier, rewards, mission progress and a hard-level ribbon,
 * then spawns confetti and counts the score label up frame by frame. Double-reward handling asks
 * the ads layer for a boost. Two seconds later it plays the evaluation animation and, if the boost
 * was granted, redraws rewards with multiplied quantities. appliedPanel, set by ConfigurePanel, is
 * the shared target for label writes, and grantedDoubleReward links the reward display to the exit
 * path. Static events let other code react to the popup showing, exiting or taking a custom exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Ads;
using ObnoNex.RewardsSystem;
using ObnoNex.UI;
using ObnoNex.Utils;
using Json = Core.Json;

namespace ObnoNex.UI.Windows
{
    public class WinPanelWindowLogic : GamePanelWindowLogic
    {
        /// <summary>
        /// Raised from WindowShown after the base class has handled the show.
        /// </summary>
        public static event Action OnWinPopupShowed;

        /// <summary>
        /// Raised at the end of every Exit call, after OnWinCustom when that one fires.
        /// </summary>
        public static event Action OnWinExit;

        /// <summary>
        /// Raised from Exit only when the game is flagged for a custom exit, the case in which the
        /// delegate skips the droid-bay navigation.
        /// </summary>
        public static event Action OnWinCustom;

        /// <summary>
        /// Ids matched against WinPanelReferences.id by GetPanelReferences; the mission panel is
        /// used when the level produced collect-tile progress.
        /// </summary>
        public const string NORMAL_PANEL_ID = "NORMAL_PANEL";
        public const string MISSION_PANEL_ID = "MISSION_PANEL";

        /// <summary>
        /// Looked up by id, not by position; entries with null or empty ids are skipped, and if two
        /// entries share an id the first one wins.
        /// </summary>
        [Header("References")]
        public WinPanelReferences[] winPanels;

        /// <summary>
        /// Shown only for levels whose difficulty is at least DordaTo.HARD_DIFFICULTY; see
        /// ConfigureHardRibbon.
        /// </summary>
        public UnityEngine.GameObject hardRibbon;

        [Header("Missions References")]
        [SerializeField]
        protected UnityEngine.GameObject missionGO;
        [SerializeField]
        protected TMPro.TextMeshProUGUI missionTileAmountLabel;
        [SerializeField]
        protected UnityEngine.UI.Image missionTileIcon;
        [SerializeField]
        private UnityEngine.GameObject confetiPrefab;
        [SerializeField]
        private UnityEngine.Transform confetiPosition;

        /// <summary>
        /// When double reward is enabled, the animators play the delayed evaluation and the buttons
        /// are hidden; when it is not, the buttons are shown. All four are hidden when no boost
        /// video is ready.
        /// </summary>
        [SerializeField]
        private UnityEngine.Animator doubleRewardAnimator;
        [SerializeField]
        private UnityEngine.GameObject doubleRewardButton;
        [SerializeField]
        private UnityEngine.Animator doubleRewardAnimatorExpert;
        [SerializeField]
        private UnityEngine.GameObject doubleRewardButtonExpert;

        /// <summary>
        /// The panel chosen by ConfigurePanel; label writes go through it, and the reward and score
        /// methods return early while it is null.
        /// </summary>
        private WinPanelReferences appliedPanel;

        /// <summary>
        /// Set by ConfigurePanel and read by Initialize to decide whether ConfigureMission runs.
        /// </summary>
        private bool hasMission;

        [Header("Rewards Config")]
        [SerializeField]
        private string noRewardStringText = "winpopup_no_rewards";
        /// <summary>
        /// The value currently shown by the score count-up; it moves toward the final score each
        /// frame.
        /// </summary>
        private int auxScore;
        private bool incrementing;
        /// <summary>
        /// Result of AskForDoubleReward. It makes GetQuantity multiply rewards and is handed to
        /// AdsManager when the popup exits normally.
        /// </summary>
        private bool grantedDoubleReward;

        [SerializeField]
        protected string myCountAudioEvent = "UI_Counting";

        /// <summary>
        /// Stops the score count-up so it does not keep running on a destroyed object.
        /// </summary>
        protected void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Order matters. InitDoubleReward sets grantedDoubleReward before any reward is drawn, and
        /// ConfigurePanel sets appliedPanel and hasMission, which the later steps read. Without a
        /// matching panel the method stops early, so no score, labels, confetti, mission or ribbon
        /// are set up.
        /// </summary>
        protected void Initialize()
        {
       
            InitDoubleReward();
            ConfigurePanel();
            
            if (appliedPanel == null)
            {
                return;
            }

            // Draws unmultiplied quantities first; if a double reward was granted, the delayed
            // callback in InitDoubleReward redraws them with the multiplier.
            LoadLevelRewardInfo(true);
            StartCoroutine(IncrementScoreLabel(Match3Manager.Instance.scoreSystem.Score));
            // The shown number is LevelNumber offset by LevelNumberToStart; for example, 4 and 1
            // put "5" into the localized format.
            appliedPanel.levelCompleteLabel.text = string.Format(DordaTo.Instance.localization.Get("game_level_complete"), (BlackBoard.Instance.LevelNumber + BlackBoard.Instance.LevelNumberToStart).ToString());

            // Normal, Expert and Master map to tier keys 1 to 3; any other difficulty leaves the
            // label empty.
            string tierText = string.Empty;
            switch (BlackBoard.Instance.Difficulty)
            {
                case BlackBoard.DifficultEnum.Normal:
                    tierText = DordaTo.Instance.localization.Get("game_difficulty_tier1");
                    break;
                case BlackBoard.DifficultEnum.Expert:
                    tierText = DordaTo.Instance.localization.Get("game_difficulty_tier2");
                    break;
                case BlackBoard.DifficultEnum.Master:
                    tierText = DordaTo.Instance.localization.Get("game_difficulty_tier3");
                    break;
                default:
                    break;
            }

            appliedPanel.tierLabel.text = tierText.ToUpper();

            if(appliedPanel.noRewardText != null)
            {
                appliedPanel.noRewardText.text = DordaTo.Instance.localization.Get(noRewardStringText);
            }

            // A new confetti instance is spawned on every show.
            SpawnConfeti();

            if (hasMission)
            {
                ConfigureMission();
            }

            ConfigureHardRibbon();
        }

        /// <summary>
        /// Three cases. If no boost video is ready, both animators and both buttons are hidden. If
        /// double reward is enabled, it asks for one, shows the animators, hides the buttons, and
        /// two seconds later sets each animator's Enter flag to the outcome and fires Evaluate.
        /// Otherwise only the buttons are shown, and the animators keep their current state.
        /// Because WindowOnForeground also calls this, coming back to the window asks for a double
        /// reward anew.
        /// </summary>
        private void InitDoubleReward()
        {
            Debug.Log("InitDoubleReward");
            if (AdsManager.IsRewardsBoostVideoReady() == false)
            {
                doubleRewardAnimator.gameObject.SetActive(false);
                doubleRewardButton.gameObject.SetActive(false);
                doubleRewardAnimatorExpert.gameObject.SetActive(false);
                doubleRewardButtonExpert.gameObject.SetActive(false);
                return;
            }
            if (AdsManager.IsDoubleRewardEnabled() == true)
            {
                Debug.Log("DOUBLE REWARD ENABLED. ASK FOR ONE.");
                grantedDoubleReward = AdsManager.AskForDoubleReward();
                doubleRewardAnimator.gameObject.SetActive(true);
                doubleRewardButton.gameObject.SetActive(false);
                doubleRewardAnimatorExpert.gameObject.SetActive(true);
                doubleRewardButtonExpert.gameObject.SetActive(false);

                if (grantedDoubleReward)
                {
                    Debug.Log("GRANTED DOUBLE REWARD");
                    StarWarsUtils.Instance.DoAfterSeconds(2f, () =>
                    {
                        Debug.Log("AskForDoubleReward Enter=" + grantedDoubleReward);
                        doubleRewardAnimator.SetBool("Enter", grantedDoubleReward);
                        doubleRewardAnimatorExpert.SetBool("Enter", grantedDoubleReward);
                        doubleRewardAnimator.SetTrigger("Evaluate");
                        doubleRewardAnimatorExpert.SetTrigger("Evaluate");
                        // Only the granted branch redraws, switching the labels to multiplied
                        // amounts; without a grant the original values already shown stay as they
                        // are.
                        LoadLevelRewardInfo(false);
                    });
                }
                else
                {
                    StarWarsUtils.Instance.DoAfterSeconds(2f, () =>
                    {
                        Debug.Log("AskForDoubleReward Enter=" + grantedDoubleReward);
                        doubleRewardAnimator.SetBool("Enter", grantedDoubleReward);
                        doubleRewardAnimatorExpert.SetBool("Enter", grantedDoubleReward);
                        doubleRewardAnimator.SetTrigger("Evaluate");
                        doubleRewardAnimatorExpert.SetTrigger("Evaluate");
                    });
                }
            }
            else
            {
                doubleRewardButton.gameObject.SetActive(true);
                doubleRewardButtonExpert.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// hasMission needs at least one active collect-tile mission for the current map and level,
        /// plus a positive count of tiles collected but not yet saved. The matching panel is
        /// activated and the other deactivated. appliedPanel can end up null if winPanels has no
        /// entry with that id.
        /// </summary>
        private void ConfigurePanel()
        {
            string map = DordaTo.Instance.memoryCard.user.GetCurrentMap();
            int level = BlackBoard.Instance.LevelNumber;

            WinPanelReferences normalPanel = GetPanelReferences(NORMAL_PANEL_ID);
            WinPanelReferences missionPanel = GetPanelReferences(MISSION_PANEL_ID);

            int collectedTilesAmount = DordaTo.Instance.missionsManager.GetCurrentCollectedTilesNotSaved();
            var missions = DordaTo.Instance.missionsManager.GetActiveCollectTileMissionsForLevel(map, level, false);
            hasMission = missions != null && missions.Count > 0 && collectedTilesAmount > 0;
            
            if(hasMission)
            {
                if (normalPanel != null && normalPanel.panelGO != null)
                {
                    normalPanel.panelGO.SetActive(false);
                }
                if (missionPanel != null && missionPanel.panelGO != null)
                {
                    missionPanel.panelGO.SetActive(true);
                }
                appliedPanel = missionPanel;
            }
            else
            {
                if (normalPanel != null && normalPanel.panelGO != null)
                {
                    normalPanel.panelGO.SetActive(true);
                }
                if (missionPanel != null && missionPanel.panelGO != null)
                {
                    missionPanel.panelGO.SetActive(false);
                }
                appliedPanel = normalPanel;
            }
        }

        /// <summary>
        /// Linear scan returning the first entry whose id equals panelId, skipping null entries and
        /// empty ids; a null or empty panelId or a null array gives null.
        /// </summary>
        private WinPanelReferences GetPanelReferences(string panelId)
        {
            if (string.IsNullOrEmpty(panelId) || winPanels == null)
            {
                return null;
            }
            foreach (WinPanelReferences item in winPanels)
            {
                if (item == null || string.IsNullOrEmpty(item.id))
                {
                    continue;
                }
                if (item.id == panelId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The instance is parented under the match-3 effects pool and placed at confetiPosition in
        /// world space.
        /// </summary>
        private void SpawnConfeti()
        {
            UnityEngine.GameObject go = UnityEngine.GameObject.Instantiate(confetiPrefab);
            go.transform.SetParent(Match3Manager.Instance.fxPool);
            go.transform.position = confetiPosition.position;
        }

        /// <summary>
        /// Shows how much of the first tile type of the first active collect-tile mission was
        /// gained in this level: the current collected count minus the count recorded before it.
        /// For example, 12 before and 15 now shows "+3". A missing mission or tile entry, or a gain
        /// of zero or less, hides missionGO instead.
        /// </summary>
        private void ConfigureMission()
        {
            string map = DordaTo.Instance.memoryCard.user.GetCurrentMap();
            int level = BlackBoard.Instance.LevelNumber;
            List<Json.MissionsV2.CustomMissions.MissionCollectTiles> missions = DordaTo.Instance.missionsManager.GetActiveCollectTileMissionsForLevel(map, level, false);

            bool haveMissionActive = missions != null && missions.Count > 0;
            if (!haveMissionActive)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }
                return;
            }

            Json.MissionsV2.CustomMissions.MissionCollectTiles missionCollectTiles = missions[0];
            if (missionCollectTiles == null)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }
                return;
            }

            List<Json.MissionsV2.CustomMissions.CollectTileData> collectTileDatas = missionCollectTiles.tileTypesToCollect;
            if (collectTileDatas == null || collectTileDatas.Count == 0)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }
                return;
            }

            Json.MissionsV2.CustomMissions.CollectTileData collectTileData = collectTileDatas[0];
            if (collectTileData == null)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }
                return;
            }

            // Stays zero when no earlier progress is recorded, so the whole current count is
            // treated as gained in this level.
            int previousAmount = 0;
            List<Json.MissionsV2.CustomMissions.CollectTileData> previousCollectTiles = missionCollectTiles.GetPreviousTileTypesCollected();
            if (previousCollectTiles != null && previousCollectTiles.Count > 0)
            {
                Json.MissionsV2.CustomMissions.CollectTileData previousCollectData = previousCollectTiles[0];
                previousAmount = previousCollectData.count;
            }

            int actualCollectedAmount = 0;
            List<Json.MissionsV2.CustomMissions.CollectTileData> collectTileDataCollected = missionCollectTiles.GetTileTypesCollected();
            if (collectTileDataCollected != null && collectTileDataCollected.Count > 0)
            {
                Json.MissionsV2.CustomMissions.CollectTileData actualCollectTile = collectTileDataCollected[0];
                actualCollectedAmount = actualCollectTile.count;
            }
            int collectedInThisLevel = actualCollectedAmount - previousAmount;

            if (collectedInThisLevel <= 0)
            {
                if (missionGO != null)
                {
                    missionGO.SetActive(false);
                }
                return;
            }

            if (missionGO != null)
            {
                missionGO.SetActive(true);
            }

            if (missionTileAmountLabel != null)
            {
                missionTileAmountLabel.text = "+" + collectedInThisLevel.ToString();
            }

            if (missionTileIcon != null)
            {
                // The atlas lookup uses the tile's icon name with ".png" appended.
                missionTileIcon.sprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(collectTileData.icon + ".png");
            }
        }

        /// <summary>
        /// Each frame adds ceil(Score × deltaTime × 0.5), clamped to the final score, so the count
        /// takes about two seconds whatever its size. For example, a score of 10000 at 60 fps adds
        /// 84 per frame and ends after about 119 frames. A score of zero ends after one frame. The
        /// counting sound loops until the end; WindowPreHide stops the sound when the coroutine is
        /// cut short.
        /// </summary>
        private System.Collections.IEnumerator IncrementScoreLabel(int score)
        {
            this.incrementing = true;
            SWGame.Instance.UI.audioLibrary.StartRepetitiveSound(myCountAudioEvent);
            while (this.incrementing)
            {
                this.SetScoreLabel(this.auxScore);
                yield return null;
                // CeilToInt keeps each step at 1 or more whenever the score and deltaTime are
                // positive.
                this.auxScore = UnityEngine.Mathf.Clamp(this.auxScore + UnityEngine.Mathf.CeilToInt((float)Match3Manager.Instance.scoreSystem.Score * UnityEngine.Time.deltaTime * 0.5f), 0, Match3Manager.Instance.scoreSystem.Score);
                if (this.auxScore >= Match3Manager.Instance.scoreSystem.Score)
                {
                    this.incrementing = false;
                }
            }
            // The loop ends right after the last step without drawing it, so the exact final score
            // is written here.
            this.SetScoreLabel(Match3Manager.Instance.scoreSystem.Score);
            SWGame.Instance.UI.audioLibrary.StopRepetitiveSound(myCountAudioEvent);
        }

        /// <summary>
        /// Hides the single slot, every multi slot and the no-reward text, so LoadLevelRewardInfo
        /// can switch on only what applies.
        /// </summary>
        protected void DisableRewardInfo()
        {
            if (appliedPanel == null)
            {
                return;
            }

            appliedPanel.singleRewardText.gameObject.SetActive(false);
            appliedPanel.singleRewardIcon.gameObject.SetActive(false);
            for (int i = 0; i < appliedPanel.rewardsText.Length; i++)
            {
                appliedPanel.rewardsText[i].gameObject.SetActive(false);
            }
            for(int i = 0; i < appliedPanel.rewardsIcon.Length; i++)
            {
                appliedPanel.rewardsIcon[i].gameObject.SetActive(false);
            }
            if(appliedPanel.noRewardText != null)
            {
                appliedPanel.noRewardText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// With more than one reward, the multi slots are filled in list order, which needs
        /// rewardsText and rewardsIcon to hold at least as many entries as there are rewards. With
        /// exactly one reward the single slot is used, and with none nothing is shown. An already
        /// completed level shows only the no-reward text, without the separator, in either case.
        /// forceOriginalValue is passed on to GetQuantity.
        /// </summary>
        protected void LoadLevelRewardInfo(bool forceOriginalValue)
        {
            if (appliedPanel == null)
            {
                return;
            }

            DisableRewardInfo();
            
            Json.Levels.AbstractLevel levelData = BlackBoard.Instance.Level;
            List<Reward> rewards = GetRewardsFromDifficulty(levelData);
            if (rewards.Count > 1)
            {
                int i = 0;
                appliedPanel.separator.SetActive(true);
                if (BlackBoard.Instance.wasAlreadyCompleted == true)
                {
                    if(appliedPanel.noRewardText != null)
                    {
                        appliedPanel.noRewardText.gameObject.SetActive(true);
                    }
                    
                    appliedPanel.separator.SetActive(false);
                }
                else
                {
                    foreach (Reward reward in rewards)
                    {
                        appliedPanel.rewardsText[i].gameObject.SetActive(true);
                        appliedPanel.rewardsIcon[i].gameObject.SetActive(true);
                        appliedPanel.rewardsText[i].text = GetQuantity(reward, forceOriginalValue).ToString();
                        // Reward names are mapped to sprite names through configuration before the
                        // UI atlas lookup.
                        appliedPanel.rewardsIcon[i].sprite = DordaTo.Instance.atlasLoader.GetUISpriteFromAtlas(DordaTo.Instance.configuration.settings.GetSpriteNameFromKey(reward.name));
                        ++i;
                    }
                }
            }
            else
            {
                appliedPanel.separator.SetActive(false);
                if (BlackBoard.Instance.wasAlreadyCompleted == true)
                {
                    if(appliedPanel.noRewardText != null)
                    {
                        appliedPanel.noRewardText.gameObject.SetActive(true);
                    }
                }
                else if (rewards.Count > 0)
                {
                    appliedPanel.singleRewardText.gameObject.SetActive(true);
                    appliedPanel.singleRewardIcon.gameObject.SetActive(true);
                    appliedPanel.singleRewardText.text = GetQuantity(rewards[0], forceOriginalValue).ToString();
                    appliedPanel.singleRewardIcon.sprite = DordaTo.Instance.atlasLoader.GetUISpriteFromAtlas(DordaTo.Instance.configuration.settings.GetSpriteNameFromKey(rewards[0].name));
                }
            }

        }

        /// <summary>
        /// An already completed level gives 0. A granted double reward multiplies by the configured
        /// multiplier and rounds up; for example, 5 × 1.5 = 7.5 shows 8. When forceOriginalValue is
        /// set or no reward was granted, the raw quantity is returned.
        /// </summary>
        private int GetQuantity(Reward reward, bool forceOriginalValue=false)
        {
            if (BlackBoard.Instance.wasAlreadyCompleted)
            {
                return 0;
            }
            
            else if (grantedDoubleReward && !forceOriginalValue)
            {
                return UnityEngine.Mathf.CeilToInt(reward.quantity * DordaTo.Instance.configuration.settings.GetRewardMultiplier());
            }
            else
            {
                return reward.quantity;
            }
        }

        /// <summary>
        /// Only PlanetLevel data yields rewards; other level types give an empty list. Difficulty
        /// picks tier1 to tier3, and any unlisted difficulty falls back to tier3. Entries with zero
        /// quantity are dropped, and the rest are copied into new Reward objects rather than
        /// returning the level's own entries.
        /// </summary>
        private List<Reward> GetRewardsFromDifficulty(Json.Levels.AbstractLevel levelData)
        {
            List<Reward> rewards = new List<Reward>();

            Json.Levels.PlanetLevel planetLevel = levelData as Json.Levels.PlanetLevel;

            if (planetLevel != null)
            {
                switch (BlackBoard.Instance.Difficulty)
                {
                    case BlackBoard.DifficultEnum.Normal:
                        rewards = planetLevel.tier1;
                        break;
                    case BlackBoard.DifficultEnum.Expert:
                        rewards = planetLevel.tier2;
                        break;
                    case BlackBoard.DifficultEnum.Master:
                        rewards = planetLevel.tier3;
                        break;
                    default:
                        rewards = planetLevel.tier3;
                        break;
                }
            }

            List<Reward> rewardsToUse = new List<Reward>();
            Reward rewardAux = null;
            foreach (Reward item in rewards)
            {
                if (item.quantity == 0)
                {
                    continue;
                }
                rewardAux = new Reward();
                rewardAux.name = item.name;
                rewardAux.quantity = item.quantity;
                rewardAux.family = item.family;
                rewardsToUse.Add(rewardAux);
            }

            return rewardsToUse;
        }

        private void SetScoreLabel(int score)
        {
            if(appliedPanel == null)
            {
                return;
            }

            appliedPanel.scoreCounter.text = DordaTo.Instance.localization.GetNumberFormatted(score);
        }

        /// <summary>
        /// Active only when level data exists and its difficulty is at least
        /// DordaTo.HARD_DIFFICULTY; a missing hardRibbon reference is skipped.
        /// </summary>
        private void ConfigureHardRibbon()
        {
            Json.Levels.AbstractLevel levelData = BlackBoard.Instance.Level;
            if (levelData != null && levelData.difficulty >= DordaTo.HARD_DIFFICULTY)
            {
                if (hardRibbon != null)
                    hardRibbon.SetActive(true);
            }
            else
            {
                if (hardRibbon != null)
                    hardRibbon.SetActive(false);
            }
        }

        /// <summary>
        /// Navigates back only when pendingRetry is set after the base retry logic has run.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            if (pendingRetry)
            {
                WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
            }
        }

        /// <summary>
        /// exitAction is assigned before navigating back. Unless the game has a custom exit, the
        /// delegate stores grantedDoubleReward with AdsManager and goes to the droid bay.
        /// OnWinCustom fires only for custom exits, and OnWinExit fires last on every call.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            exitAction = delegate ()
            {
                if (!SWGame.Instance.haveCustomExit)
                {
                    AdsManager.SetGrantedDoubleRewardInLatestLevel(grantedDoubleReward);
                    StarWarsUtils.Instance.GoToDroidBayFromGameOrEvent();
                }

            };
            WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
            if (SWGame.Instance.haveCustomExit && OnWinCustom != null)
            {
                OnWinCustom();
            }
            if (OnWinExit != null)
            {
                OnWinExit();
            }
        }

        /// <summary>
        /// The context given to the video reward popup depends on whether double reward is
        /// currently enabled; the conditional replaces the first assignment.
        /// </summary>
        public void ShowVideoRewardPopup()
        {
            WindowContext context = WindowContext.VideoRewardPopup_doubleEnabled;
            context = AdsManager.IsDoubleRewardEnabled() ? WindowContext.VideoRewardPopup_doubleDisabled : WindowContext.VideoRewardPopup_doubleEnabled;

            WindowViewConfiguration config = new WindowViewConfiguration(context, null);
            WindowManager.Instance.NavigateTo(WindowId.VideoRewardPopup, config);
        }

        /// <summary>
        /// Initialize runs before the base pre-show handling, so the panel's contents are set up
        /// first.
        /// </summary>
        protected override void WindowPreShow(Window window, bool forward)
        {
            Initialize();
            base.WindowPreShow(window, forward);
        }

        /// <summary>
        /// Stopping coroutines ends the score count-up before it reaches its own sound stop, so the
        /// counting sound is stopped here explicitly.
        /// </summary>
        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);
            StopAllCoroutines();
            SWGame.Instance.UI.audioLibrary.StopRepetitiveSound(myCountAudioEvent);
        }

        /// <summary>
        /// Starts the looping animation on the chosen panel's collect button, then raises
        /// OnWinPopupShowed after the base handling.
        /// </summary>
        protected override void WindowShown(Window window)
        {
            if (appliedPanel != null && appliedPanel.buttonCollectAnimator != null)
            {
                appliedPanel.buttonCollectAnimator.SetTrigger("Loop");
            }

            base.WindowShown(window);

            if (OnWinPopupShowed != null)
            {
                OnWinPopupShowed();
            }
        }

        /// <summary>
        /// Re-runs the double-reward setup each time this window returns to the foreground.
        /// </summary>
        protected override void WindowOnForeground(Window window)
        {
            base.WindowOnForeground(window);
            InitDoubleReward();
        }
    }
}
