using System;
using ElmeNex.Core.Utils;

/// <summary>
/// The walls close in: every movesToCompact moves, once the board settles, the board loses a line
/// on the compactSense side and OnWallShouldMove (step number, from 0) moves the wall scenery. It
/// stops when the board can not shrink more (minRowsInBoard / minColsInBoard).
/// </summary>
public class TrashCompactorBoardController : BoardModificatorController
{
	public static event Action<int> OnWallShouldMove;

	public int movesToCompact = 3;
	public BoardModificatorSense compactSense = BoardModificatorSense.RIGHT;

	private int movesDone;
	private int steps;
	private bool pendingCompact;

	public override void InitComponent()
	{
		base.InitComponent();
		movesDone = 0;
		steps = 0;
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
	}

	private void OnDestroy()
	{
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	private void HandleOnNewMove(AbstractTile first, AbstractTile second)
	{
		if (ParentBoard != null && Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.ActiveBoard != ParentBoard)
		{
			return;
		}
		movesDone++;
		if (movesDone >= Math.Max(1, movesToCompact))
		{
			movesDone = 0;
			pendingCompact = true;
		}
	}

	private void Update()
	{
		if (!pendingCompact || !Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.logic == null || !Match3Manager.Instance.logic.IsBoardStable)
		{
			return;
		}
		pendingCompact = false;

		if (!CanModifyBoard(BoardModificatorAction.COMPACT, compactSense))
		{
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
			return;
		}

		if (OnWallShouldMove != null)
		{
			OnWallShouldMove(steps);
		}
		steps++;
		if (ModifyBoard(BoardModificatorAction.COMPACT, compactSense))
		{
			Match3Manager.Instance.logic.IsBoardStable = false;
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}
}
