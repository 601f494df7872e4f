/*
 * Sets the board-extender controller's current tiles to destroyTilesNum through the tutorial board
 * controller, then reports finished immediately.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class SetBoardExtenderDestroyTilesTutorialItem : AbstractTutorialItem
{
	// Properties //

	public int destroyTilesNum;
	
	public override void PlayTutorial()
	{
		Singleton<TutorialBoardController>.Instance.SetBoardExtenderControllerCurrentTiles(destroyTilesNum);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
