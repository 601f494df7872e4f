/*
 * Drives the options window's audio and quality toggles. Each toggle flips the setting on its
 * owning manager, reads the state back, and activates the matching on or off object in the panel
 * for the current platform. UpdateUI refreshes every indicator before the window shows.
 * GetPlatform returns "android", so GetPanel picks the entry of panelsForPlatforms whose
 * panelPlatform is "android".
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine;
using ObnoNex.Menu.Loading;
using ObnoNex.Menu;
using Random = UnityEngine.Random;

using JsonFx.Json;


using Core.Performance.Scalability;

namespace ObnoNex.UI.Windows
{
    public class OptionsWindowLogic : StarWarsWindowLogic
    {

      
        /// <summary>
        /// One entry per platform; only the first entry whose panelPlatform matches is used.
        /// </summary>
        public Panel[] panelsForPlatforms;


        string GetPlatform()
        {



            return "android";
        }


        /// <summary>
        /// Linear search over panelsForPlatforms for the current platform; with no match it logs an
        /// error and returns null.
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
        public void HowToPlay()
        {

            Singleton<WindowManager>.Instance.NavigateTo(WindowId.HowToPlayPopup, null, NavigationActionPriority.ExecuteIfReady);

        }

        public void OpenAboutPopup()
        {

            Singleton<WindowManager>.Instance.NavigateTo(WindowId.AboutPopup, null, NavigationActionPriority.ExecuteIfReady);
        }


        public void ToogleVO()
        {
            Singleton<DordaTo>.Instance.c3POAudiosManager.SetVOMuted(!Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted());
            // The indicator is set from the state read back after muting, not from the toggled
            // value, so the UI follows what the audio manager holds.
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

        private void UpdateVOUI(bool voIsOn)
        {

            GetPanel().voOff.SetActive(!voIsOn);

            GetPanel().voOn.SetActive(voIsOn);

        }

        public void ToggleQuality(int qualityLevel)
        {
            QualityConfig.DeviceLevel newLevel = QualityConfig.DeviceLevel.Low;
            // Maps a button index to a level: 1 Low, 2 Medium, 3 High; any other value, such as 0
            // or 4, falls back to Low.
            switch(qualityLevel)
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

            // Stores the choice as the custom device level, then refreshes the three quality
            // indicators from it.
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
            // Each quality object is shown only when CustomDeviceLevel equals its level, so
            // choosing Medium shows qualityMedium and hides the other two.
            GetPanel().qualityLow.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.Low);
            GetPanel().qualityMedium.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.Medium);
            GetPanel().qualityHigh.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.High);
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            // Indicators are refreshed before base.WindowPreShow, so they already reflect the
            // current settings when the window starts showing.
            UpdateUI();
            base.WindowPreShow(window, forward);
        }


        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);
        }




        /// <summary>
        /// Per-platform set of scene objects, selected by panelPlatform: on/off indicator pairs for
        /// sound effects, music and voice-over, and one indicator for each quality level.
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
