using System;

namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Window logic that tells the rest of the game, through static events carrying the window's id,
    /// when a window starts to show (OnEnter, at pre-show), starts to hide (OnExit, at pre-hide) and
    /// when its entry or exit animation has ended. Subclasses that override the hooks call the base.
    /// </summary>
    public class RenneZoWindowLogic : WindowLogic
    {
        public static event Action<WindowId> OnEnter;
        public static event Action<WindowId> OnExit;
        public static event Action<WindowId> OnEntryAnimationEnded;
        public static event Action<WindowId> OnExitAnimationEnded;

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
            Window.Raise(OnEnter, h => h(window.WindowId));
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);
            Window.Raise(OnExit, h => h(window.WindowId));
        }

        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            base.WindowAnimationEnded(window, guiAnimationContext);
            switch (guiAnimationContext)
            {
                case GUIAnimationContext.Entry:
                case GUIAnimationContext.EntryReturning:
                    Window.Raise(OnEntryAnimationEnded, h => h(window.WindowId));
                    break;
                case GUIAnimationContext.Exit:
                case GUIAnimationContext.ExitReturning:
                    Window.Raise(OnExitAnimationEnded, h => h(window.WindowId));
                    break;
            }
        }
    }
}
