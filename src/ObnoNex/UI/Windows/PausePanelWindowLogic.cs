/*
 * Runs the in-game pause panel. Showing it pauses the match-3 logic, switches the audio mixer to
 * its pause snapshot and turns board touches off; hiding it restores the default snapshot.
 * Continue closes the panel, reverts the state machine and turns touches back on. Retry and Exit
 * close the panel and store a deferred action: reload the scene, open the quit or retry
 * confirmation popup, or, for an event level without a valid pass, open the event lose popup. The
 * audio and quality toggles work through the panel chosen for the platform.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Menu.Loading;

using UnityEngine.SceneManagement;
using ObnoNex.blackBoard;
using Core.Performance.Scalability;


namespace ObnoNex.UI.Windows
{
    public class PausePanelWindowLogic : GamePanelWindowLogic
    {
        public GameObject fxOff;

        public GameObject fxOn;

        public GameObject musicOff;

        public GameObject musicOn;

        public GameObject voOff;

        public GameObject voOn;

        /// <summary>
        /// Passed as the sole parameter of QuitLevelPopup: lifeConsumedText when a life has been
        /// consumed, noLifeConsumedText otherwise or while infinite lives are active.
        /// </summary>
        public string lifeConsumedText;
        public string noLifeConsumedText;

        public Panel[] panelsForPlatforms;

        /// <summary>
        /// Returns "android" on every platform, so only the panel with that panelPlatform is ever
        /// chosen.
        /// </summary>
        string GetPlatform()
        {



            return "android";
        }


        /// <summary>
        /// Returns the first entry of panelsForPlatforms whose panelPlatform matches; with no match
        /// it logs an error and returns null.
        /// </summary>
        Panel GetPanel()
        {

            string platform = GetPlatform();

            foreach (Panel p in panelsForPlatforms)
            {

                if (p.panelPlatform == platform)
                {

                    return p;

                }
            }

            Debug.LogError("[OptionsWindowLogic] NOT FOUND PANEL FOR PLATFORM " + platform);

            return null;
        }


        protected void OnEnableWindow()
        {
            // Showing the panel puts the match-3 logic into its paused state and the mixer into
            // its pause snapshot; WindowPreHide restores only the snapshot, while Continue
            // restores the game state.
            Singleton<Match3Manager>.Instance.logic.ChangeStateToGamePausedMatch3(null);
            Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToPausetSnaposhot();
            // Touches are disabled only when a BradeVan instance exists; Continue applies the same
            // check before re-enabling them.
            if (Singleton<BradeVan>.IsInstanceValid)
            {
                Singleton<BradeVan>.Instance.EnableTouches(false);
            }


        }

        protected void OnDisableWindow()
        {
            Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToDefaultSnaposhot();
        }

        public override void Retry()
        {
            // The base call comes first; the panel is then toggled closed, and the retry work is
            // only stored in retryAction, not run here.
            base.Retry(); // notify action to parent

            Singleton<SWGame>.Instance.UI.TogglePausePanel();
            retryAction = () =>
            {
                // An event level starts again only with a valid pass; without one the event's lose
                // popup says the pass has run out, as leaving the level does.
                EventsController events = Singleton<DordaTo>.Instance.eventsController;
                // Checked first: in an event chapter that uses a pass, a pass not valid at the
                // current unbiased time sends the player to EventLosePopup and nothing else
                // happens.
                if (events.InEvent && events.CurrentEventChapter.eventPass && !events.CurrentEventChapter.IsPassValid(events.CurrentEventChapterName, UnbiasedTime.Instance.Now()))
                {
                    Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventLosePopup, null, NavigationActionPriority.ExecuteWhenReady);
                    return;
                }
                // With a life already consumed, the player is asked to confirm through
                // QuitLevelPopup in the retry context; if SWGame is not valid, neither branch runs
                // and the action does nothing.
                if (Singleton<SWGame>.IsInstanceValid && Singleton<SWGame>.Instance.Logic.LifeConsumed)
                {
                    // if consume life show popup
                    List<System.Object> param = new List<System.Object>();
                    
                    if(Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
                    {
                        param.Add(noLifeConsumedText);
                    }
                    else
                    {
                        // Inside this branch LifeConsumed is true, so the parameter is
                        // lifeConsumedText unless infinite lives are active.
                        param.Add(Singleton<SWGame>.Instance.Logic.LifeConsumed ? lifeConsumedText : noLifeConsumedText);
                    }
                    Singleton<WindowManager>.Instance.NavigateTo(WindowId.QuitLevelPopup, new WindowViewConfiguration(WindowContext.Dialog_RetryLevel, param), NavigationActionPriority.ExecuteIfReady);
                }
                else if (Singleton<SWGame>.IsInstanceValid && !Singleton<SWGame>.Instance.Logic.LifeConsumed)
                {
                    // if no consume life then restart level
                    Singleton<DordaTo>.Instance.healthController.UndoConsumeLife();
                    // Marks the reload as a restart on the blackboard before the active scene is
                    // loaded again through the loading screen, after the life has been handed
                    // back.
                    Singleton<BlackBoard>.Instance.isRestart = true;
                    LoadingScreen.Instance.LoadScene(SceneManager.GetActiveScene().name, Screen.orientation, -1, true, true);
                }
            };

        }

        public void HowToPlay()
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.HowToPlayPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public override void Exit()
        {
            base.Exit(); // notify action to parent

            Singleton<SWGame>.Instance.UI.TogglePausePanel();

            // Like Retry, the exit work is stored in exitAction rather than run now. It always
            // opens QuitLevelPopup in the quit context, with noLifeConsumedText while infinite
            // lives are active and otherwise the text chosen by LifeConsumed.
            exitAction = () =>
            {
                List<System.Object> param = new List<System.Object>();
                if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
                {
                    param.Add(noLifeConsumedText);
                }
                else
                {
                    param.Add(Singleton<SWGame>.Instance.Logic.LifeConsumed ? lifeConsumedText : noLifeConsumedText);
                }
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.QuitLevelPopup, new WindowViewConfiguration(WindowContext.Dialog_QuitLevel, param), NavigationActionPriority.ExecuteIfReady);
            };
        }

        public void Continue()
        {
            // The panel is toggled only when no load is in progress; the state revert and the
            // touch re-enable run either way.
            if (!isLoading)
                Singleton<SWGame>.Instance.UI.TogglePausePanel();

            if (Singleton<Match3Manager>.Instance.logic != null)
            {
                // Returns the match-3 state machine to the state it had before OnEnableWindow
                // paused it.
                Singleton<Match3Manager>.Instance.logic.fsm.RevertToPreviousState();
            }
            if(Singleton<BradeVan>.IsInstanceValid)
            {
                Singleton<BradeVan>.Instance.EnableTouches(true);
            }
        }


        public void OpenAboutPopup()
        {

            Singleton<WindowManager>.Instance.NavigateTo(WindowId.AboutPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public void ToogleVO()
        {

            Singleton<DordaTo>.Instance.c3POAudiosManager.SetVOMuted(!Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted());
            UpdateVOUI(!Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted());
        }


        public void ToggleMusic()
        {

            Singleton<MasterSoundManager>.Instance.SetMusicMute(!Singleton<MasterSoundManager>.Instance.IsMusicMute());
            bool isMusicOn = !Singleton<MasterSoundManager>.Instance.IsMusicMute();
            UpdateMusicUI(isMusicOn);
        }


        public void ToggleFX()
        {

            Singleton<MasterSoundManager>.Instance.SetSFXMute(!Singleton<MasterSoundManager>.Instance.IsSFXMute());
            bool isFxOn = !Singleton<MasterSoundManager>.Instance.IsSFXMute();
            UpdateFxUI(isFxOn);
        }

        public void ToggleQuality(int qualityLevel)
        {
            QualityConfig.DeviceLevel newLevel = QualityConfig.DeviceLevel.Low;
            // Same mapping as the options window: 1 Low, 2 Medium, 3 High, anything else Low.
            switch (qualityLevel)
            {
                case 1:
                    newLevel = QualityConfig.DeviceLevel.Low;
                    break;
                case 2:
                    newLevel = QualityConfig.DeviceLevel.Medium;
                    break;
                case 3:
                    newLevel = QualityConfig.DeviceLevel.High;
                    break;
                default:
                    newLevel = QualityConfig.DeviceLevel.Low;
                    break;
            }

            QualityConfig.CustomDeviceLevel = newLevel;
            UpdateQuality();
        }

        private void UpdateUI()
        {

            UpdateFxUI(!Singleton<MasterSoundManager>.Instance.IsSFXMute());

            UpdateMusicUI(!Singleton<MasterSoundManager>.Instance.IsMusicMute());

            UpdateVOUI(!Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted());

            UpdateQuality();

        }

        private void UpdateFxUI(bool fxIsOn)
        {

            GetPanel().fxOff.SetActive(!fxIsOn);

            GetPanel().fxOn.SetActive(fxIsOn);

        }


        private void UpdateMusicUI(bool MusicIsOn)
        {

            GetPanel().musicOff.SetActive(!MusicIsOn);

            GetPanel().musicOn.SetActive(MusicIsOn);
        }

        private void UpdateQuality()
        {
            GetPanel().qualityLow.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.Low);
            GetPanel().qualityMedium.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.Medium);
            GetPanel().qualityHigh.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.High);
        }

        private void UpdateVOUI(bool voIsOn)
        {

            GetPanel().voOff.SetActive(!voIsOn);

            GetPanel().voOn.SetActive(voIsOn);

        }

        protected override void WindowPreShow(Window window, bool forward)
        {

            // Pauses the game and audio, then refreshes every indicator, both before
            // base.WindowPreShow runs.
            OnEnableWindow();

            UpdateUI();

            base.WindowPreShow(window, forward);
        }


        protected override void WindowPreHide(Window window, bool forward)
        {

            // Restores the default mixer snapshot whenever the panel starts hiding, before the
            // base hide logic.
            OnDisableWindow();
            base.WindowPreHide(window, forward);

        }

        /// <summary>
        /// Per-platform indicator objects for sound effects, music, voice-over and the three
        /// quality levels, matched by panelPlatform.
        /// </summary>
        [Serializable]
        public class Panel
        {

            public string panelPlatform;

            public GameObject fxOff;

            public GameObject fxOn;

            public GameObject musicOff;

            public GameObject musicOn;

            public GameObject qualityLow;
            public GameObject qualityMedium;
            public GameObject qualityHigh;

            public GameObject voOff;

            public GameObject voOn;

        }
    }
}
