/*
 * The exit button here always leaves the current event through the events controller.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class EventTimeUpWindowLogic : WindowLogic
{
    public void Exit()
    {
        DordaTo.Instance.eventsController.ExitEvent();
    }
}
