using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Joins tunnel entries to exits: a tile that moves out of entry i (in direction, Down by default)
/// comes out of exit i (the last exit when there are fewer exits). Cells are (row, col) in x and y.
/// </summary>
public class TunnelThroughConfiguratorController : AbstractBoardController
{
	public List<Vector2> entryBoardPieces = new List<Vector2>();
	public List<Vector2> exitBoardPieces = new List<Vector2>();
	public DirectionToMoveTile direction = DirectionToMoveTile.Down;

	public override void InitComponent()
	{
		base.InitComponent();
		if (!Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.boardData == null || exitBoardPieces.Count == 0)
		{
			return;
		}

		BoardData boardData = Match3Manager.Instance.boardData;
		Match3BoardPiece.LinkType exitLink = GetLinkType(direction);
		Match3BoardPiece.LinkType entryLink = Match3BoardPiece.GetOppositeLink(exitLink);

		for (int i = 0; i < entryBoardPieces.Count; i++)
		{
			Match3BoardPiece entry = GetPiece(boardData, entryBoardPieces[i]);
			Match3BoardPiece exit = GetPiece(boardData, exitBoardPieces[Mathf.Min(i, exitBoardPieces.Count - 1)]);
			if (entry == null || exit == null)
			{
				Debug.LogError(string.Format("[TunnelThroughConfiguratorController] Tunnel {0} has no piece at its entry or exit", i));
				continue;
			}

			entry.isTunnelPiece = true;
			exit.isTunnelPiece = true;
			entry.SetLink(exitLink, exit);
			exit.SetLink(entryLink, entry);
		}
		Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
	}

	private static Match3BoardPiece GetPiece(BoardData boardData, Vector2 cell)
	{
		int row = Mathf.RoundToInt(cell.x);
		int col = Mathf.RoundToInt(cell.y);
		return boardData.IsValidPos(row, col) ? boardData[row, col] as Match3BoardPiece : null;
	}

	private static Match3BoardPiece.LinkType GetLinkType(DirectionToMoveTile _direction)
	{
		switch (_direction)
		{
			case DirectionToMoveTile.Up: return Match3BoardPiece.LinkType.Top;
			case DirectionToMoveTile.Right: return Match3BoardPiece.LinkType.Right;
			case DirectionToMoveTile.Left: return Match3BoardPiece.LinkType.Left;
		}
		return Match3BoardPiece.LinkType.Bottom;
	}
}
