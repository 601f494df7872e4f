/*
 * Button handlers for the droid info window. Opening starts loading the selected memory's planet
 * and then navigates back. The arrows move the FSM selection before refreshing the view, so the
 * view reads the new memory.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ObnoNex.UI.Windows
{
    using ObnoNex.DroidBay;
    using ElmeNex.Core.Utils;

    public class DroidInfoWindowLogic : StarWarsWindowLogic
    {
        public void OpenDroidMemory()
        {
            Singleton<DroidBayFSM>.Instance.StartLoadingPlanet(Singleton<DroidBayFSM>.Instance.CurrentMemoryData.memoryName, true, true);
            Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
        }
        /// <summary>
        /// The window's configurator must be a DroidInfoWindow, or the cast yields null.
        /// </summary>
        public void LeftButton()
        {
            Singleton<DroidBayFSM>.Instance.SelectPreviousMemory();
            (Window.WindowViewConfigurator as DroidInfoWindow).UpdateUI();
        }

        public void RightButton()
        {
            Singleton<DroidBayFSM>.Instance.SelectNextMemory();
            (Window.WindowViewConfigurator as DroidInfoWindow).UpdateUI();
        }
    }
}
