/*
 * Window logic for the droid bay screen. Buttons open the messages, options, live-event and album
 * popups. The arrows step DroidBayFSM through memories and refresh the DroidBayWindow view.
 * GoToPlanet starts loading the selected memory's planet. When the window is reached by going
 * back, pre-show stops the music and waits for the loaded planet to unload before running the
 * normal pre-show. Arrows are shown on foreground and hidden on background.
 */
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.HealthSystem;
using ObnoNex.UI.DroidBay;
using ObnoNex.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ObnoNex.UI.Windows
{
    public class DroidBayWindowLogic : StarWarsWindowLogic
    {
        /// <summary>
        /// Raised with the memory name only after loading has started. Subscribers are optional,
        /// hence the null check.
        /// </summary>
        public static event System.Action<string> OnSelectMap;

        public void CyteraProductsButton()
        {
        }

        public void MessagesButton()
        {
            WindowManager.Instance.NavigateTo(WindowId.MessagesPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public void OpenOptionsWindow()
        {
            // Options open with the UI_Android context and an empty parameter list rather than
            // null.
            WindowManager.Instance.NavigateTo(WindowId.OptionsPopup, new WindowViewConfiguration(WindowContext.UI_Android, new List<object>()), NavigationActionPriority.ExecuteWhenReady);
        }

        public void OpenLiveEventWindow()
        {
            WindowManager.Instance.NavigateTo(WindowId.LiveEventPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public void OpenAlbumWindow()
        {
            WindowManager.Instance.NavigateTo(WindowId.AlbumPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public void GoToPlanet()
        {
            // Locked memories are ignored entirely. For unlocked ones, the map is set from the
            // memory before loading starts, and listeners are told last.
            if(!DroidBayFSM.Instance.CurrentMemoryData.Locked)
            {
                DroidBayFSM.Instance.SetCurrentMapByMemory();
                DroidBayFSM.Instance.StartLoadingPlanet(DroidBayFSM.Instance.CurrentMemoryData.memoryName, true, true);
                if (OnSelectMap != null)
                {
                    OnSelectMap(DroidBayFSM.Instance.CurrentMemoryData.memoryName);
                }
            }
        }

        public void LeftButton()
        {
            // The FSM selection changes first, so UpdateUI reads the new memory; RightButton
            // follows the same order.
            DroidBayFSM.Instance.SelectPreviousMemory();
            (Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
        }

        public void RightButton()
        {
            DroidBayFSM.Instance.SelectNextMemory();
            (Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            if(!forward)
            {
                // Music stops immediately, while unloading continues as a coroutine.
                AudioEventsBroadcaster.SendMusicEvent("Music", MasterSoundManager.EventOption.STOP, null);
                // The rest of pre-show is handed over as a callback, so base.WindowPreShow runs
                // only once unloading has finished, possibly frames later.
                StartCoroutine(DroidBayFSM.Instance.UnloadCurrentPlanet(() => { RunWindowPreshow(window, forward); }));
            }
            else
            {
                RunWindowPreshow(window, forward);
            }
        }

        private void RunWindowPreshow(Window window, bool forward)
        {
            // The UI refresh is skipped when the blackboard says the player came back from the
            // game, but base pre-show always runs.
            if (!BlackBoard.Instance.cameFromGame)
            {
                (Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
            }
            base.WindowPreShow(window, forward);
        }

        protected override void WindowOnForeground(Window window)
        {
            (Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
            (Window.WindowViewConfigurator as DroidBayWindow).ShowArrows();
            base.WindowOnForeground(window);
        }

        protected override void WindowOnBackground(Window window)
        {
            (Window.WindowViewConfigurator as DroidBayWindow).HideArrows();
            base.WindowOnBackground(window);
        }
    }
}
