using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Orders what the board mechanics do after each move and each destroyed tile. A mechanic that
/// hears OnNewMove or OnAnyTileDestroyed locks a turn with its work instead of doing it at once;
/// the director runs the queued work by turn state, then priority, then arrival order:
/// - move turns run one at a time, each holding the turn until its owner calls UnlockMoveTurn;
/// - destroy turns run at the end of the frame and release themselves.
/// While turns are pending the board is not stable.
/// </summary>
public class Match3TurnDirector : MonoBehaviour
{
	#region Types
	public enum TurnStates
	{
		Basic = 0,
		Late = 1,
		Final = 2
	}

	private class TurnLock
	{
		public object owner;
		public TurnStates state;
		public int priority;
		public Action action;
		public int sequence;
		public bool running;
	}
	#endregion

	#region Events
	/// <summary>
	/// A move was made: the two tiles switched (the second may be null).
	/// </summary>
	public static event Action<AbstractTile, AbstractTile> OnNewMove;

	/// <summary>
	/// A tile left the board destroyed.
	/// </summary>
	public static event Action<AbstractTile> OnAnyTileDestroyed;

	/// <summary>
	/// A tile entered the board while playing (spawned, created by a match or an effect).
	/// </summary>
	public static event Action<AbstractTile> OnTileCreated;
	#endregion

	private readonly List<TurnLock> moveTurns = new List<TurnLock>();
	private readonly List<TurnLock> destroyTurns = new List<TurnLock>();
	private int sequenceCounter;
	private bool isProcessing;

	/// <summary>
	/// Tiles already announced as destroyed, so a tile is announced once.
	/// </summary>
	private static readonly HashSet<AbstractTile> destroyedTiles = new HashSet<AbstractTile>();

	static Match3TurnDirector()
	{
		EngineHost.OnReset += ClearDestroyedTiles;
	}

	public bool HasPendingTurns
	{
		get { return moveTurns.Count > 0 || destroyTurns.Count > 0; }
	}

	#region Raise
	public static void RaiseNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		if (OnNewMove != null)
		{
			OnNewMove(firstTile, secondTile);
		}
		ProcessNow();
	}

	/// <summary>
	/// Announces a destroyed tile once: the piece it was on loses it and is hit, then listeners hear it.
	/// </summary>
	public static void RaiseTileDestroyed(AbstractTile tile)
	{
		if (ReferenceEquals(tile, null) || destroyedTiles.Contains(tile))
		{
			return;
		}
		destroyedTiles.Add(tile);

		AbstractBoardPiece piece = tile.BoardPiece;
		if (piece != null)
		{
			if (piece.Tile == tile)
			{
				piece.Tile = null;
			}
			if (!(piece is CharacterEmptyBoardPiece))
			{
				piece.HitPiece();
			}
		}

		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.HandleTileDestroyed(tile);
		}

		if (OnAnyTileDestroyed != null)
		{
			OnAnyTileDestroyed(tile);
		}
	}

	public static void RaiseTileCreated(AbstractTile tile)
	{
		if (tile == null)
		{
			return;
		}
		destroyedTiles.Remove(tile);
		if (OnTileCreated != null)
		{
			OnTileCreated(tile);
		}
	}

	/// <summary>
	/// Forgets every announced tile (a new level starts).
	/// </summary>
	public static void ClearDestroyedTiles()
	{
		destroyedTiles.Clear();
	}

	private static void ProcessNow()
	{
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.match3TurnDirector != null)
		{
			Match3Manager.Instance.match3TurnDirector.ProcessMoveTurns();
		}
	}
	#endregion

	#region Locks
	/// <summary>
	/// Queues work for the move turn; the owner must call UnlockMoveTurn when it is done.
	/// </summary>
	public void LockMoveTurn(object owner, TurnStates state, int priority, Action action)
	{
		moveTurns.Add(CreateLock(owner, state, priority, action));
		SetBoardUnstable();
	}

	public void UnlockMoveTurn(object owner, TurnStates state)
	{
		TurnLock turn = FindLock(moveTurns, owner, state);
		if (turn != null)
		{
			moveTurns.Remove(turn);
		}
		if (!isProcessing)
		{
			ProcessMoveTurns();
		}
		CheckFinished();
	}

	/// <summary>
	/// Queues work for the destroy turn; it runs at the end of the frame and releases itself.
	/// </summary>
	public void LockDestroyTurn(object owner, TurnStates state, int priority, Action action)
	{
		destroyTurns.Add(CreateLock(owner, state, priority, action));
		SetBoardUnstable();
	}

	/// <summary>
	/// Drops every pending turn (the board ends).
	/// </summary>
	public void ClearTurns()
	{
		moveTurns.Clear();
		destroyTurns.Clear();
	}

	private TurnLock CreateLock(object owner, TurnStates state, int priority, Action action)
	{
		return new TurnLock { owner = owner, state = state, priority = priority, action = action, sequence = sequenceCounter++ };
	}

	private static TurnLock FindLock(List<TurnLock> turns, object owner, TurnStates state)
	{
		TurnLock found = null;
		foreach (TurnLock turn in turns)
		{
			if (turn.owner == owner && turn.state == state)
			{
				// The running one first, then the oldest.
				if (turn.running)
				{
					return turn;
				}
				if (found == null)
				{
					found = turn;
				}
			}
		}
		return found;
	}

	private static int CompareLocks(TurnLock a, TurnLock b)
	{
		int result = ((int)a.state).CompareTo((int)b.state);
		if (result == 0)
		{
			result = a.priority.CompareTo(b.priority);
		}
		if (result == 0)
		{
			result = a.sequence.CompareTo(b.sequence);
		}
		return result;
	}
	#endregion

	#region Processing
	private void LateUpdate()
	{
		ProcessDestroyTurns();
		ProcessMoveTurns();
	}

	/// <summary>
	/// Runs the queued move turns in order, one at a time: the next starts when the running one is
	/// unlocked (an owner may unlock inside its own work).
	/// </summary>
	public void ProcessMoveTurns()
	{
		if (isProcessing)
		{
			return;
		}
		isProcessing = true;
		try
		{
			int guard = 0;
			while (moveTurns.Count > 0 && guard++ < 1000)
			{
				moveTurns.Sort(CompareLocks);
				TurnLock current = moveTurns[0];
				if (current.running)
				{
					break;
				}
				current.running = true;
				Execute(current);
			}
		}
		finally
		{
			isProcessing = false;
		}
		CheckFinished();
	}

	private void ProcessDestroyTurns()
	{
		int guard = 0;
		while (destroyTurns.Count > 0 && guard++ < 1000)
		{
			destroyTurns.Sort(CompareLocks);
			TurnLock current = destroyTurns[0];
			destroyTurns.RemoveAt(0);
			Execute(current);
		}
		CheckFinished();
	}

	private static void Execute(TurnLock turn)
	{
		if (turn.action == null)
		{
			return;
		}
		// An owner destroyed since it locked the turn has nothing left to do.
		UnityEngine.Object unityOwner = turn.owner as UnityEngine.Object;
		if (!ReferenceEquals(unityOwner, null) && unityOwner == null)
		{
			return;
		}
		try
		{
			turn.action();
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}

	/// <summary>
	/// Work released by a destroyed owner is dropped, so a turn cannot stall forever.
	/// </summary>
	private void DropDeadOwners(List<TurnLock> turns)
	{
		turns.RemoveAll(turn =>
		{
			UnityEngine.Object unityOwner = turn.owner as UnityEngine.Object;
			return !ReferenceEquals(unityOwner, null) && unityOwner == null;
		});
	}

	private void CheckFinished()
	{
		DropDeadOwners(moveTurns);
		DropDeadOwners(destroyTurns);
		if (!HasPendingTurns && Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	private static void SetBoardUnstable()
	{
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.IsBoardStable = false;
		}
	}
	#endregion

	private void OnDestroy()
	{
		destroyedTiles.Clear();
	}
}
