using ElmeNex.Core.Utils;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Base of the game's window logics: the close button (ExitButton) and the switch that makes
    /// the window's buttons unusable while an action it started is pending. The buttons are usable
    /// again each time the window is shown.
    /// </summary>
    public class StarWarsWindowLogic : RenneZoWindowLogic
    {
        /// <summary>
        /// Closes this popup, or goes back from this screen. Queued while the manager is busy, so a
        /// close asked for during a transition still happens.
        /// </summary>
        public virtual void ExitButton()
        {
            if (Window == null || !Singleton<WindowManager>.IsInstanceValid)
            {
                return;
            }
            if (Window.IsPopup)
            {
                Singleton<WindowManager>.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
            }
            else
            {
                Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        protected void DisableButtons()
        {
            SetButtonsInteractable(false);
        }

        protected void EnableButtons()
        {
            SetButtonsInteractable(true);
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            EnableButtons();
            base.WindowPreShow(window, forward);
        }

        private void SetButtonsInteractable(bool interactable)
        {
            Button[] buttons = GetComponentsInChildren<Button>(true);
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].interactable = interactable;
            }
        }
    }
}
