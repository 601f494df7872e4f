using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The player's move: two side-by-side tiles switch places. The switch stands when it makes a
/// line, when both tiles are special, or when one is a colour bomb; otherwise the tiles go back.
/// A move that stands is announced (OnUserPerformedNewMove, then Match3TurnDirector.OnNewMove) and
/// the logic resolves it.
/// </summary>
public class BoardAnimations : MonoBehaviour
{
	public static event Action<AbstractTile, AbstractTile> OnUserStartedTilesSwitch;
	public static event Action<AbstractTile, AbstractTile> OnUserTilesSwitchReturned;
	public static event Action<AbstractTile, AbstractTile> OnUserPerformedNewMove;

	private int switchesRunning;

	public bool IsSwitching
	{
		get { return switchesRunning > 0; }
	}

	private float SwitchDuration
	{
		get
		{
			Match3Configuration configuration = Match3Manager.IsInstanceValid ? Match3Manager.Instance.configuration : null;
			return configuration != null ? Mathf.Max(0f, configuration.tileSwitch_duration) : 0.2f;
		}
	}

	#region Try
	/// <summary>
	/// Switches the tile with its neighbour in that direction.
	/// </summary>
	public bool TryToMoveTile(AbstractTile tile, TileMoveDirection direction)
	{
		if (tile == null)
		{
			return false;
		}
		Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
		if (piece == null)
		{
			return false;
		}
		Match3BoardPiece target = piece.GetNeighbor(ToLinkType(direction));
		return target != null && TryToMoveTile(tile, target.Tile);
	}

	/// <summary>
	/// Starts the switch of two side-by-side tiles; false when it is not allowed now.
	/// </summary>
	public bool TryToMoveTile(AbstractTile tile, AbstractTile otherTile)
	{
		if (!CanSwitch(tile, otherTile))
		{
			return false;
		}
		StartCoroutine(SwitchTiles(tile, otherTile));
		return true;
	}

	public static Match3BoardPiece.LinkType ToLinkType(TileMoveDirection direction)
	{
		switch (direction)
		{
			case TileMoveDirection.Top: return Match3BoardPiece.LinkType.Top;
			case TileMoveDirection.Right: return Match3BoardPiece.LinkType.Right;
			case TileMoveDirection.Bottom: return Match3BoardPiece.LinkType.Bottom;
			case TileMoveDirection.Left: return Match3BoardPiece.LinkType.Left;
		}
		return Match3BoardPiece.LinkType.Count;
	}

	/// <summary>
	/// Both tiles rest on orthogonal neighbour pieces, the player may move them and the board is
	/// ready for a move.
	/// </summary>
	public bool CanSwitch(AbstractTile tile, AbstractTile otherTile)
	{
		if (tile == null || otherTile == null || tile == otherTile || IsSwitching)
		{
			return false;
		}
		if (!MatchesFinder.IsMovableTile(tile) || !MatchesFinder.IsMovableTile(otherTile))
		{
			return false;
		}
		Match3Logic logic = Match3Manager.Instance.logic;
		if (logic == null || !logic.CanPlayerMove())
		{
			return false;
		}
		BoardCoord a = tile.BoardPiece.BoardPosition;
		BoardCoord b = otherTile.BoardPiece.BoardPosition;
		int distance = Mathf.Abs(a.row - b.row) + Mathf.Abs(a.col - b.col);
		return distance == 1 && tile.BoardPiece.Board == otherTile.BoardPiece.Board;
	}
	#endregion

	#region Switch
	private IEnumerator SwitchTiles(AbstractTile tile, AbstractTile otherTile)
	{
		switchesRunning++;
		Match3Logic logic = Match3Manager.Instance.logic;
		logic.IsBoardStable = false;
		if (Match3Manager.Instance.hintsController != null)
		{
			Match3Manager.Instance.hintsController.StopHintTiles(this, false);
		}

		Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
		Match3BoardPiece otherPiece = otherTile.BoardPiece as Match3BoardPiece;
		tile.isTileSwitching = true;
		otherTile.isTileSwitching = true;

		if (OnUserStartedTilesSwitch != null)
		{
			OnUserStartedTilesSwitch(tile, otherTile);
		}

		yield return StartCoroutine(MoveTiles(tile, otherTile, otherPiece.LocalPosition, piece.LocalPosition));

		// The tiles take each other's piece.
		piece.Tile = otherTile;
		otherPiece.Tile = tile;
		tile.BoardPiece = otherPiece;
		otherTile.BoardPiece = piece;

		if (IsValidMove(tile, otherTile))
		{
			tile.isTileSwitching = false;
			otherTile.isTileSwitching = false;
			tile.wasTappedFirst = true;
			otherTile.wasTappedFirst = false;
			tile.theOtherTileSwitched = otherTile;
			otherTile.theOtherTileSwitched = tile;
			switchesRunning--;

			if (OnUserPerformedNewMove != null)
			{
				OnUserPerformedNewMove(tile, otherTile);
			}
			logic.HandleNewMove(tile, otherTile);
		}
		else
		{
			yield return StartCoroutine(MoveTiles(tile, otherTile, piece.LocalPosition, otherPiece.LocalPosition));
			piece.Tile = tile;
			otherPiece.Tile = otherTile;
			tile.BoardPiece = piece;
			otherTile.BoardPiece = otherPiece;
			tile.isTileSwitching = false;
			otherTile.isTileSwitching = false;
			switchesRunning--;

			if (OnUserTilesSwitchReturned != null)
			{
				OnUserTilesSwitchReturned(tile, otherTile);
			}
			logic.TryCheckStableBoard();
		}
	}

	/// <summary>
	/// Slides both tiles to the given board positions (z kept).
	/// </summary>
	private IEnumerator MoveTiles(AbstractTile tile, AbstractTile otherTile, Vector3 tileTarget, Vector3 otherTarget)
	{
		Vector3 tileStart = tile.transform.localPosition;
		Vector3 otherStart = otherTile.transform.localPosition;
		tileTarget.z = tileStart.z;
		otherTarget.z = otherStart.z;

		float duration = SwitchDuration;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			if (tile == null || otherTile == null)
			{
				yield break;
			}
			elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(elapsed / duration);
			tile.transform.localPosition = Vector3.Lerp(tileStart, tileTarget, t);
			otherTile.transform.localPosition = Vector3.Lerp(otherStart, otherTarget, t);
			yield return null;
		}
		if (tile != null)
		{
			tile.transform.localPosition = tileTarget;
		}
		if (otherTile != null)
		{
			otherTile.transform.localPosition = otherTarget;
		}
	}

	/// <summary>
	/// After the switch: two special tiles, a colour bomb, or a new line make the move stand.
	/// </summary>
	private bool IsValidMove(AbstractTile tile, AbstractTile otherTile)
	{
		if (tile.isTrigger && otherTile.isTrigger)
		{
			return true;
		}
		if (tile is ColorBombTile || otherTile is ColorBombTile)
		{
			return true;
		}
		BoardData data = Match3Manager.Instance.boardData;
		MatchesFinder finder = Match3Manager.Instance.logic.matchesFinder;
		return finder.IsTileInMatch(data, tile, true) || finder.IsTileInMatch(data, otherTile, true);
	}
	#endregion
}
