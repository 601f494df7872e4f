using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Out-of-moves panel offering (the soft-lose store) moves for gems. OnSoftLoseGame is raised when
    /// it is shown; buying takes the offer shown (the store closes itself once paid
    /// and the level goes on with the moves); declining raises OnLoseGame, goes back and opens the
    /// lose popup with the current level (in an event level, the event's lose popup).
    /// </summary>
    public class SoftLosePanelWindowLogic : GamePanelWindowLogic
    {
        public static event Action OnSoftLoseGame;
        public static event Action OnLoseGame;

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
            if (OnSoftLoseGame != null)
            {
                OnSoftLoseGame();
            }
        }

        public void BuyMoves()
        {
            ObnoNex.UI.PopUps.VirtualPurchaseWindowConfigurator configurator = Window != null ? Window.WindowViewConfigurator as ObnoNex.UI.PopUps.VirtualPurchaseWindowConfigurator : null;
            if (configurator == null || configurator.CurrentVirtualStoreInfo == null)
            {
                return;
            }
            DordaTo.Instance.paymentsManager.PurchaseVirtualProduct(configurator.CurrentVirtualStoreInfo.virtualPaymentId, false);
        }

        public void Decline()
        {
            DisableButtons();
            Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteWhenReady);
            if (DordaTo.Instance.eventsController.InEvent)
            {
                // Its exit resets the event's run.
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventLosePopup, new WindowViewConfiguration(new List<object>()), NavigationActionPriority.ExecuteWhenReady);
            }
            else
            {
                List<object> parameters = new List<object>();
                parameters.Add(ObnoNex.blackBoard.BlackBoard.Instance.Level);
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_OutOfMoves, parameters), NavigationActionPriority.ExecuteWhenReady);
            }
            if (OnLoseGame != null)
            {
                OnLoseGame();
            }
        }
    }
}
