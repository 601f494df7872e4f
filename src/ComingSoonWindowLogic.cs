using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine;

/// <summary>
/// Coming-soon popup that can chain into the end-game popup when closed.
/// </summary>
public class ComingSoonWindowLogic : StarWarsWindowLogic
{
	// Hide variable in inspector
	[HideInInspector] public bool showEndGame = false;

	public void ClosePopup()
	{
		// Close the pop up window
		WindowManager.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);


		// The end-game popup is requested after the close is queued.
		if (showEndGame)
		{
			// Show the end game pop up.
			WindowManager.Instance.NavigateTo(WindowId.EndGamePopup);
		}
	}
}
