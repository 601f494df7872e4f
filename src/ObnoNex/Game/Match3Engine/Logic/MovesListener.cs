using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Counts the player's moves for a mechanic that acts every few moves. When the count is reached,
/// at the next stable board (in the order of its priority among the stable-board handlers), it
/// raises OnStableBoardMovesCompleted with the callback the handler must call when done.
/// Without manualReset the count starts again by itself; with it, the owner sets the next count.
/// </summary>
public class MovesListener : MonoBehaviour
{
	public event Action<Action> OnStableBoardMovesCompleted;
	public event Action OnNewMove;

	private EventPriority priority;
	private int movesToEvent = 1;
	private int pendingMovesToEvent = 1;
	private bool manualReset;
	private bool movedSinceEvent;
	private bool isRegistered;

	public void Init(EventPriority _priority, int _movesToEvent, bool _manualReset)
	{
		priority = _priority ?? new EventPriority();
		movesToEvent = Mathf.Max(1, _movesToEvent);
		pendingMovesToEvent = movesToEvent;
		manualReset = _manualReset;
		movedSinceEvent = false;

		if (!isRegistered && Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.AddToPriorizedStableBoard(priority, HandleOnStableBoard);
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
			isRegistered = true;
		}
	}

	private void OnDestroy()
	{
		if (isRegistered)
		{
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
			if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
			{
				Match3Manager.Instance.logic.RemoveFromPriorizedStableBoard(HandleOnStableBoard);
			}
		}
	}

	public int GetPendingMovesToEvent()
	{
		return pendingMovesToEvent;
	}

	public void SetMovesToEvent(int moves)
	{
		movesToEvent = Mathf.Max(1, moves);
		pendingMovesToEvent = moves;
	}

	/// <summary>
	/// More moves before the event.
	/// </summary>
	public void AddMovesToEnvent(int moves)
	{
		pendingMovesToEvent += moves;
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		pendingMovesToEvent--;
		movedSinceEvent = true;
		if (OnNewMove != null)
		{
			OnNewMove();
		}
	}

	private void HandleOnStableBoard(Action onFinish)
	{
		if (!movedSinceEvent || pendingMovesToEvent > 0 || OnStableBoardMovesCompleted == null || !isActiveAndEnabled)
		{
			if (onFinish != null)
			{
				onFinish();
			}
			return;
		}

		movedSinceEvent = false;
		if (!manualReset)
		{
			pendingMovesToEvent = movesToEvent;
		}
		OnStableBoardMovesCompleted(onFinish);
	}
}
