/*
 * Drives one card in the album grid. After InitComponent stores the character data, the first
 * Update starts a coroutine that loads the portrait from a Resources sprite or an asset bundle
 * texture, localizes the name and picks the card's starting animation. Each visual state (unknown,
 * locked, unlocked, max level) has its own AlbumCharacterItemStateConfigurator, found through
 * animationStates, and the animator decides which of them is active. The missions manager records
 * whether the locked or unlocked look was already shown, so the transition plays once and later
 * openings jump straight to the final state. Taps open the character detail popup, and presses
 * show a tooltip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using Core.Json.Missions;
using Core.Json.Levels;
using ObnoNex.RewardsSystem;
using ObnoNex.UI;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.Album
{
    public class AlbumCharacterItem : MonoBehaviour
    {
        [Header("References")]
        public TextMeshProUGUI characterNameText;
        public Text characterNameTextNonRomanic;
        public Button button;
        public Animator animator;
        [Header("Tooltip")]
        public LocalizeNonRomanicSelector tooltipText;
        public Animator tooltipAnimator;

        [Header("States")]
        public List<CharacterAnimationStateConfig> animationStates = new List<CharacterAnimationStateConfig>();

        /// <summary>
        /// Protected so that subclasses can read it in CustomLoadCharacter.
        /// </summary>
        protected AlbumCharacterData characterData;
        private Sprite characterSprite;
        /// <summary>
        /// Coin sprite of the unlocked state; OnTap also hands it to the detail popup.
        /// </summary>
        private Sprite coin;

        private const string ALBUM_IMAGES_NAME = "AlbumImages";
        private const string LOCALIZATION_NAME = "album_character_card_header_{0}";
        /// <summary>
        /// Resources prefab name; ConfigureReward appends the reward count, so three rewards load
        /// AlbumDetailItem_x3.
        /// </summary>
        private const string ALBUM_DETAIL_ITEM_PREFIX = "AlbumDetailItem_x";

        private const string ClickAudioEvent = "UI_Button_click";
        private const string ErrorAudioEvent = "UI_Error";
        /// <summary>
        /// Sound component on the same object; its event is switched to the error sound for locked
        /// cards and to the click sound for unlocked ones.
        /// </summary>
        private ButtonClickSound btnSound;

        /// <summary>
        /// InitComponent sets isConfigured, and isLaunched makes Update start loading only once.
        /// </summary>
        private bool isConfigured = false;
        private bool isLaunched = false;
        private string bundle;
        private string characterName;
        private bool isBundleExcluded;

        private Transform originalTransform;
        private Transform parentTransform;

        private AlbumPopupWindowLogic albumPopupWindowLogic;

        /// <summary>
        /// Must be called right after instantiation. It only stores data and resolves paths, and
        /// loading begins on the next Update. The bundle path is built from the lower-cased
        /// chapter. When the atlas is excluded from bundles, both the return value and the bundle
        /// field become empty, and later loads go through Resources instead.
        /// </summary>
        public string InitComponent(AlbumCharacterData characterData, Transform originalTransform)
        {
            this.characterData = characterData;
            this.originalTransform = originalTransform;

            btnSound = GetComponent<ButtonClickSound>();

            bundle = "textures/album/" + characterData.chapter.ToLower();
            characterName = "SW_Album_Character_" + characterData.name;
            isBundleExcluded = AppManager.DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(bundle);

            // Cached so that the tap and press handlers can check whether card interaction is
            // disabled.
            albumPopupWindowLogic = WindowManager.Instance.GetActiveWindow(WindowId.AlbumPopup).GetWindowComponent<AlbumPopupWindowLogic>();


            isConfigured = true;
            if (isBundleExcluded) return bundle = string.Empty;
            return bundle;
        }

        /// <summary>
        /// Starts loading once, in a frame after InitComponent, as a coroutine.
        /// </summary>
        void Update()
        {
            if (isConfigured && !isLaunched)
            {
                isLaunched = true;
                StartCoroutine(LoadCharacter());
            }
        }

        /// <summary>
        /// Waits for the portrait, then gives the same sprite to every state so each state shows
        /// the character. If the bundle texture is missing, the sprite stays null. The name, the
        /// custom hook and the initial animation run only after the portrait step ends.
        /// </summary>
        IEnumerator LoadCharacter()
        {
            if (isBundleExcluded)
                characterSprite = Resources.Load<Sprite>(characterName);
            else
                yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<Texture2D>(bundle, characterName, (sp) =>
                {
                    if (sp != null)
                        characterSprite = Sprite.Create(sp, new Rect(0f, 0f, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                }));

            foreach (var animationState in animationStates)
                animationState.characterItemState.SetCharacter(characterSprite);

            // Romanic languages use the TextMeshPro label and the others use the legacy Text
            // label, and the unused label is hidden. The key uses the lower-cased name, so a name
            // Abc gives album_character_card_header_abc.
            if (AppManager.DordaTo.Instance.localization.IsRomanic)
            {
                characterNameText.text = AppManager.DordaTo.Instance.localization.Get(string.Format(LOCALIZATION_NAME, characterData.name.ToLower()));
                characterNameTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                characterNameTextNonRomanic.text = AppManager.DordaTo.Instance.localization.Get(string.Format(LOCALIZATION_NAME, characterData.name.ToLower()));
                characterNameText.gameObject.SetActive(false);
            }

            // Hook for subclasses, called before the starting animation is chosen.
            CustomLoadCharacter();

            ManageInitAnimation();
        }

        /// <summary>
        /// Returns without any animation if there is no data or no mission record for the chapter
        /// and character.
        /// </summary>
        void ManageInitAnimation()
        {
            if (characterData == null) return;
            string chapterName = characterData.chapter;
            string characterNameToShow = characterData.nameToShow;
            CharacterMission characterMission = AppManager.DordaTo.Instance.missionsManager.GetCharacter(chapterName, characterNameToShow);
            if (characterMission == null) return;

            bool showedLockedInAlbum = characterMission.GetShowedLockedInAlbum();
            bool showedUnlockedInAlbum = characterMission.GetShowedUnlockedInAlbum();

            // set default state
            switch (characterData.iconState)
            {
                // If the unlocked look was already shown, the card jumps to it; otherwise the
                // transition plays and is recorded so it will not replay.
                case AlbumCharacterData.IconState.unlocked:
                    if (showedUnlockedInAlbum) 
                        Unlocked(characterData, bundle, isBundleExcluded);
                    else
                    {
                        ChangeToUnlocked(characterData, bundle, isBundleExcluded);
                        AppManager.DordaTo.Instance.missionsManager.SetCharacterAsShowedUnlockedInAlbum(chapterName, characterNameToShow);
                    }
                    break;
                // Same rule for the locked look: the transition plays only the first time, and the
                // shown flag is then stored.
                case AlbumCharacterData.IconState.locked:
                    if (showedLockedInAlbum)
                        Locked();
                    else
                    {
                        ChangeToLocked();
                        AppManager.DordaTo.Instance.missionsManager.SetCharacterAsShowedLockedInAlbum(chapterName, characterNameToShow);
                    }
                    break;
                // Unknown cards have no shown flag and go straight to the unknown state.
                case AlbumCharacterData.IconState.unknown:
                    Unknown();
                    break;
            }
        }

        /// <summary>
        /// Fills the unlocked and max-level states, then jumps without a transition to the matching
        /// final animation.
        /// </summary>
        void Unlocked(AlbumCharacterData characterData, string bundle, bool isBundleExcluded)
        {
            ConfigureUnlockedState(characterData, bundle, isBundleExcluded);

            if (characterData.isMaxLevel)
                animator.SetTrigger("MaxLevel");
            else
                animator.SetTrigger("Unlocked");
        }

        /// <summary>
        /// The max-level state gets only the XP text, while the unlocked state gets the level,
        /// fill, XP text, coin and next reward. For example, currentXP 30 and totalXP 120 give the
        /// text 30/120 and a fill of 0.25. The level label uses the localized "level" string as a
        /// format, with the level as {0}.
        /// </summary>
        private void ConfigureUnlockedState(AlbumCharacterData characterData, string bundle, bool isBundleExcluded)
        {
            GetCharacterItemState(IconAnimationState.MAX_LEVEL).SetProgressText(string.Format("{0}/{1}", characterData.currentXP, characterData.totalXP));
            AlbumCharacterItemStateConfigurator characterItemState = GetCharacterItemState(IconAnimationState.UNLOCKED);

            characterItemState.SetLevelText(string.Format(AppManager.DordaTo.Instance.localization.Get("level"), characterData.level));
            characterItemState.SetProgressBar((float)characterData.currentXP / (float)characterData.totalXP);
            characterItemState.SetProgressText(string.Format("{0}/{1}", characterData.currentXP, characterData.totalXP));

            string coinName = "SW_Album_Coin_" + characterData.name;
            string detailCard = "SW_Album_Card_"  + characterData.chapter;

            // With an excluded atlas the coin loads at once; otherwise the bundle callback sets it
            // later, and until then the coin field keeps its previous value.
            if (isBundleExcluded)
            {
                coin = Resources.Load<Sprite>(coinName);
                characterItemState.SetCoin(coin);
            }
            else
            {
                StarWarsUtils.Instance.GetAssetFromBundleAsync<Texture2D>(bundle, coinName, (sp) =>
                {
                    if (sp != null)
                    {
                        coin = Sprite.Create(sp, new Rect(0f, 0f, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                        characterItemState.SetCoin(coin);
                    }
                });
            }

            // Adds the reward item for the next level under the unlocked state's anchor.
            ConfigureNextReward(characterItemState.nextRewardTransform);
        }

        void Locked()
        {
            animator.SetTrigger("Locked");
        }

        /// <summary>
        /// Puts nameToShow into the unlocked state's level label before triggering the unknown
        /// animation.
        /// </summary>
        void Unknown()
        {
            GetCharacterItemState(IconAnimationState.UNLOCKED).SetLevelText(characterData.nameToShow);
            animator.SetTrigger("Unknown");
        }

        /// <summary>
        /// Starts from the unknown state so that the Unknown_to_Locked transition has its starting
        /// point, and gives the card the error sound.
        /// </summary>
        public void ChangeToLocked()
        {
            Unknown();
            animator.SetTrigger("Unknown_to_Locked");
            btnSound.soundEvent = ErrorAudioEvent;
        }

        /// <summary>
        /// A max-level card skips the transition and goes straight to max level. Otherwise the
        /// locked trigger is set first, so Locked_to_Unlocked plays from the locked look. Both
        /// paths fill the unlocked state and switch the card to the click sound.
        /// </summary>
        public void ChangeToUnlocked(AlbumCharacterData characterData, string bundle, bool isBundleExcluded)
        {
            if (characterData.isMaxLevel)
            {
                ConfigureUnlockedState(characterData, bundle, isBundleExcluded);
                animator.SetTrigger("MaxLevel");
            }
            else
            {
                Locked();
                ConfigureUnlockedState(characterData, bundle, isBundleExcluded);
                animator.SetTrigger("Locked_to_Unlocked");
            }
            btnSound.soundEvent = ClickAudioEvent;
        }

        /// <summary>
        /// Reads the current state from which state object is active in the hierarchy, as set by
        /// the animator. Only unlocked or max-level cards open the detail popup, which receives the
        /// character data and the coin in that order.
        /// </summary>
        public void OnTap()
        {
            if (albumPopupWindowLogic != null && albumPopupWindowLogic.DisableCardInteraction) return;

            bool unlocked = GetCharacterItemState(IconAnimationState.UNLOCKED).gameObject.activeInHierarchy;
            bool isMaxLevel = GetCharacterItemState(IconAnimationState.MAX_LEVEL).gameObject.activeInHierarchy;
            if (unlocked || isMaxLevel)
            {
                var data = new WindowViewConfiguration(new List<object>(2) { 
                    characterData,
                    coin});
                WindowManager.Instance.NavigateTo(WindowId.CharacterDetailPopup, data, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        /// <summary>
        /// While an unknown or locked card is held, shows a tooltip: the coming-soon text for
        /// unknown cards and the character's activation text for locked ones.
        /// </summary>
        public void OnPress()
        {
            if (albumPopupWindowLogic != null && albumPopupWindowLogic.DisableCardInteraction) return;

            if (GetCharacterItemState(IconAnimationState.UNKNOWN).gameObject.activeInHierarchy)
            {
                tooltipText.text = AppManager.DordaTo.Instance.localization.Get("comming_soon_new_update");
                EnableTooltip(true);
            }
            if (GetCharacterItemState(IconAnimationState.LOCKED).gameObject.activeInHierarchy)
            {
                tooltipText.text = AppManager.DordaTo.Instance.localization.Get(characterData.textForActivate);
                EnableTooltip(true);
            }
        }

        /// <summary>
        /// Hides the tooltip again, but only while the card is still unknown or locked.
        /// </summary>
        public void OnRelease()
        {
            if (albumPopupWindowLogic != null && albumPopupWindowLogic.DisableCardInteraction) return;

            if (GetCharacterItemState(IconAnimationState.UNKNOWN).gameObject.activeInHierarchy)
                EnableTooltip(false);
            if (GetCharacterItemState(IconAnimationState.LOCKED).gameObject.activeInHierarchy)
                EnableTooltip(false);
        }

        /// <summary>
        /// Show and Hide are always set opposite to each other.
        /// </summary>
        void EnableTooltip(bool enable)
        {
            tooltipAnimator.SetBool("Show", enable);
            tooltipAnimator.SetBool("Hide", !enable);
        }

        /// <summary>
        /// Finds the first level the character has not yet passed. With level 3 and five reward
        /// lists, indexes 0 and 1 are passed (3 &gt; 1, 3 &gt; 2), so index 2 is shown. If the
        /// level exceeds the list count, no reward is added. The reward is configured with
        /// wasOpened false, which gives the closed look.
        /// </summary>
        public void ConfigureNextReward(Transform parent)
        {
            List<List<Reward>> rewardsByLevel = AppManager.DordaTo.Instance.missionsManager.GetRewardsPerLevelForCharacter(characterData.nameToShow, characterData.chapter);
            int total = rewardsByLevel.Count;
            bool wasLeveledUp = false;
            for (int i = 0; i < total; i++)
            {
                wasLeveledUp = characterData.level > i + 1;
                if (!wasLeveledUp)
                {
                    ConfigureReward(rewardsByLevel[i], wasLeveledUp, parent);
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a prefab by reward count, and logs and returns if none exists. The item is filled
        /// only when the current popup is the album popup, using that popup's sprite atlas.
        /// </summary>
        public void ConfigureReward(List<Reward> rewards, bool wasOpened, Transform parent)
        {
            GameObject prefab = Resources.Load<GameObject>(string.Format("{0}{1}", ALBUM_DETAIL_ITEM_PREFIX, rewards.Count));

            if (prefab == null)
            {
                Debug.LogError("No existe AlbumDetailItem con la cantidad de items de" + rewards.Count);
                return;
            }

            GameObject go = Instantiate(prefab);

            AlbumDetailItem albumDetailItem = go.GetComponent<AlbumDetailItem>();
            AlbumPopupWindowLogic albumPopupWindowLogic = WindowManager.Instance.CurrentPopup.WindowLogic as AlbumPopupWindowLogic;
            if (albumPopupWindowLogic != null)
                albumDetailItem.InitComponent(rewards, albumPopupWindowLogic.albumSprite, wasOpened);
            // After SetParent, the prefab's anchored position, size and scale are copied back so
            // the item keeps its prefab layout under the new parent.
            go.transform.SetParent(parent);

            (go.transform as RectTransform).anchoredPosition3D = (prefab.transform as RectTransform).anchoredPosition3D;
            (go.transform as RectTransform).sizeDelta = (prefab.transform as RectTransform).sizeDelta;
            (go.transform as RectTransform).localScale = (prefab.transform as RectTransform).localScale;
        }

        /// <summary>
        /// Returns the configurator for a state. If the list is empty or has no entry for that
        /// state, it logs the problem and returns null.
        /// </summary>
        AlbumCharacterItemStateConfigurator GetCharacterItemState(IconAnimationState state)
        {
            if (animationStates == null || animationStates.Count == 0)
            {
                Debug.LogError("[AlbumCharacterItem] Wrong animation states configuration. Empty list");
                return null;
            }

            var unlockedConfiguration = animationStates.Where(data =>
            {
                return data.state == state;
            }).FirstOrDefault();

            if (unlockedConfiguration == null)
            {
                Debug.LogError("[AlbumCharacterItem] Wrong animation states configuration. Not found state = " + state);
                return null;
            }

            return unlockedConfiguration.characterItemState;
        }

        /// <summary>
        /// Empty by default; subclasses override it to add their own loading after the name is set.
        /// </summary>
        protected virtual void CustomLoadCharacter(){}
    }
}
