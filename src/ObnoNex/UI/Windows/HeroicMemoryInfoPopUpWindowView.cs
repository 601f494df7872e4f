/*
 * Drives the heroic memory gate popup. Configure stores the configuration and fills two goal
 * checkboxes: the level range to finish, and the soft coins needed. From those it picks the
 * purchase, earn or next-level button and shows or hides the hard-coin skip area. Start loads the
 * heroic prefab into the placeholder only if Configure has already set its name, and keeps that
 * prefab's Animator. A soft- or hard-currency purchase fires the "Unlock" trigger. AnimationEndend
 * then waits, raises OnGateOpened, moves the camera, unlocks the level button for gates in the
 * current chapter and force-closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.Utils;
using DG.Tweening;
using Core.Json;
using Core.Json.Levels;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.SceneManagement;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    [Serializable]
    public class HeroicMemoryInfoViewReferences
    {
        public GameObject panelGameObject;
        public Text loreText;
    }

    /// <summary>
    /// One goal row, with a TextMeshPro label for Romanic localizations and a legacy Text label for
    /// the others.
    /// </summary>
    [Serializable]
    public class CheckBoxGoals
    {
        public TextMeshProUGUI goalText;
        public Text goalTextNonRomanic;
        public GameObject successGoalCheck;
        public GameObject nonSuccessGoalCheck;
        public Image icon;

        /// <summary>
        /// Exactly one of the two check objects ends up active.
        /// </summary>
        public void CheckGoal(bool isChecked)
        {
            successGoalCheck.SetActive(isChecked);
            nonSuccessGoalCheck.SetActive(!isChecked);
        }

        /// <summary>
        /// Only hides the label that is not used; it never re-activates the other one, so both
        /// labels are expected to start active.
        /// </summary>
        public void SetText(string text)
        {
            if (Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                goalText.text = text;
                goalTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                goalTextNonRomanic.text = text;
                goalText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Changes only the width of the visible label and keeps its current height.
        /// </summary>
        public void SetSizeText(float size)
        {
            if (Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                goalText.rectTransform.sizeDelta = new Vector2(size, goalText.rectTransform.sizeDelta.y);
            }
            else
            {
                goalTextNonRomanic.rectTransform.sizeDelta = new Vector2(size, goalTextNonRomanic.rectTransform.sizeDelta.y);
            }
        }
    }

    public class HeroicMemoryInfoPopUpWindowView : PopupWindowView
    {
        #region CONSTANTS
        //-----------------------------------------------------------------
        private const int NORMAL_PANEL_INDEX = 0;
        private const int VIRTUAL_PAYMENT_PANEL_INDEX = 1;
        #endregion

        #region INSPECTOR_PARAMETERS
        //-----------------------------------------------------------------
        [Header("References")]
        public float travelingToNodeSpeed = 0;
        public Transform heroicPrefabPlaceholder;
        public Button closeButton;
        [Header("Container Info")]
        public GameObject longBackground;
        public GameObject shortBackground;
        [Header("CheckBox Info")]
        public List<CheckBoxGoals> goalsToOpen = null;
        /// <summary>
        /// Indexed by the digit count of keysToUnlock minus one, and its y is used as the label
        /// width. A cost of 250 has 3 digits and uses entry 2, so the array needs at least as many
        /// entries as the longest cost has digits.
        /// </summary>
        public Vector2[] sizeOfSoftCoinGoals;
        [Header("Earn Info")]
        public Button earnButton;
        public TextMeshProUGUI earnCostText;
        [Header("NextLevel Info")]
        public Button nextlevelButton;
        [Header("Unlock Info")]
        public Button purchaseButton;
        public TextMeshProUGUI unlockCostText;
        [Header("Skip Info")]
        public Button skipButton;
        /// <summary>
        /// Wraps the hard-coin skip area; CheckSkip sets its interactable flag and can set its
        /// alpha to 0.
        /// </summary>
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI hardCoinCostText;
        [Header("Localization Keys")]
        public string descipctionKeyYouCanPurchase;
        public string descipctionKeyPlayMoreLevels;
        public string descipctionKeyAfterPurchase;

        [SerializeField]
        protected string bundleName;
        [SerializeField]
        protected string prefabName;
        #endregion

        #region VARIABLES

        /// <summary>
        /// Delay in GateOpenend before the gate-opened event and camera move.
        /// </summary>
        public float secondsBeforeClosePopup = 0.5f;

        private int heroicLevelNumber;
        private int keysToUnlock;
        private int costByKey;
        private string heroicPrefabName;
        private Animator heroicAnimator;
        /// <summary>
        /// Copied from the configuration in Configure and read in Start to hide the close button.
        /// </summary>
        private bool disableClosing;
        /// <summary>
        /// Cleared after a successful purchase so BackButton cannot close the popup during the
        /// unlock; forced closes ignore it.
        /// </summary>
        private bool canClose = true;


        private HeroicMemoryConfiguration heroicMemoryConfiguration;

        [Header("Animators")]
        public Animator conditionsAnimator;
        /// <summary>
        /// Set to true in CheckGoals when soft coins fall short; the shown code never sets it back
        /// to false.
        /// </summary>
        public bool HasToShowNotEnoughCoinsAnimation;

        #endregion

        #region EVENTS
        /// <summary>
        /// Static, so any listener hears every gate opened. The arguments are the chapter name,
        /// "coreMemories" and the zero-based level index.
        /// </summary>
        public static event Action<string, string, int> OnGateOpened;
        #endregion
        #region UNITY_EVENTS_METHODS

        private void Start()
        {
            if (heroicAnimator == null)
            {
                heroicAnimator = GetComponent<Animator>();
            }

            // heroicPrefabName is empty until Configure has run, in which case no prefab is loaded
            // here.
            if(!string.IsNullOrEmpty(heroicPrefabName))
            {
                // The bundle path is "maps/heroicinfo/" plus the lowercased path drawer name; a
                // path named "Earth" gives "maps/heroicinfo/earth".
                StartCoroutine(LoadHeroicMemoryPrefabFromAssetBundle(heroicPrefabName, "maps/heroicinfo/" + Singleton<MapController>.Instance.pathDrawer.name.ToLower()));
            }

            if(disableClosing)
            {
                closeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Instantiates the Resources prefab named prefabName under loadInto and copies the
        /// prefab's anchored position and size onto the copy.
        /// </summary>
        private void LoadBundle(RectTransform loadInto)
        {
            
            GameObject prefabGO = null;
            GameObject instGO = null;
            prefabGO = Resources.Load(prefabName) as GameObject;
            instGO = Instantiate(prefabGO);

            RectTransform prefabRT = prefabGO.GetComponent<RectTransform>();

            if (instGO != null)
            {
                // Strips Unity's "(Clone)" suffix so the instance keeps the prefab's name.
                instGO.name = instGO.name.Replace("(Clone)", string.Empty);
                instGO.transform.SetParent(loadInto);
                (instGO.transform as RectTransform).anchoredPosition = prefabRT.anchoredPosition;
                (instGO.transform as RectTransform).sizeDelta = prefabRT.sizeDelta;
            }
        }

        /// <summary>
        /// Configuration level numbers are one-based, while path lookups in this class use
        /// levelNumber - 1. The configuration is stored first because UpdateUI, CheckGoals and the
        /// option loaders all read it.
        /// </summary>
        public void Configure(bool applyVirtualPayment, HeroicMemoryConfiguration heroicMemoryConfiguration)
        {

            this.heroicMemoryConfiguration = heroicMemoryConfiguration;

            (Singleton< WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as HeroicMemoryInfoPopUpWindowConfigurator).UpdateUI();

            heroicPrefabName = LevelDataController.GetLevelHeroicMemoryPrefabName(Singleton<DordaTo>.Instance.gameLevels, Singleton<MapController>.Instance.pathDrawer.name, heroicMemoryConfiguration.levelNumber - 1);

            // Both handlers remove themselves on their first event, so each subscription here
            // lasts for one window animation.
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            Singleton<WindowManager>.Instance.OnWindowAnimationStart += HandleWindowAnimationStart;
            if (heroicMemoryConfiguration.disableClosing)
            {
                disableClosing = true;
            }

            bool progressionWasCompleted = false;

            // A true result means both goals are met and the purchase button is shown; otherwise
            // the first goal's result picks between the earn and next-level buttons.
            if (CheckGoals(out progressionWasCompleted))
            {
                LoadPurchaseOptions();
            }
            else
            {
                LoadNextLevelOptions(progressionWasCompleted);
            }

            CheckSkip(progressionWasCompleted);
            

        }

        /// <summary>
        /// The long background and an interactable skip area are used only when the level range is
        /// done and the configuration allows hard-coin buying; otherwise the area is hidden and
        /// disabled.
        /// </summary>
        private void CheckSkip(bool progressionWasCompleted)
        {
            if(progressionWasCompleted && heroicMemoryConfiguration.canBuyWithHardCoins)
            {
                canvasGroup.interactable = true;
				shortBackground.SetActive(false);
                longBackground.SetActive(true);
            }
            else
            {
                shortBackground.SetActive(true);
                longBackground.SetActive(false);
                canvasGroup.interactable = false;
                canvasGroup.alpha = 0;
            }
        }

        /// <summary>
        /// Returns true only when both goals are met; the out value reports the level-range goal
        /// alone. If the path drawer is not a PathDrawerPlanet, it returns false after setting the
        /// out value but before filling either checkbox.
        /// </summary>
        private bool CheckGoals(out bool progressionWasCompleted)
        {
            bool progressionCondition = true;
            bool completeConditions = true;

             int farthestLevelCompleted = Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(Singleton<MapController>.Instance.pathDrawer.name, "coreMemories");

             // For heroic level 12 this needs farthest + 1 >= 11, so a farthest finished level of
             // 10 or more passes.
             progressionCondition = (farthestLevelCompleted + 1) >= (heroicMemoryConfiguration.levelNumber - 1);
            if (!progressionCondition) completeConditions = false;

            progressionWasCompleted = progressionCondition;
            string textCheckBox;
            PathDrawerPlanet planetDrawer = Singleton<MapController>.Instance.pathDrawer as PathDrawerPlanet;

            if(planetDrawer == null)
            {
                Debug.LogError("Path drawer is not PlanetPathDrawer or is null.");
                return false;
            }

            // The range label runs from nodeNumberToStart + previous heroic index + 2 to
            // nodeNumberToStart + levelNumber - 1. With start 0, previous index 4 and level 12, it
            // reads 6 to 11.
            int quantityToPlay = (planetDrawer.GetPreviousHeroicIndex(heroicMemoryConfiguration.levelNumber - 1) + 2);

             textCheckBox = string.Format(Singleton<DordaTo>.Instance.localization.Get("complete_range_levels"), Singleton<MapController>.Instance.pathDrawer.nodeNumberToStart + quantityToPlay, Singleton<MapController>.Instance.pathDrawer.nodeNumberToStart + (heroicMemoryConfiguration.levelNumber - 1));

            LoadCheckBox(0, progressionCondition, textCheckBox);

            // The same variable is reused for the soft-coin goal.
            progressionCondition = Singleton<DordaTo>.Instance.memoryCard.currency.GetSoftCoins() >= heroicMemoryConfiguration.keysToUnlock;


            if (!progressionCondition)
            {
                // Shows the shortfall on the earn button; with a cost of 300 and 120 coins, it
                // reads "180".
                textCheckBox = (heroicMemoryConfiguration.keysToUnlock - Singleton<DordaTo>.Instance.memoryCard.currency.GetSoftCoins()).ToString();
                earnCostText.text = textCheckBox;
                HasToShowNotEnoughCoinsAnimation = true;
                completeConditions = false;
            }

            textCheckBox = string.Format(Singleton<DordaTo>.Instance.localization.Get("earn_n"), Singleton<DordaTo>.Instance.localization.GetNumberFormatted(heroicMemoryConfiguration.keysToUnlock));

            LoadCheckBox(1, progressionCondition, textCheckBox);

            // Picks the label width by the digit count of the cost, as described for
            // sizeOfSoftCoinGoals.
            ForceSizeTextGoal(1, sizeOfSoftCoinGoals[heroicMemoryConfiguration.keysToUnlock.ToString().Length - 1].y);

            return completeConditions;
        }

        /// <summary>
        /// Only the purchase button stays visible, with the soft-coin cost and the hard-coin cost
        /// filled in.
        /// </summary>
        private void LoadPurchaseOptions()
        {
            purchaseButton.gameObject.SetActive(true);
            earnButton.gameObject.SetActive(false);
            nextlevelButton.gameObject.SetActive(false);
            string unlockTypeText = string.Empty;

            unlockTypeText = heroicMemoryConfiguration.keysToUnlock.ToString();

            hardCoinCostText.text = heroicMemoryConfiguration.hardCoinsToUnlock.ToString();
            unlockCostText.text = unlockTypeText;

            unlockTypeText =Singleton<DordaTo>.Instance.localization.Get( descipctionKeyYouCanPurchase);
        }

        /// <summary>
        /// When the level range is done but coins are short, the earn button is shown with the
        /// hard-coin cost; otherwise the next-level button is shown.
        /// </summary>
        private void LoadNextLevelOptions(bool progressionWasCompleted)
        {
            purchaseButton.gameObject.SetActive(false);
            string unlockTypeText = string.Empty;
            if (progressionWasCompleted)
            {
                earnButton.gameObject.SetActive(true);
                hardCoinCostText.text = heroicMemoryConfiguration.hardCoinsToUnlock.ToString();
                nextlevelButton.gameObject.SetActive(false);
            }
            else
            {
                earnButton.gameObject.SetActive(false);
                nextlevelButton.gameObject.SetActive(true);
            }

            unlockTypeText = Singleton<DordaTo>.Instance.localization.Get(descipctionKeyPlayMoreLevels);
        }

        private void ForceSizeTextGoal(int index, float size)
        {
            goalsToOpen[index].SetSizeText(size);
        }

        private void LoadCheckBox(int index, bool isChecked, string text)
        {
            goalsToOpen[index].SetText(text);
            goalsToOpen[index].CheckGoal(isChecked);
        }

        /// <summary>
        /// The body has no yield return, so the whole load finishes during StartCoroutine's first
        /// step.
        /// </summary>
        private IEnumerator LoadHeroicMemoryPrefabFromAssetBundle(string name, string bundle)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(bundle) || heroicPrefabPlaceholder == null)
            {
                yield break;
            }

            
            GameObject prefabGO = null;
            GameObject instGO = null;

            // Bundles that the asset-bundle configuration excludes are loaded from Resources by
            // name; all others go through GalsaTec.
            if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle))
            {
                prefabGO = Resources.Load(name) as GameObject;
            }
            else
            {
                prefabGO = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, name, null);
            }

            if (prefabGO != null)
            {
                instGO = Instantiate(prefabGO, heroicPrefabPlaceholder);

                RectTransform instRT = instGO.transform as RectTransform;
                RectTransform prefabRT = prefabGO.transform as RectTransform;
                // Copies scale, anchored position and size from the prefab so the instance keeps
                // its layout inside the placeholder.
                instRT.localScale = prefabRT.localScale;
                instRT.anchoredPosition3D = prefabRT.anchoredPosition3D;
                instRT.sizeDelta = prefabRT.sizeDelta;

                // Replaces the Animator found in Start; OpenGate fires its trigger on this one.
                heroicAnimator = instGO.GetComponent<Animator>();
                
            }
        }
        #endregion

        #region GENERAL_METHODS

        private void OnDestroy()
        {
            // Unsubscribes only while the WindowManager singleton is still valid.
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
                Singleton<WindowManager>.Instance.OnWindowAnimationStart -= HandleWindowAnimationStart;
            }
        }

        /// <summary>
        /// With force set, the popup closes even after a purchase has cleared canClose.
        /// </summary>
        private void Back(bool force = false)
        {
            if(canClose || force)
            {
                Singleton<WindowManager>.Instance.ClosePopup(WindowId.HeroicMemoryInfoPopup, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        public void BackButton()
        {
            Back();
        }

        /// <summary>
        /// When the level range is done it targets the first expert level before the heroic node;
        /// otherwise it targets the next level of the chapter. It stores that level's button,
        /// tweens the camera there, listens for the end of the move and force-closes the popup.
        /// </summary>
        public void GoTolevel()
        {
            //GET LEVEL PROGRESSION
            if (!Singleton<DroidBayFSM>.IsInstanceValid)
            {
                Debug.LogError("YOU MUST INITIALIZE FROM DROID BAY IN ORDER TO USE THIS FEATURE");
                return;
            }

            
            int farthestLevelFinished = Singleton<DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(Singleton<MapController>.Instance.pathDrawer.name, "coreMemories");

            float levelDistance = 0;

            int levelToTarget = 0;

            if ((farthestLevelFinished + 1) >= (heroicMemoryConfiguration.levelNumber - 1))
            {
                levelToTarget = Singleton<DordaTo>.Instance.memoryCard.planetProgression.GetFirstExpertLevel(Singleton<MapController>.Instance.pathDrawer.name, heroicMemoryConfiguration.levelNumber - 1);
            }
            else
            {
                levelToTarget = Singleton<DordaTo>.Instance.memoryCard.planetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
               
            }

            levelDistance = Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapController>.Instance.pathDrawer.name, levelToTarget);

            levelButtonToTravel = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelToTarget);

            //MOVES THE CAMERA TO THE NODE
            Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMoveTween(levelToTarget, travelingToNodeSpeed, true, Ease.InOutQuad);
            // The static subscription is removed again in OnAutoMovingEnded, so it fires once.
            MovePathCameraBehaviour.OnAutoMovingEnded += OnAutoMovingEnded;
            Back(true);
        }

        /// <summary>
        /// Opens the level info of the button stored by GoTolevel once the camera stops.
        /// </summary>
        private void OnAutoMovingEnded(bool b)
        {
            MovePathCameraBehaviour.OnAutoMovingEnded -= OnAutoMovingEnded;
            if (levelButtonToTravel != null)
            {
                levelButtonToTravel.OpenButtonLevelInfo();
            }
        }

        /// <summary>
        /// Adds the same one-shot window animation handlers as Configure, then force-closes the
        /// popup.
        /// </summary>
        public void OpenPreLevelInfoPopUp()
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            Singleton<WindowManager>.Instance.OnWindowAnimationStart += HandleWindowAnimationStart;

            Back(true);

        }

        private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }

        private void HandleWindowAnimationStart(Window window, GUIAnimationContext animation)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationStart -= HandleWindowAnimationStart;
        }

        /// <summary>
        /// On a successful soft-currency purchase it blocks normal closing, starts the unlock
        /// animation and disables the purchase button. The map main view is refreshed whether or
        /// not the purchase succeeded.
        /// </summary>
        public void PurchaseVirtualItem()
        {
            if (heroicMemoryConfiguration == null)
            {
                Debug.LogError("VIRTUAL ITEM NOT INITIALIZED");
                return;
            }

            bool completedPurchase = Singleton<DordaTo>.Instance.paymentsManager.PurchaseSoftGate(VirtualPaymentCurrencyType.SOFT_CURRENCY, heroicMemoryConfiguration.chapterName, heroicMemoryConfiguration.levelNumber);

            if (completedPurchase)
            {
                canClose = false;
                OpenGate();
                purchaseButton.interactable = false;
            }

            if (Singleton<WindowManager>.IsInstanceValid)
            {
                (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).UpdateUI();
            }

        }

        public void SkipGate()
        {
            int costToConfirm = 0;

            // The cost is read back from the label that the option loaders filled with
            // hardCoinsToUnlock; if it does not parse, a fixed fallback cost is used instead.
            bool success = int.TryParse(hardCoinCostText.text, out costToConfirm);

            if (!success)
            {
                Debug.LogError("cost had a wrong number");
                costToConfirm = 20;
            }

            bool completedPurchase = Singleton<DordaTo>.Instance.paymentsManager.PurchaseSoftGate(VirtualPaymentCurrencyType.HARD_CURRENCY, costToConfirm, heroicMemoryConfiguration.chapterName, heroicMemoryConfiguration.levelNumber);

            if (completedPurchase)
            {
                canClose = false;
                skipButton.interactable = false;
                OpenGate();
            }

        }

        private void OpenGate()
        {
            // Fires the "Unlock" trigger on the Animator loaded with the heroic prefab, or on this
            // object's own Animator if no prefab was loaded.
            heroicAnimator.SetTrigger("Unlock");
        }

        public void AnimationEndend()
        {
            StartCoroutine(GateOpenend());
        }
        /// <summary>
        /// Set in GoTolevel and read when the camera auto-move ends.
        /// </summary>
        private ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButtonToTravel;
        /// <summary>
        /// For level 12, the event, the camera target and the level button all use index 11.
        /// </summary>
        private IEnumerator GateOpenend()
        {
            yield return new WaitForSeconds(secondsBeforeClosePopup);
            if(OnGateOpened != null)
            {
                OnGateOpened(heroicMemoryConfiguration.chapterName, "coreMemories", heroicMemoryConfiguration.levelNumber - 1);
            }
            Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapController>.Instance.pathDrawer.name, heroicMemoryConfiguration.levelNumber - 1), 1);

            // For gates from another chapter nothing more happens beyond closing the popup.
            if (heroicMemoryConfiguration.isFromOtherChapter)
            {
                Back(true);
            }
            else
            {
                Debug.Log("[VirtualPaymetsManager] Unlock level " + heroicMemoryConfiguration.levelNumber + " of " + heroicMemoryConfiguration.chapterName);
                AbstractLevelButton levelButton = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(heroicMemoryConfiguration.levelNumber - 1);
                levelButton.IsUnlocked = true;
                levelButton.IsActive = true;
                Singleton<MapController>.Instance.pathDrawer.StartPathLineAnimation();
                Singleton<MapController>.Instance.ForceOpenPrelevelAfterPathUpdate(heroicMemoryConfiguration.levelNumber - 1);

                Back(true);
            }
        }

        #endregion
    }
}
