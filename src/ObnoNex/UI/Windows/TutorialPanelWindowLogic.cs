namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Logic of the tutorial popups: Continue (the popup's button, or the tutorial step that owns
    /// it) closes the popup. It waits for a transition in progress, so a tutorial may close the
    /// popup while it is still opening.
    /// </summary>
    public class TutorialPanelWindowLogic : StarWarsWindowLogic
    {
        public virtual void Continue()
        {
            if (Window == null)
            {
                return;
            }
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
        }
    }
}
