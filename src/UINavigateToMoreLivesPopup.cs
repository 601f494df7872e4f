/*
 * Steers the player from the map into the more-lives popup. PlayTutorial unlocks the map and
 * starts listening for window-state changes, but only if the current window's logic is a
 * MapMainWindowLogic. When the manager reports ready, with either no popup or only the missions
 * popup open, and the droid bay main window is current, it presses the more-lives button. Showing
 * the more-lives popup then ends the item.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class UINavigateToMoreLivesPopup : AbstractTutorialItem
{
    private bool isPlaying;
    private MapMainWindowLogic logic;

    public override void PlayTutorial()
    {
        TutorialMapController.Instance.UnlockMap(true);
        logic = WindowManager.Instance.CurrentWindow.WindowLogic as MapMainWindowLogic;
        // On any other window, isPlaying stays false, so IsPlayingTutorial reports the item as
        // finished at once.
        if (logic != null)
        {
            isPlaying = true;
            WindowManager.Instance.OnStateChanged += WindowManagerStateChanged;
        }
    }

    void WindowManagerStateChanged(bool ready)
    {
        if (ready)
        {
            // Both conditions are checked again on every ready notification, until the player is
            // back on the main window with nothing else in the way.
            if (WindowManager.Instance.PopupStack.Count == 0 || (WindowManager.Instance.PopupStack.Count == 1 && WindowManager.Instance.CurrentPopup.WindowId == WindowId.MissionsPopup))
            {
                if (WindowManager.Instance.CurrentWindow.WindowId == WindowId.DroidBayMain)
                {
                    WindowManager.Instance.OnStateChanged -= WindowManagerStateChanged;
                    ExecuteAction();
                }
            }
        }
    }

    void WindowShown(Window window)
    {
        if (window.WindowId == WindowId.MoreLivesPopup)
        {
            WindowManager.Instance.OnWindowShown -= WindowShown;
            isPlaying = false;
        }
    }

    void ExecuteAction()
    {
        logic.MoreLivesButton();
        // The shown-listener is added only after the button press, so an earlier more-lives popup
        // cannot end the item.
        WindowManager.Instance.OnWindowShown += WindowShown;
    }

    public override bool IsPlayingTutorial()
    {
        return isPlaying;
    }
}
