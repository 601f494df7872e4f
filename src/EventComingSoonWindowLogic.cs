/*
 * Handles the coming-soon exit button. It closes just the popup, unless the view configurator has
 * called SetForceExit, in which case it leaves the whole event.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ObnoNex.UI.Windows;
using DebugTools;
using Core.Json.Levels;


public class EventComingSoonWindowLogic : WindowLogic
{
    /// <summary>
    /// Starts false and is never cleared in this class.
    /// </summary>
    private bool forceExitEvent = false;

    public void Exit()
    {
        if (!forceExitEvent)
        {
            WindowManager.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
        }
        else
        {
            DordaTo.Instance.eventsController.ExitEvent();
        }
    }

    public void SetForceExit()
    {
        forceExitEvent = true;
    }
}
