/*
 * Base for in-game panels. When hideGameUIWhenShown is set and a game exists, it hides the game UI
 * as the window shows and restores it as the window hides. Retry and Exit only disable buttons and
 * record a pending request. WindowHidden then runs DoExit or DoRetry, which invoke exitAction or
 * retryAction if they are set.
 */
using UnityEngine;
using ObnoNex.Game;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.UI.Windows
{
    public class GamePanelWindowLogic : StarWarsWindowLogic
    {
        public bool hideGameUIWhenShown = true;

        protected bool isLoading;

        /// <summary>
        /// Set by Retry and Exit and read in WindowHidden; this class does not clear them.
        /// </summary>
        protected bool pendingRetry;
        protected bool pendingExit;

        public System.Action exitAction;
        public System.Action retryAction;

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);

            if (hideGameUIWhenShown && ObnoNex.Game.Match3Engine.GameFlow.SWGame.IsInstanceValid)
            {
                ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI.DoHideGameUI();
            }
        }
        protected override void WindowHidden(Window window)
        {
            // If both requests are pending, only the exit runs.
            if (pendingExit)
            {
                DoExit();
            }
            else if (pendingRetry)
            {
                DoRetry();
            }
            // The pending action runs before the base hidden handling.
            base.WindowHidden(window);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);

            if (hideGameUIWhenShown && ObnoNex.Game.Match3Engine.GameFlow.SWGame.IsInstanceValid)
            {
                // Restores the game UI after base pre-hide, mirroring the hide that followed base
                // pre-show.
                ElmeNex.Core.Utils.Singleton<SWGame>.Instance.UI.DoShowGameUI(true);
            }
        }


        public virtual void Retry()
        {
            // The choice only takes effect once the window has finished hiding.
            DisableButtons();
            pendingRetry = true;
        }

        public virtual void Exit()
        {
            DisableButtons();
            pendingExit = true;
        }

        protected virtual void DoRetry()
        {
            if (retryAction != null)
            {
                retryAction();
            }
        }

        protected virtual void DoExit()
        {
            if (exitAction != null)
            {
                exitAction();
            }
        }

    }
}
