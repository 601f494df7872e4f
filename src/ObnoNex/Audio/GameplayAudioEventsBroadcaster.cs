/*
 * Routes the board's gameplay events to abstract handlers that a game-specific subclass fills with
 * its audio. Awake attaches every handler to the board's static events and to this class's own
 * private static events, and OnDestroy detaches the same set, so handlers run only while an
 * instance lives. Board code with no event of its own raises the private events through the static
 * Notify methods. With no instance alive, those calls reach no handler.
 */
using System;
using UnityEngine;

/// <summary>
/// Listens to the board's gameplay events (switches, falls, shuffles, special combinations, the
/// end of the level) and lets the game's subclass send the audio event of each one. The board code
/// that has no event of its own reports combinations and bounces through the Notify methods.
/// </summary>
public abstract class GameplayAudioEventsBroadcaster : MonoBehaviour
{
	#region Static events

	/// <summary>
	/// These are private and static, so only the Notify methods below raise them. The handlers of
	/// every live instance share one invocation list.
	/// </summary>
	private static event Action<AbstractTile, AbstractTile> OnDirectionalWithDirectionalDestroyed;
	private static event Action OnCBombCBombDestroyed;
	private static event Action OnDirectWithBombDestroyed;
	private static event Action OnDestroyLastFoundMatches;
	private static event Action<TileBounceEffect> OnTileBounced;

	/// <summary>
	/// The two tiles are passed unchanged to HandleOnDirectionalWithDirectionalDestroyed on every
	/// live instance.
	/// </summary>
	public static void NotifyDirectionalWithDirectionalDestroyed(AbstractTile directionalOne, AbstractTile directionalTwo)
	{
		// The null check means a call made while no broadcaster instance is subscribed does
		// nothing.
		if (OnDirectionalWithDirectionalDestroyed != null) OnDirectionalWithDirectionalDestroyed(directionalOne, directionalTwo);
	}

	public static void NotifyColorBombWithColorBombDestroyed()
	{
		if (OnCBombCBombDestroyed != null) OnCBombCBombDestroyed();
	}

	public static void NotifyDirectionalWithBombDestroyed()
	{
		if (OnDirectWithBombDestroyed != null) OnDirectWithBombDestroyed();
	}

	/// <summary>
	/// The bounce effect object goes straight to HandleOnTileBounced; nothing here reads it.
	/// </summary>
	public static void NotifyTileBounced(TileBounceEffect bounce)
	{
		if (OnTileBounced != null) OnTileBounced(bounce);
	}

	#endregion

	#region Unity Callbacks

	/// <summary>
	/// An override must call base, or none of the handlers get attached and the subclass stays
	/// silent.
	/// </summary>
	protected virtual void Awake()
	{
		BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
		BoardAnimations.OnUserTilesSwitchReturned += HandleOnUserTilesSwitchBad;
		TileGravityController.OnCompletedFall += HandleOnCompletedFall;
		BoardShuffleController.OnBoardShuffleRequired += HandleOnBoardShuffleRequired;
		Match3Logic.OnWinGame += HandleOnWinGame;
		Match3Logic.OnLoseGame += HandleOnLoseGame;
		OnDirectionalWithDirectionalDestroyed += HandleOnDirectionalWithDirectionalDestroyed;
		OnCBombCBombDestroyed += HandleOnCBombCBombDestroyed;
		OnDirectWithBombDestroyed += HandleOnDirectWithBombDestroyed;
		OnDestroyLastFoundMatches += HandleOnDestroyLastFoundMatches;
		OnTileBounced += HandleOnTileBounced;
	}

	/// <summary>
	/// This must mirror Awake exactly. A handler left on a static event would still be called after
	/// this component is destroyed.
	/// </summary>
	protected virtual void OnDestroy()
	{
		BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
		BoardAnimations.OnUserTilesSwitchReturned -= HandleOnUserTilesSwitchBad;
		TileGravityController.OnCompletedFall -= HandleOnCompletedFall;
		BoardShuffleController.OnBoardShuffleRequired -= HandleOnBoardShuffleRequired;
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Match3Logic.OnLoseGame -= HandleOnLoseGame;
		OnDirectionalWithDirectionalDestroyed -= HandleOnDirectionalWithDirectionalDestroyed;
		OnCBombCBombDestroyed -= HandleOnCBombCBombDestroyed;
		OnDirectWithBombDestroyed -= HandleOnDirectWithBombDestroyed;
		OnDestroyLastFoundMatches -= HandleOnDestroyLastFoundMatches;
		OnTileBounced -= HandleOnTileBounced;
	}

	#endregion

	#region Event handlers

	protected abstract void HandleOnDirectionalWithDirectionalDestroyed(AbstractTile directionalOne, AbstractTile directionalTwo);

	protected abstract void HandleOnCBombCBombDestroyed();

	protected abstract void HandleOnDirectWithBombDestroyed();

	/// <summary>
	/// It is attached to BoardAnimations.OnUserTilesSwitchReturned, so it runs when a user's switch
	/// comes back.
	/// </summary>
	protected abstract void HandleOnUserTilesSwitchBad(AbstractTile arg1, AbstractTile arg2);

	protected abstract void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2);

	protected abstract void HandleOnCompletedFall();

	protected abstract void HandleOnDestroyLastFoundMatches();

	protected abstract void HandleOnWinGame();

	protected abstract void HandleOnLoseGame();

	protected abstract void HandleOnBoardShuffleRequired();

	protected abstract void HandleOnTileBounced(TileBounceEffect bounce);

	#endregion
}
