using System;
using ObnoNex.UI.Windows;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// Rewards popup: a tap anywhere (the popup's full-screen button) moves the reward sequence of
    /// the view on; OnClose is raised once the popup has hidden.
    /// </summary>
    public class RewardsPopupWindowLogic : StarWarsWindowLogic
    {
        public static event Action OnClose;

        public void Tap()
        {
            RewardsPopupWindowView view = GetComponent<RewardsPopupWindowView>();
            if (view != null)
            {
                view.Tap();
            }
        }

        protected override void WindowHidden(Window window)
        {
            base.WindowHidden(window);
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
