using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Makes the board bigger: the board's ExpandableBoardPieces start hidden and all open at once when
/// destroyTiles.number tiles matching destroyTiles have been destroyed (a pair with no number only
/// opens through ExtendBoard, e.g. from a character). OnPreAwakeAllExpandableBoardPieces is raised
/// delayBeforeAwake seconds before they open, so the scenery can play its animation.
/// </summary>
public class BoardExtenderController : AbstractBoardController
{
	public static event Action<List<ExpandableBoardPiece>> OnPreAwakeAllExpandableBoardPieces;
	public static event Action<List<ExpandableBoardPiece>> OnAllExpandableBoardPiecesAwaken;
	/// <summary>
	/// (tiles still to destroy before the board opens).
	/// </summary>
	public static event Action<int> OnDestroyTilesChanged;

	public DestroyTilesPair destroyTiles = new DestroyTilesPair();
	public float delayBeforeAwake = 1f;

	private List<ExpandableBoardPiece> expandablePieces = new List<ExpandableBoardPiece>();
	private int tilesLeft;
	private bool isExtended;
	private bool isExtending;

	public override void InitComponent()
	{
		base.InitComponent();
		expandablePieces = new List<ExpandableBoardPiece>();
		if (ParentBoard != null)
		{
			expandablePieces.AddRange(ParentBoard.GetComponentsInChildren<ExpandableBoardPiece>(true));
		}
		tilesLeft = destroyTiles != null ? destroyTiles.number : 0;
		if (tilesLeft > 0)
		{
			Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		}
	}

	private void OnDestroy()
	{
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
	}

	/// <summary>
	/// Sets how many tiles are still to destroy before the board opens (tutorials); 0 opens it.
	/// </summary>
	public void SetCurrentDestroyTiles(int tiles)
	{
		SetTilesLeft(tiles);
	}

	private void SetTilesLeft(int tiles)
	{
		tilesLeft = Mathf.Max(0, tiles);
		if (OnDestroyTilesChanged != null)
		{
			OnDestroyTilesChanged(tilesLeft);
		}
		if (tilesLeft == 0)
		{
			ExtendBoard();
		}
	}

	private void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		if (isExtended || isExtending || tile == null || tilesLeft <= 0)
		{
			return;
		}
		if (ParentBoard != null && Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.ActiveBoard != ParentBoard)
		{
			return;
		}
		if (destroyTiles.Matches(tile))
		{
			SetTilesLeft(tilesLeft - 1);
		}
	}

	/// <summary>
	/// Opens every expandable piece of the board (once).
	/// </summary>
	public void ExtendBoard()
	{
		if (isExtended || isExtending)
		{
			return;
		}
		isExtending = true;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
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
