using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.PowerUps.Abstract;
 
/// <summary>
/// One shot UnlockBoard tutorial item. Cannot be preserved.
/// </summary>
public class UnlockBoardTutorialItem : AbstractBoardTutorialItem
{
	public override void PlayTutorial()
	{
		// Base call
		base.PlayTutorial();
		
		// Initiate the logic
		Singleton<TutorialBoardController>.Instance.UnLockBoard();

		// The board unlock above does not switch power-up input back on, so the flag is set here.
		AbstractPowerUp.isPowerUpsInputEnabled = true;
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
