/*
 * Navigation input. When backButton is set it goes back through the WindowManager. Otherwise it
 * navigates to windowId, and does nothing for WindowId.None.
 */
using DebugTools;
using ElmeNex.Core.Utils;

public class InputWindowNavigation : GUIInput
{
    public WindowId windowId;
    public bool backButton;

    public override void Action()
    {
        if (backButton)
        {
            Debugger.LogVerbose("Input go back.");
            Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
        }
        else if (windowId != WindowId.None)
        {
            Debugger.LogVerbose("Navigate to: " + windowId);
            Singleton<WindowManager>.Instance.NavigateTo(windowId, null, NavigationActionPriority.ExecuteIfReady);
        }
    }
}
