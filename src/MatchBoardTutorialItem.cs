using System.Collections;

using UnityEngine;

using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

/// <summary>
/// Spawns specific tiles to match and shows the hand effect to guide the player.
/// This is ONE shot, so the tutorial can be executed only ONE time
/// </summary>
public class MatchBoardTutorialItem : AbstractBoardTutorialItem
{
	/// <summary>
	/// Indicates if the tutorial will lock all the power ups after the match is done
	/// </summary>
	public bool lockPowerAfterMatch;

	/// <summary>
	/// Indicates if the tutorial will stop all the tutorial items after the match is done
	/// </summary>
	public bool stopFullTutorial = true;

	/// <summary>
	/// Apply the tutorial board darkness
	/// </summary>
	public bool applyDarkness = true;

	/// <summary>
	/// Indicates if the tutorial will highlight the involved tiles before the stable board
	/// </summary>
	public bool highlightInvolvedTilesBeforeStableBoard = true;

	/// <summary>
	/// Set only by the OnMatchDone event, so the item keeps playing until the player makes the
	/// match.
	/// </summary>
	private bool isTutorialMatchDone;

	/// <summary>
	/// Reset by OnEndBoard and set by OnStartGame, so the hand waits again if a board ends first.
	/// </summary>
	private bool startedGame;

	/// <summary>
	/// Subscribes in Awake rather than in PlayTutorial so a game start is not missed before the
	/// item plays.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// Subscripe
		Match3Logic.OnStartGame += HandleOnStartGame;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
		
		isTutorialMatchDone = false;
	}

	/// <summary>
	/// Undoes every lock, hint stop and input lock from LogicChain, even if the item is destroyed
	/// part-way through.
	/// </summary>
	protected override void OnDestroy()
	{	
		// Base call
		base.OnDestroy();

		// Unsubscribe events
		TutorialBoardController.OnMatchDone -= HandleOnMatchDone;
		Match3Logic.OnStartGame -= HandleOnStartGame;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;

		// Stop any pending coroutines
		StopAllCoroutines();	
		
		// Deactivate the tutorial effects if needed
		if(Singleton<TutorialBoardController>.IsInstanceValid)
		{
			// Stop any pending tutorial hand
			Singleton<TutorialBoardController>.Instance.StopHelperHand(true);

			Singleton<TutorialBoardController>.Instance.UnLockBoard();
		
			if(lockPowerAfterMatch && Singleton<TutorialGameUIController>.IsInstanceValid)
			{
				Singleton<TutorialGameUIController>.Instance.DeactivateAllPowerUps(false);
			}
			
			// Restores the hints that PlayTutorial stopped.
			if(Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.hintsController != null)
			{
				Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
			}
			
			// Input is locked at the start of LogicChain; unlocking it here keeps the player from
			// being stuck if the chain never finishes.
			Singleton<TutorialBoardController>.Instance.UnlockInput();
		}
		
		// Stop full tutorial if needed
		if(stopFullTutorial)
		{
			StopAllGroup();
		}
	}

	/// <summary>
	/// Assumes the match-3 manager and its hints controller exist; OnDestroy checks both, but this
	/// method does not.
	/// </summary>
	public override void PlayTutorial()
	{	
		base.PlayTutorial();

		//Stop all the hints on Board
		Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);

		StartCoroutine(LogicChain());
	}
	
	public override bool IsPlayingTutorial()
	{
		return !isTutorialMatchDone;
	}
	
	/// <summary>
	/// Input stays locked from the start until the helper hand is shown; the match tiles are placed
	/// only after the board is stable.
	/// </summary>
	private IEnumerator LogicChain()
	{
		// This tutorial item can only be played one time
		TutorialBoardController.OnMatchDone += HandleOnMatchDone;

		//Lock the input until the tutorial is played
		Singleton<TutorialBoardController>.Instance.LockInput();

		if(highlightInvolvedTilesBeforeStableBoard)
		{
			// Happens before the wait, so the tiles are highlighted while the board is still
			// settling.
			Singleton<TutorialBoardController>.Instance.HighlightInvolvedTiles(tutorialBoardConfig);
		}
		
		// Wait until the stable point has been reached
		while(!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
		{
			yield return null;
		}
		
		// Place the tutorial tiles
		Singleton<TutorialBoardController>.Instance.SpawnAndProtectTutorialMatch(tutorialBoardConfig);

		// Lock the involved tiles and darken the tiles
		Singleton<TutorialBoardController>.Instance.LockBoard(tutorialBoardConfig, applyDarkness, false);

		//Unlock involved tiles after a stable board
		Singleton<TutorialBoardController>.Instance.UnlockInvolvedTiles(tutorialBoardConfig);
		
		// Wait to start game
		while(!startedGame)
		{
			// Waits for OnStartGame so that the hand is not shown before the game starts.
			yield return null;
		}
		
		// Launch the Tutorial helper hand
		Singleton<TutorialBoardController>.Instance.LaunchMatchHelperHand(tutorialBoardConfig);

		//Try to hint when inactivity
		StartCoroutine(Singleton<TutorialBoardController>.Instance.HintMatch(tutorialBoardConfig));

		//Unlock input
		Singleton<TutorialBoardController>.Instance.UnlockInput();
	}

	/// <summary>
	/// Runs only when stopFullTutorial is set.
	/// </summary>
	private void StopAllGroup()
	{
		// Get the tutorial manager
		TutorialsManager tutorialManager = GetTutorialManager();
		
		if (tutorialManager != null)
		{		
			tutorialManager.StopTutorialItem(ItemId);
		}
	}
	
	private void HandleOnMatchDone()
	{
		isTutorialMatchDone = true;
	}

	private void HandleOnStartGame(int boardNumber)
	{
		startedGame = true;
	}

	private void HandleOnEndBoard()
	{
		startedGame = false;
	}
}
