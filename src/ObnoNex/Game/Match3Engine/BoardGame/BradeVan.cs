using System;
using ElmeNex.Core.Utils;

/// <summary>
/// Gate of the player's touches on the game scene: a pause or a popup switches them off and on
/// again. Switching them off holds the board's switch input; OnTouchesEnabled tells the rest.
/// </summary>
public class BradeVan : Singleton<BradeVan>
{
	public static event EventHandler<TouchesEnabledEventArgs> OnTouchesEnabled;

	private bool holdsBoardInput;

	public void EnableTouches(bool enable)
	{
		if (Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.tileSwitchInput != null)
		{
			if (!enable && !holdsBoardInput)
			{
				Match3Manager.Instance.tileSwitchInput.DisableInput(this);
				holdsBoardInput = true;
			}
			else if (enable && holdsBoardInput)
			{
				Match3Manager.Instance.tileSwitchInput.EnableInput(this);
				holdsBoardInput = false;
			}
		}

		if (OnTouchesEnabled != null)
		{
			OnTouchesEnabled(this, new TouchesEnabledEventArgs(enable));
		}
	}
}
