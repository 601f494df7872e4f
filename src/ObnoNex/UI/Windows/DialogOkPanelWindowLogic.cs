/*
 * Handles the OK button of a dialog popup: the quit-app context quits the application, then every
 * context goes back and closes the current popup; Escape acts like OK.
 */
using System;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
	public class DialogOkPanelWindowLogic : StarWarsWindowLogic
	{
		private Action pendingExitAction;

		#region MONOBEHAVIOUR_METHODS
		private void Update()
		{
			// Detect the escape event (possible to trigger when popup is white-listed for back navigation)
			if (Input.GetKeyDown(KeyCode.Escape))
				YesButtonAction();
		}
		#endregion

		#region PUBLIC_METHODS
		public void YesButtonAction()
		{
			// The context is read from the current popup's configuration, so this expects the
			// dialog to be the current popup.
			switch (WindowManager.Instance.CurrentPopup.WindowViewConfigurator.Configuration.Context)
			{
				case WindowContext.DialogOk_PowerUpBought:
					break;

				case WindowContext.Dialog_QuitApp:

					Application.Quit();
					break;
			}

			WindowManager.Instance.Back(closeCurrentPopup: true);
		}

		protected override void WindowHidden(Window window)
		{
			base.WindowHidden(window);
		}
		#endregion
	}
}
