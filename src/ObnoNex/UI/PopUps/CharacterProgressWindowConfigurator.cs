/*
 * Fills the character progress popup from a CharacterProgressPopupInfo given as the first
 * configuration parameter. Once OnOpenPopUp is called, a coroutine chain tweens the XP bar and
 * counter from current XP to current plus reward, plays the level-up sequence when the info asks
 * for it, fades the character out and hands control to CharacterProgressPopupWindowLogic for
 * collect or continue. Character triggers go through the current popup's logic in WindowManager.
 * While the counter coroutine runs it sets isAnimatingCoinsText, and BarAnimationsFinished waits
 * on that flag before it shows the next level's numbers or the max-level text.
 */
using DG.Tweening;
using ObnoNex.AppManager;
using Core.Json.Missions;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class CharacterProgressWindowConfigurator : WindowViewConfigurator
    {
        public TextMeshProUGUI characterNameText;
        public Text characterNameTextNonRomanic;
        public Text characterCoinsCounter;
        public TextMeshProUGUI currentLevelText;
        public Text currentLevelTextNonRomanic;
        public Image coinsProgress;
        public ParticleSystem particleProgress;

        /// <summary>
        /// Local X range the progress particle moves over: x is its position at an empty bar and y
        /// its position at a full bar.
        /// </summary>
        public Vector2 minMaxParticleProgressX;
        public TextMeshProUGUI experienceWonText;

        public GameObject continueButton;

        public Image iconImage;
        public GameObject levelUpParticles;
        public Animator levelUpAnimator;
        public Animator levelUpUIAnimator;
        public Animator holoLightAnimator;
        public ParticleSystem levelUpParticle;
        public ParticleSystem levelUpCoinParticle;
        public AnimationCurve animationsCurve;
        /// <summary>
        /// Seconds used by both the fill tween and the counter count-up, so the two finish
        /// together.
        /// </summary>
        [Space(5)]
        public float animationsDuration = 2f;

        [Space(5)]
        public const string progressBarAudioKey = "UI_ExpLevelUpBar";
        public const string coinShineAudioKey = "UI_Rewards_coinShine";
        public const string textLevelUpIntroAudioKey = "UI_LevelUp";
        public const string textLevelUpOutroAudioKey = "";
        public const string lettersOutAudioKey = "UI_Rewards_lettersOut";

        public const string NAME_PREFIX = "album_character_card_header_";

        /// <summary>
        /// True while AnimateCoinsCounter writes the counter; the ChangeBarText coroutines wait on
        /// it so their values are not overwritten.
        /// </summary>
        private bool isAnimatingCoinsText;

        /// <summary>
        /// Set by ConfigureUI and read again by OnOpenPopUp, ChangeCurrentLevelText and
        /// BarAnimationsFinished, so those must run after configuration.
        /// </summary>
        private CharacterProgressPopupInfo collectInfo;

        /// <summary>
        /// When true, the continue button is shown once the popup logic raises OnOpen.
        /// </summary>
        private bool isForShow;

        /// <summary>
        /// Makes sure the fade-in trigger is sent at most once; nothing in this class sets it back
        /// to false.
        /// </summary>
        protected bool fadingIn;

        /// <summary>
        /// Highest level shown as a number; ChangeCurrentLevelText shows the max-level text for any
        /// level above it.
        /// </summary>
        private const int MAX_LEVEL = 5;

        private void OnDestroy()
        {
            // Unsubscribes in case the popup is destroyed before OnOpen fired, and stops the
            // animation coroutines so they don't keep running on destroyed objects.
            CharacterProgressPopupWindowLogic.OnOpen -= HandleOnCharacterProgressOpen;
            StopAllCoroutines();
        }

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            ConfigureUI(conf);
            base.DynamicConfigure(conf);
        }

        private void HandleOnCharacterProgressOpen()
        {
            if (isForShow)
            {
                continueButton.SetActive(true);
            }
            // One-shot handler: it removes itself, so later OnOpen raises don't reach this
            // instance again.
            CharacterProgressPopupWindowLogic.OnOpen -= HandleOnCharacterProgressOpen;
        }

        public void ConfigureUI(WindowViewConfiguration conf)
        {
            // Toggle the back button
            MapMainViewConfigurator mapView = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
            // Only the map view has this back button; any other window gives null here and is
            // left as it is.
            if (mapView != null)
                mapView.EnableBackButton();

            // Missing or empty parameters stop configuration and go back, closing this popup; the
            // log line shows which of the three checks failed.
            if (conf == null || conf.parameters == null || conf.parameters.Count == 0)
            {
                Debug.LogError("conf " + (conf == null) + "  parameters" + (conf == null || conf.parameters == null) + " count" + (conf == null || conf.parameters == null || conf.parameters.Count == 0));
                WindowManager.Instance.Back(closeCurrentPopup: true);
                return;
            }
            // The first parameter must be a CharacterProgressPopupInfo; anything else closes the
            // popup the same way.
            collectInfo = conf.parameters[0] as CharacterProgressPopupInfo;
            if (collectInfo == null) { Debug.LogError("collectInfo null"); WindowManager.Instance.Back(closeCurrentPopup: true); return; }

            // With only one parameter, isForShow keeps whatever value it already had.
            if (conf.parameters.Count >= 2)
            {
                isForShow = (conf.parameters[1] as BoolInClass).boolInclass;
            }

            string bundle = collectInfo.characterPrefabBundle;
            string charPrefabName = collectInfo.characterPrefabName;

            // The character model is created only when both the bundle name and the prefab name
            // are given.
            if (!string.IsNullOrEmpty(bundle) && !string.IsNullOrEmpty(charPrefabName))
            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).InstantiateCharacter(bundle, charPrefabName);
            }

            if (!this.gameObject.activeSelf) // Needed so coroutines can run
                this.gameObject.SetActive(true);

            // The name key is the prefix plus the lower-cased characterKey, e.g. a key of "Foo"
            // looks up "album_character_card_header_foo".
            string characterName = DordaTo.Instance.localization.Get(NAME_PREFIX + collectInfo.characterKey.ToLower());
            int characterLevel = collectInfo.characterLevel;
            int currentXP = collectInfo.currentXP;
            int totalXP = collectInfo.rewardXP + collectInfo.currentXP;

            // The bar total is the larger of the sum and targetXP, so the fill fraction stays at 1
            // or below. For example, current 40, reward 30 and target 60 give a total of 70 and a
            // starting fill of 40/70.
            int maxXP = Mathf.Max(totalXP, collectInfo.targetXP);

            // Only true when the reward goes past the target; the mismatch is logged and the popup
            // still shows.
            if (maxXP != collectInfo.targetXP)
            {
                Debug.LogError("ERROR ON COLLECTINFO DATA: The targetXP not match with the calculated total. PLEASE REVISE '" + collectInfo.missionId + "' DATA!");
            }

            isAnimatingCoinsText = false;

            // The coin icon comes from the map's portrait atlas; if the mission, icon key, map
            // controller or atlas is missing, iconImage keeps its current sprite.
            CharacterMission mission = DordaTo.Instance.missionsManager.GetCharacter(collectInfo.characterName);

            if (mission != null)
            {
                string iconKey = mission.coinIcon;

                if (!string.IsNullOrEmpty(iconKey) && MapController.IsInstanceValid && MapController.Instance.portraitAtlas != null)
                {
                    iconImage.sprite = MapController.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(iconKey);
                }
            }

            // Starting state shows the XP before the reward; the tween in ActionChainOnOpenPopUp
            // later moves the bar to the sum.
            SetProgressBar((float)currentXP / maxXP);

            // Romanic locales use the TextMeshPro labels and hide the Text ones; other locales do
            // the opposite, so only one pair is visible.
            if (DordaTo.Instance.localization.IsRomanic)
            {
                currentLevelText.text = string.Format(DordaTo.Instance.localization.Get("level"), characterLevel);
                characterNameText.text = characterName;
                currentLevelTextNonRomanic.gameObject.SetActive(false);
                characterNameTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                currentLevelTextNonRomanic.text = string.Format(DordaTo.Instance.localization.Get("level"), collectInfo.characterLevel);
                characterNameTextNonRomanic.text = characterName;
                currentLevelText.gameObject.SetActive(false);
                characterNameText.gameObject.SetActive(false);
            }

            ChangeCounterText(currentXP + "/" + maxXP);

            experienceWonText.text = "+" + collectInfo.rewardXP;

            // Subscribed last, so the early returns above never leave a handler attached for a
            // popup that failed to configure.
            CharacterProgressPopupWindowLogic.OnOpen += HandleOnCharacterProgressOpen;
        }

        protected void SetProgressBar(float amount)
        {
            coinsProgress.fillAmount = amount;

            if (particleProgress)
            {
                particleProgress.transform.localPosition = new Vector3(GetParticleXFromAmount(amount),
                particleProgress.transform.localPosition.y,
                particleProgress.transform.localPosition.z);
            }
        }

        protected void TweenProgressBar(float amount)
        {
            // Moves the particle on every tween update from the bar's current fill, so it follows
            // the eased curve instead of jumping to the end.
            coinsProgress.DOFillAmount(amount, animationsDuration).SetEase(animationsCurve).OnUpdate(() =>
            {
                if (particleProgress)
                {
                    particleProgress.transform.localPosition = new Vector3(GetParticleXFromAmount(coinsProgress.fillAmount),
                particleProgress.transform.localPosition.y,
                        particleProgress.transform.localPosition.z);
                }
            });
        }

        /// <summary>
        /// Linear map from fill fraction to local X: with a range of (-100, 100), amount 0.25 gives
        /// -100 + 0.25 * 200 = -50.
        /// </summary>
        protected float GetParticleXFromAmount(float amount)
        {
            float rem = (minMaxParticleProgressX.y - minMaxParticleProgressX.x);
            rem = amount * rem;

            return rem + minMaxParticleProgressX.x;
        }

        /// <summary>
        /// Starts the whole open sequence; it must follow ConfigureUI because the chain reads
        /// collectInfo.
        /// </summary>
        public void OnOpenPopUp()
        {
            StartCoroutine(ActionChainOnOpenPopUp(collectInfo));
        }

        public void CharacterFadeIn()
        {
            if (fadingIn)
                return;

            fadingIn = true;
            // The trigger goes to the animator held by the current popup's logic, not to anything
            // on this object; if that animator is null, nothing happens.
            if ((WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).CharacterAnimator != null)

            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic)
                    .CharacterAnimator.SetTrigger("Fade In");
            }
        }

        private void CharacterFadeOut()
        {
            if ((WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).CharacterAnimator != null)
            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic)
                    .CharacterAnimator.SetTrigger("Fade Out");
            }
        }

        private void CharacterLevelUp()
        {
            if ((WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic).CharacterAnimator != null)
            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as CharacterProgressPopupWindowLogic)
                    .CharacterAnimator.SetTrigger("LevelUp");
            }
        }

        /// <summary>
        /// This coroutine is started without being awaited, so the chain carries on during the
        /// 0.2-second delay.
        /// </summary>
        protected IEnumerator TimeOutCharacterFadeIn()
        {
            yield return new WaitForSeconds(0.2f);
            CharacterFadeIn();
        }

        private AnimatorStateInfo AnimateXpOverCoin()
        {
            levelUpUIAnimator.enabled = true;
            // Captures the layer-0 state before firing Progress, so the caller can wait until the
            // animator has left that state.
            AnimatorStateInfo idleXPHash = levelUpUIAnimator.GetCurrentAnimatorStateInfo(0);
            levelUpUIAnimator.SetTrigger("Progress");

            return idleXPHash;
        }

        /// <summary>
        /// Bar tween and counter run side by side for animationsDuration; the loop sound stops only
        /// after the counter coroutine ends.
        /// </summary>
        private IEnumerator AnimateProgressBar(int initialCoins, int finalCoins, int totalCoins)
        {
            AudioEventsBroadcaster.SendAudioEvent(progressBarAudioKey, MasterSoundManager.EventOption.PLAY);
            TweenProgressBar((float)finalCoins / (float)totalCoins);

            yield return StartCoroutine(AnimateCoinsCounter(initialCoins, finalCoins, totalCoins, animationsDuration));

            AudioEventsBroadcaster.SendAudioEvent(progressBarAudioKey, MasterSoundManager.EventOption.STOP);
        }

        private IEnumerator ActionChainOnOpenPopUp(CharacterProgressPopupInfo collectInfo)
        {
            // DATA FOR PROGRESS BAR (ANIMATIONS)
            int initialCoins = collectInfo.currentXP;
            int finalCoins = collectInfo.rewardXP + collectInfo.currentXP;
            int totalCoins = Mathf.Max(finalCoins, collectInfo.targetXP);
            bool levelUp = collectInfo.levelUp;

            if (totalCoins != collectInfo.targetXP)
            {
                Debug.LogError("ERROR ON COLLECTINFO DATA: The targetXP not match with the calculated total. PLEASE REVISE '" + collectInfo.missionId + "' DATA!");
            }

            StartCoroutine(TimeOutCharacterFadeIn());

            AnimatorStateInfo idleXPHash = AnimateXpOverCoin();

            holoLightAnimator.SetTrigger("Open");

            // Polls every frame until the trigger has moved the animator out of the captured
            // state; only then does GetCurrentAnimatorStateInfo describe the new clip.
            while (idleXPHash.fullPathHash == levelUpUIAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash)
            {
                yield return null;
            }

            idleXPHash = levelUpUIAnimator.GetCurrentAnimatorStateInfo(0);

            float animUILength = idleXPHash.length;
            // Waits one second less than the clip, e.g. a 2.5 s clip gives a 1.5 s wait, so the
            // bar starts before the clip ends.
            animUILength--;

            yield return new WaitForSeconds(animUILength);

            // Animate progress bar
            yield return StartCoroutine(AnimateProgressBar(initialCoins, finalCoins, totalCoins));

            // Level-up branch: coin shine sound, UI and character level-up triggers and particles,
            // then the same capture-and-wait pattern on levelUpAnimator before waiting the full
            // clip length.
            if (levelUp)
            {
                AudioEventsBroadcaster.SendAudioEvent(coinShineAudioKey, MasterSoundManager.EventOption.PLAY);
                levelUpUIAnimator.SetTrigger("LevelUp");
                CharacterLevelUp();
                // Animate level up
                AnimatorStateInfo idleLevelUpAnimatorStateInfo = levelUpAnimator.GetCurrentAnimatorStateInfo(0);
                levelUpAnimator.SetTrigger("Enter");

                levelUpParticle.Play(true);
                levelUpCoinParticle.Play(true);

                while (idleLevelUpAnimatorStateInfo.fullPathHash == levelUpAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash)
                {
                    yield return null;
                }

                idleLevelUpAnimatorStateInfo = levelUpAnimator.GetCurrentAnimatorStateInfo(0);
                float animLength = idleLevelUpAnimatorStateInfo.length;

                AudioEventsBroadcaster.SendAudioEvent(textLevelUpIntroAudioKey, MasterSoundManager.EventOption.PLAY);
                AudioEventsBroadcaster.SendAudioEvent(string.Empty, animLength - .5f, MasterSoundManager.EventOption.PLAY);

                yield return new WaitForSeconds(animLength);
            }

            CharacterFadeOut();
            holoLightAnimator.SetTrigger("Close");

            // Gives the fade-out and the light close 0.7 s before control passes to the popup
            // logic.
            yield return new WaitForSeconds(0.7f);

            // Inform controller, allow to user the "Claim" button
            CharacterProgressPopupWindowLogic charProgressLogic = GetComponent<CharacterProgressPopupWindowLogic>();

            // GetComponent searches only this GameObject, so the popup logic must sit on it; if it
            // doesn't, the chain ends without collect or continue.
            if (charProgressLogic != null)
            {
                // A level-up goes to CollectLogic; otherwise the default audio snapshot and, when
                // the droid bay exists, its planet music are restored before ContinueLogic.
                if (levelUp)
                {
                    charProgressLogic.CollectLogic();
                }
                else
                {
                    MasterSoundManager.Instance.audioMixerManager.ChangeToDefaultSnaposhot();

                    if (DroidBayFSM.IsInstanceValid)
                    {
                        DroidBayFSM.Instance.PlayPlanetMusic();
                    }

                    charProgressLogic.ContinueLogic();
                }
            }
        }

        /// <summary>
        /// Counts from initial to final by Time.fixedTime, rounding each step down, e.g. 40 to 70
        /// over 2 s shows 55/70 after 1 s. Lerp clamps its fraction to 1, and the pass that first
        /// goes past the duration still writes before the loop ends, so the last text shown is
        /// finalCoins.
        /// </summary>
        private IEnumerator AnimateCoinsCounter(int initialCoins, int finalCoins, int totalCoins, float animDuration)
        {
            float initialTime = Time.fixedTime;
            float currentTime = Time.fixedTime;
            float lerpCounter = 0;
            int currentCoins = initialCoins;
            isAnimatingCoinsText = true;

            while (currentTime - initialTime <= animDuration)
            {
                currentTime = Time.fixedTime;
                lerpCounter = (currentTime - initialTime) / animDuration;
                currentCoins = Mathf.FloorToInt(Mathf.Lerp(initialCoins, finalCoins, lerpCounter));
                ChangeCounterText(currentCoins + "/" + totalCoins);

                yield return null;
            }

            isAnimatingCoinsText = false;
        }

        public void ChangeCurrentLevelText()
        {
            // Shows the level reached after a level-up, characterLevel + 1, or the max-level text
            // once that passes MAX_LEVEL; e.g. level 5 turns into the max-level text.
            int finalLevel = collectInfo.characterLevel + 1;
            string textToUse = "";
            bool maxLevelReached = (finalLevel > MAX_LEVEL);

            if (maxLevelReached)
            {
                textToUse = DordaTo.Instance.localization.Get("character_maxlevel");
            }
            else
            {
                textToUse = string.Format(DordaTo.Instance.localization.Get("level"), finalLevel);
            }

            if (DordaTo.Instance.localization.IsRomanic)
            {
                currentLevelText.text = textToUse;
                currentLevelTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                currentLevelTextNonRomanic.text = textToUse;
                currentLevelText.gameObject.SetActive(false);
            }
        }

        public void BarAnimationsFinished()
        {
            // After a level-up the bar restarts at the XP left over past the old target, e.g. 40 +
            // 30 - 60 = 10 out of nextTargetXP; on the last level it shows a full bar and the
            // max-level text instead.
            if (!collectInfo.isLastLevel)
            {
                int currentCoins = collectInfo.currentXP + collectInfo.rewardXP - collectInfo.targetXP;

                StartCoroutine(ChangeBarTextToNewLevelData(currentCoins, collectInfo.nextTargetXP));
            }
            else
            {
                StartCoroutine(ChangeBarTextToMaxLevel());
            }
        }

        private IEnumerator ChangeBarTextToNewLevelData(int initCoins, int totalCoins)
        {
            while (isAnimatingCoinsText) yield return null;

            SetProgressBar((float)initCoins / (float)totalCoins);
            ChangeCounterText(initCoins + "/" + totalCoins);
        }

        private IEnumerator ChangeBarTextToMaxLevel()
        {
            while (isAnimatingCoinsText) yield return null;

            SetProgressBar(1f);
            ChangeCounterText(DordaTo.Instance.localization.Get("character_maxlevel"));
        }

        private void ChangeCounterText(string text)
        {
            characterCoinsCounter.text = text;
        }
    }
}
