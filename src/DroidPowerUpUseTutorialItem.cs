using System.Collections.Generic;

using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.PowerUps.Abstract;

/// <summary>
/// This tutorial item activates tiles highlighting and specifies the available tiles to use.
/// </summary>
public class DroidPowerUpUseTutorialItem : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The tiles that are to be marked as available with highlight.
	/// </summary>
	public List<TutorialTileLayerInfo> tiles;

	/// <summary>
	/// Shows the cancel power up button after the tutorial finishes.
	/// </summary>
	public bool showCancelButtonAfterUse = true;

	/// <summary>
	/// Determines the hand animation speed.
	/// </summary>
	public float handAnimationSpeed = 0.4f;

	/// <summary>
	/// Deactivates the all power up buttons after use.
	/// </summary>
	public bool deactivateAllPowerUpAfterUse = true;

	/// <summary>
	/// Locks stablished tiles and unlocks stablished matchables to mathc.
	/// </summary>
	public bool forceStableBoard;

	/// <summary>
	/// Stays false until a destruction animation is launched, which keeps IsPlayingTutorial true
	/// until then.
	/// </summary>
	private bool tutorialFinished;

	// Methods //
	protected override void OnDestroy()
	{
		// Base call
		base.OnDestroy();

		// The board controller may already be gone during scene teardown, so the validity check
		// guards the unlock.
		if(Singleton<TutorialBoardController>.IsInstanceValid)
		{
			Singleton<TutorialBoardController>.Instance.UnLockBoard();
		}

		// Unsubscribe necessary events
		LinkAndDestroyEffect.OnLaunchedDestructionAnimation -= HandleOnLaunchedDestructionAnimation;
		// Static events keep a reference to this item; without unsubscribing, the handlers would
		// run on a destroyed object.
		DestroyEffect.OnDestroyEffectCanceled -= HandleOnDestroyEffectCanceled;

		// Stops this item through the tutorial manager, if one is found, when the item is
		// destroyed.
		StopAllGroup();

		// Only shown when the game singleton still exists; during teardown it may not.
		if (Singleton<SWGame>.IsInstanceValid && showCancelButtonAfterUse)
		{
			Singleton<SWGame>.Instance.UI.ShowPowerUpCancelButton();
		}

		// The false argument is passed where the lock item passes true, so the two calls are not
		// interchangeable.
		if(deactivateAllPowerUpAfterUse && Singleton<TutorialGameUIController>.IsInstanceValid)
		{
			Singleton<TutorialGameUIController>.Instance.DeactivateAllPowerUps(false);
		}
	}
 
	/// <summary>
	/// Does nothing when tiles is null, leaving the board as it was and tutorialFinished false.
	/// </summary>
	public override void PlayTutorial()
	{
		if (tiles == null)
		{
			return;
		}
		
		// Lock tiles and unlock only the specified ones
		Singleton<TutorialBoardController>.Instance.LockTilesLayer(false, true, true);
		// Must follow the full lock above, otherwise the lock would cover the tiles just unlocked.
		Singleton<TutorialBoardController>.Instance.UnlockTiles(tiles);
		// Play the hand tutorial effect
		Singleton<TutorialBoardController>.Instance.ActivateLinkAndDestroyTutorialHelper(tiles.Count);
		// Launch the Way Hand
		Singleton<TutorialBoardController>.Instance.LaunchWayHelperHand(tiles, handAnimationSpeed);

		//If we force stable board then we cannot move unlocked tiles after
		if(forceStableBoard && Singleton<Match3Manager>.IsInstanceValid)
		{
			// Runs only when forceStableBoard is set and the match-3 manager exists.
			Singleton<Match3Manager>.Instance.logic.UnstableLock = 0;
		}

		// Subscribe to needed events
		LinkAndDestroyEffect.OnLaunchedDestructionAnimation += HandleOnLaunchedDestructionAnimation;
		// Subscribed last, after the board is prepared, so a launch is only counted once the
		// helper is set up.
		DestroyEffect.OnDestroyEffectCanceled += HandleOnDestroyEffectCanceled;
	}


	void Update()
	{
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	/// <summary>
	/// Currently only filters for link-and-destroy effects and takes no further action.
	/// </summary>
	private void HandleOnDestroyEffectCanceled(DestroyEffect effect)
	{
		LinkAndDestroyEffect droidEffect = effect as LinkAndDestroyEffect;
		if (droidEffect == null)
		{
			return;
		}
	}

	/// <summary>
	/// Any launched destruction animation ends this item, whichever effect raised it.
	/// </summary>
	private void HandleOnLaunchedDestructionAnimation(LinkAndDestroyEffect effect)
	{		
		tutorialFinished = true;
	}

	private void StopAllGroup()
	{
		// Get the tutorial manager
		TutorialsManager tutorialManager = GetTutorialManager();
		
		if (tutorialManager != null)
		{		
			tutorialManager.StopTutorialItem(ItemId);
		}
	}
}
