/*
 * Continue navigates back. When the map tutorial popup finishes hiding, OnTutorialNextStep is
 * raised unless the PlayerPrefs key "CurrentTutorial" holds 0.
 */
using System;

namespace ObnoNex.UI.Windows
{
    public class MapTutorialPanelWindowLogic : StarWarsWindowLogic
    {
        public static event Action OnTutorialNextStep;

        public void Continue()
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }

        protected override void WindowHidden(Window window)
        {
            // Base hidden handling runs before the tutorial step event.
            base.WindowHidden(window);
            if (window.WindowId == WindowId.MapTutorialPopup)
            {
                // PlayerPrefs.GetInt returns 0 for a missing key, so an unset key also counts as
                // finished and raises no event.
                bool finishTutorial = UnityEngine.PlayerPrefs.GetInt("CurrentTutorial") == 0;

                if (!finishTutorial)
                {
                    if (OnTutorialNextStep != null)
                    {
                        OnTutorialNextStep();
                    }
                }
            }
        }
    }
}
