using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// When the player has no move left, the tiles that can be shuffled swap places until the board
/// has a move and no line made. The tiles slide to their new pieces (IsBoardReshuffling), then the
/// board settles (IsBoardPostShuffleStabilizing until the next stable board). Mechanics block the
/// shuffle while they act (BlockShuffle / UnblockShuffle); a shuffle asked meanwhile waits.
/// </summary>
public class BoardShuffleController : MonoBehaviour
{
	public static event Action OnBoardShuffleRequired;

	public float shuffleMoveDuration = 0.4f;
	public int maxShuffleAttempts = 100;
	/// <summary>
	/// Shuffles in a row without a move made before giving up (the board has no move to make).
	/// </summary>
	public int maxConsecutiveShuffles = 3;

	private readonly List<object> blockers = new List<object>();
	private bool isBoardReshuffling;
	private bool isBoardPostShuffleStabilizing;
	private bool isShufflePending;
	private int consecutiveShuffles;

	public bool IsBoardReshuffling
	{
		get { return isBoardReshuffling; }
	}

	public bool IsBoardPostShuffleStabilizing
	{
		get { return isBoardPostShuffleStabilizing; }
	}

	public bool IsBlocked
	{
		get { return blockers.Count > 0; }
	}

	public void BlockShuffle(object owner)
	{
		if (!blockers.Contains(owner))
		{
			blockers.Add(owner);
		}
	}

	public void UnblockShuffle(object owner)
	{
		blockers.Remove(owner);
		if (blockers.Count == 0 && isShufflePending && Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	private void OnEnable()
	{
		Match3Logic.OnStableBoard += HandleOnStableBoard;
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
	}

	private void OnDisable()
	{
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		consecutiveShuffles = 0;
	}

	private void HandleOnStableBoard()
	{
		isBoardPostShuffleStabilizing = false;
	}

	/// <summary>
	/// Asked by the logic on a stable board without moves. False when the shuffle must wait or no
	/// shuffle can give the board a move.
	/// </summary>
	public bool RequestShuffle()
	{
		if (isBoardReshuffling)
		{
			return true;
		}
		if (consecutiveShuffles >= maxConsecutiveShuffles)
		{
			Debug.LogWarning("[BoardShuffleController] No shuffle gives the board a move");
			return false;
		}
		if (IsBlocked)
		{
			isShufflePending = true;
			return false;
		}
		isShufflePending = false;
		if (CountShuffleableTiles() < 2)
		{
			return false;
		}
		consecutiveShuffles++;
		if (OnBoardShuffleRequired != null)
		{
			OnBoardShuffleRequired();
		}
		StartCoroutine(Shuffle());
		return true;
	}

	private IEnumerator Shuffle()
	{
		BoardData data = Match3Manager.Instance.boardData;
		if (data == null)
		{
			yield break;
		}

		List<Match3BoardPiece> pieces = new List<Match3BoardPiece>();
		List<AbstractTile> tiles = new List<AbstractTile>();
		data.ApplyActionToAll(piece =>
		{
			Match3BoardPiece m3Piece = piece as Match3BoardPiece;
			if (m3Piece != null && IsShuffleable(m3Piece.Tile))
			{
				pieces.Add(m3Piece);
				tiles.Add(m3Piece.Tile);
			}
		});
		if (tiles.Count < 2)
		{
			Debug.LogWarning("[BoardShuffleController] Not enough tiles to shuffle");
			yield break;
		}

		isBoardReshuffling = true;
		Match3Manager.Instance.logic.IsBoardStable = false;

		// New places: shuffled until a move exists and no line is made.
		List<AbstractTile> order = new List<AbstractTile>(tiles);
		for (int attempt = 0; attempt < maxShuffleAttempts; attempt++)
		{
			ShuffleList(order);
			Assign(pieces, order);
			bool hasLine = Match3Manager.Instance.logic.matchesFinder.FindMatches(data).Count > 0;
			if (!hasLine && Match3Manager.Instance.logic.matchesFinder.HasPossibleMatches())
			{
				break;
			}
		}

		// Slide to the new pieces.
		List<Vector3> starts = new List<Vector3>();
		foreach (AbstractTile tile in order)
		{
			starts.Add(tile.transform.localPosition);
			tile.isTileSwitching = true;
		}
		float elapsed = 0f;
		while (elapsed < shuffleMoveDuration)
		{
			elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(elapsed / Mathf.Max(shuffleMoveDuration, 0.0001f));
			for (int i = 0; i < order.Count; i++)
			{
				if (order[i] != null)
				{
					Vector3 target = pieces[i].LocalPosition;
					target.z = starts[i].z;
					order[i].transform.localPosition = Vector3.Lerp(starts[i], target, t);
				}
			}
			yield return null;
		}
		for (int i = 0; i < order.Count; i++)
		{
			if (order[i] != null)
			{
				order[i].isTileSwitching = false;
				pieces[i].ResetTilePosition();
			}
		}

		isBoardReshuffling = false;
		isBoardPostShuffleStabilizing = true;
		Match3Manager.Instance.logic.TryCheckStableBoard();
	}

	private static int CountShuffleableTiles()
	{
		BoardData data = Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
		int count = 0;
		if (data != null)
		{
			data.ApplyActionToAll(piece =>
			{
				if (piece is Match3BoardPiece && IsShuffleable(piece.Tile))
				{
					count++;
				}
			});
		}
		return count;
	}

	private static void Assign(List<Match3BoardPiece> pieces, List<AbstractTile> order)
	{
		for (int i = 0; i < pieces.Count; i++)
		{
			pieces[i].Tile = order[i];
		}
	}

	private static void ShuffleList(List<AbstractTile> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			AbstractTile swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	/// <summary>
	/// Tiles of colour that the player can move and that are at rest.
	/// </summary>
	public static bool IsShuffleable(AbstractTile tile)
	{
		return tile != null && tile.canBeShuffled && tile.IsUserMoveable && !tile.isDestroying && !tile.IsMoving
			&& !tile.IsMatched && !tile.isTileSwitching && tile.BoardPiece != null && !tile.BoardPiece.IsBlocked;
	}
}
