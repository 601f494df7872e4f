using System.Collections;

using ElmeNex.Core.Utils;
 
/// <summary>
/// One shot LockBoard tutorial item. Cannot be preserved.
/// </summary>
public class LockBoardTutorialItem : AbstractBoardTutorialItem
{
	/// <summary>
	/// Determines whether results in a board with dark tiles or not.
	/// </summary>
	public bool applyDarkness;

	/// <summary>
	/// Determines whether to lock the board movements or not.
	/// </summary>
	public bool lockBoardMovement = true;

	/// <summary>
	/// Executes the tutorial item when the game reaches the stable point.
	/// </summary>
	public bool waitForStableBoard;

	/// <summary>
	/// Indicatesthat it locks every tile despite of the non-playable area
	/// </summary>
	public bool forceLockAll;

	/// <summary>
	/// Set only at the end of LogicChain, so a board that never stabilises keeps this item playing.
	/// </summary>
	private bool tutorialFinished;

	public override void PlayTutorial()
	{
		base.PlayTutorial();
		
		// The coroutine may wait for a stable board before locking.
		StartCoroutine(LogicChain());
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	/// <summary>
	/// Without waitForStableBoard the lock is applied on the first frame, even while tiles are
	/// still moving.
	/// </summary>
	private IEnumerator LogicChain()
	{
		// This tutorial item can only be played one time
		while(waitForStableBoard && !Singleton<Match3Manager>.Instance.logic.IsBoardStable)
		{
			yield return null;
		}
		
		// A configured tutorial match needs both tiles and a tile to move; otherwise a plain layer
		// lock is used.
		if(tutorialBoardConfig.tutorialTiles.Count > 0 && tutorialBoardConfig.tutorialTileToMove != null)
		{
			Singleton<TutorialBoardController>.Instance.SpawnAndProtectTutorialMatch(tutorialBoardConfig);
			// Spawns the match before locking so that LockBoard can work on the tiles just placed.
			Singleton<TutorialBoardController>.Instance.LockBoard(tutorialBoardConfig, applyDarkness, forceLockAll);	
		}
		else
		{
			// lockBoardMovement only takes effect on this path; LockBoard above does not receive
			// it.
			Singleton<TutorialBoardController>.Instance.LockTilesLayer(applyDarkness, forceLockAll, lockBoardMovement);	
		}
		
		// Stop tutorial
		tutorialFinished = true;
	}
}
