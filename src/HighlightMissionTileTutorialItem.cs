using System.Collections;
using ElmeNex.Core.Utils;
 
/// <summary>
/// One shot HighlightMissionTileTutorial item. Cannot be preserved.
/// </summary>
public class HighlightMissionTileTutorialItem : AbstractTutorialItem
{	
	// Properties //

	private bool tutorialFinished;
	
	// Method //

	public override void PlayTutorial()
	{
		// Runs asynchronously; IsPlayingTutorial stays true until the board becomes stable and the
		// tiles are locked.
		StartCoroutine(LogicChain());
	}

	public override bool IsPlayingTutorial()
	{
		// Check tutorial finished
		return !tutorialFinished;
	}
		
	/// <summary>
	/// Waits every frame until the board is stable, then locks the tile layer and unlocks only the
	/// mission tile.
	/// </summary>
	private IEnumerator LogicChain()
	{
		// This tutorial item can only be played one time
		while(!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
		{
			yield return null;
		}
		
		// Force lock tiles
		Singleton<TutorialBoardController>.Instance.LockTilesLayer(true, false, true);		
		Singleton<TutorialBoardController>.Instance.UnlockMissionTile();
		
		// Stop tutorial
		tutorialFinished = true;
		
		yield return null;
	}
}
