using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Makes the board bigger: the board's ExpandableBoardPieces start hidden and all open at once,
/// after movesToExtend moves (0: only when ExtendBoard is called, e.g. by a character).
/// OnPreAwakeAllExpandableBoardPieces is raised delayBeforeAwake seconds before they wake, so the
/// scenery can play its animation.
/// </summary>
public class BoardExtenderController : AbstractBoardController
{
	public static event Action<List<ExpandableBoardPiece>> OnPreAwakeAllExpandableBoardPieces;
	public static event Action<List<ExpandableBoardPiece>> OnAllExpandableBoardPiecesAwaken;

	public int movesToExtend;
	public float delayBeforeAwake = 1f;

	private List<ExpandableBoardPiece> expandablePieces = new List<ExpandableBoardPiece>();
	private int movesDone;
	private bool isExtended;
	private bool isExtending;

	public bool IsExtended { get { return isExtended; } }

	public override void InitComponent()
	{
		base.InitComponent();
		expandablePieces = new List<ExpandableBoardPiece>();
		if (ParentBoard != null)
		{
			expandablePieces.AddRange(ParentBoard.GetComponentsInChildren<ExpandableBoardPiece>(true));
		}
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
		if (movesToExtend > 0 && movesDone >= movesToExtend)
		{
			ExtendBoard();
		}
	}

	/// <summary>
	/// Wakes every expandable piece of the board (once).
	/// </summary>
	public void ExtendBoard()
	{
		if (isExtended || isExtending)
		{
			return;
		}
		isExtending = true;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		StartCoroutine(Extend());
	}

	private IEnumerator Extend()
	{
		if (OnPreAwakeAllExpandableBoardPieces != null)
		{
			OnPreAwakeAllExpandableBoardPieces(expandablePieces);
		}
		bool hasLogic = Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.logic != null;
		if (hasLogic)
		{
			Match3Manager.Instance.logic.UnstableLock++;
		}

		if (delayBeforeAwake > 0f)
		{
			yield return new WaitForSeconds(delayBeforeAwake);
		}

		foreach (ExpandableBoardPiece piece in expandablePieces)
		{
			if (piece != null && !piece.isAwaken)
			{
				piece.AwakeBoardPiece();
			}
		}
		isExtended = true;
		isExtending = false;

		if (hasLogic)
		{
			Match3Manager.Instance.logic.UnstableLock--;
			Match3Manager.Instance.logic.IsBoardStable = false;
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
		if (OnAllExpandableBoardPiecesAwaken != null)
		{
			OnAllExpandableBoardPiecesAwaken(expandablePieces);
		}
	}
}
