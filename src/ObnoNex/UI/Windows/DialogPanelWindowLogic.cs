/*
 * Handles the yes and no buttons of the dialog set up by DialogViewConfigurator and picks the
 * action from the window's WindowContext. Actions that must wait until the dialog has closed are
 * stored as pending state (an action chosen by ExitApp, a lose popup or an event lose popup) and
 * carried out in WindowHidden. Each button handler requests WindowManager.Back, so that hide
 * callback follows. Immediate actions, such as quitting the app, reverting the match-3 state
 * machine or reloading the scene, run inside the handler. The static OnYesButtonClicked and
 * OnNoButtonClicked callbacks report the window id after Back has been requested.
 */
using UnityEngine;
using ObnoNex.Menu.Loading;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using ObnoNex.UI.PopUps;
using ObnoNex.Utils;
using ObnoNex.blackBoard;
using System;

namespace ObnoNex.UI.Windows
{
	/// <summary>
	/// Dialog panel window logic.
	/// </summary>

	public class DialogPanelWindowLogic : StarWarsWindowLogic
	{
//**********************************************************************
// PRIVATE ATTRIBUTES
//**********************************************************************

		private System.Action pendingAction;
		private System.Action pendingExitAction;

		//Input Actions
		public static System.Action<WindowId> OnNoButtonClicked;
		/// <summary>
		/// These callbacks are static, so their subscribers are shared by every dialog instance.
		/// </summary>
		public static System.Action<WindowId> OnYesButtonClicked;

		/// <summary>
		/// These flags are set by QuitLevel and read in WindowHidden, so the follow-up popup opens
		/// only after this dialog has gone.
		/// </summary>
		private bool showResetEvent = false;

		private bool showLosePopup = false;

//=================================================================================
//====================[[ P U B L I C   M E T H O D S ]]===========================
//=================================================================================

		public void YesButtonAction()
		{
			switch(this.Window.WindowViewConfigurator.Configuration.Context)
			{
			case WindowContext.Dialog_ExitApp:
				// ExitApp only stores an action for the key in the first parameter; the action
				// itself runs when the window is hidden.
				this.ExitApp(this.Window.WindowViewConfigurator.Configuration.parameters[0] as string);
                break;

			case WindowContext.Dialog_QuitLevel:
                this.QuitLevel(string.Empty);
                break;

			case WindowContext.Dialog_NoPossibleMatchedFound:
				if(Singleton<Match3Manager>.Instance.logic != null)
                {
					// Reverting the match-3 state machine returns play to the state it was in
					// before this dialog.
					Singleton<Match3Manager>.Instance.logic.fsm.RevertToPreviousState();
				}
                break;

			case WindowContext.Dialog_RetryLevel:
                this.RetryLevel();
				break;

			case WindowContext.Dialog_QuitApp:
                Application.Quit();
                break;
			}

            // Back is requested for every context, including ones not listed, so the dialog always
            // closes after a tap.
            Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);

            if (OnYesButtonClicked != null)
            {
                OnYesButtonClicked.Invoke(this.Window.WindowId);
            }
		}

		public void NoButtonAction()
		{
			switch(this.Window.WindowViewConfigurator.Configuration.Context)
			{
            case WindowContext.Dialog_ExitApp:
                break;
            case WindowContext.Dialog_QuitLevel:
                // Dismissing the quit-level dialog reverts the state machine and re-enables
                // touches, when the input manager exists.
                if (Singleton<Match3Manager>.Instance.logic != null)
                {
                    Singleton<Match3Manager>.Instance.logic.fsm.RevertToPreviousState();
                }
                if (Singleton<GeneraInputManager>.IsInstanceValid)
                    Singleton<GeneraInputManager>.Instance.EnableTouches(true);
                break;

			case WindowContext.Dialog_NoPossibleMatchedFound:
                this.QuitLevel(string.Empty);
				break;
			case WindowContext.Dialog_RetryLevel:
                if (Singleton<Match3Manager>.Instance.logic != null)
                {
                    Singleton<Match3Manager>.Instance.logic.fsm.RevertToPreviousState();
                }
                if (Singleton<GeneraInputManager>.IsInstanceValid)
                    Singleton<GeneraInputManager>.Instance.EnableTouches(true);
				break;
			}

			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);

			if (OnNoButtonClicked != null)
			{
				OnNoButtonClicked.Invoke(this.Window.WindowId);
			}
		}

		public void ExitApp(string actionKey)
		{
			// Keys not listed leave pendingAction as it was.
			switch(actionKey)
			{
			case "cytera_website":
				pendingAction = ()=>{ Singleton<StarWarsUtils>.Instance.OpenCyteraWebsite(); };
				break;
			case "cytera_terms":
				pendingAction = ()=>{ Singleton<StarWarsUtils>.Instance.OpenCyteraTermsOfUse(); };
				break;
			case "cytera_privacy":
				pendingAction = ()=>{ Singleton<StarWarsUtils>.Instance.OpenCyteraPrivacyPolicy(); };
				break;
			case "cytera_support":
				pendingAction = ()=>{ Singleton<StarWarsUtils>.Instance.OpenCyteraCostumerSupport(); };
				break;
			}
		}

		public void RetryLevel()
		{
            // The restart happens only when the player has lives; it reloads the active scene with
            // isRestart set and keeps the current orientation.
            Singleton<StarWarsUtils>.Instance.ExecuteIfHasLives(() => {
                BlackBoard.Instance.isRestart = true;
                LoadingScreen.Instance.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Screen.orientation, -1, true, true);
            });
		}

		public void QuitLevel(string actionKey)
		{
            // Outside an event, a consumed life leads to the lose popup once the dialog hides;
            // otherwise the player returns to the DroidBay straight away.
            if (!Singleton<AppManager.DordaTo>.Instance.eventsController.InEvent)
            {
                if (Singleton<Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.LifeConsumed)
                {
                    this.showLosePopup = true;
                }
                else
                {
                    // Left before the first move: the life taken when the level loaded is given back.
                    Singleton<AppManager.DordaTo>.Instance.healthController.UndoConsumeLife();
                    Singleton<StarWarsUtils>.Instance.GoToDroidBayFromGameOrEvent();
                }
            }
            else
            {
                // Inside an event, the event lose popup is opened once the dialog hides.
                this.showResetEvent = true;
            }
		}

//=================================================================================
//===================[[ P R O T E C T E D   M E T H O D S ]]=======================
//=================================================================================

		protected override void WindowHidden(Window window)
		{
			// Pending work runs here so it happens after the dialog has closed, and
			// base.WindowHidden is called last.
			if(this.pendingAction != null)
			{
			    this.pendingAction.Invoke();
			}

            if (this.showLosePopup)
            {
                // The lose popup receives the current level as its only parameter, under the
                // Lose_QuitLevel context.
                List<object> errorParameters = new List<object>();
                errorParameters.Add (BlackBoard.Instance.Level);
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_QuitLevel, errorParameters), NavigationActionPriority.ExecuteWhenReady);
            }

            if (this.showResetEvent)
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventLosePopup, null, NavigationActionPriority.ExecuteWhenReady);
            }

			base.WindowHidden(window);
		}
	}
}
