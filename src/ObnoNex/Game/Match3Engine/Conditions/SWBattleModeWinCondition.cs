/*
 * Tracks a versus goal by recounting, over the whole board, how many battle pieces the player side
 * owns. InitComponent takes a first count and subscribes to owner changes. Each change recounts,
 * refreshes the goal frame with what is left and calls CheckWin, which uses Check against
 * battlePiecesToOwn. ownedByPlayer holds the count that the frame text, Check and the progress
 * value all read.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Versus goal: the player has to own battlePiecesToOwn battle pieces of the board at the same
/// time (a piece changes owner when a tile is destroyed on it in that side's turn).
/// </summary>
public class SWBattleModeWinCondition : AbstractWinCondition
{
	public int battlePiecesToOwn;
	public Sprite goalThumbnail;
	public string player01Key;
	public string player02Key;

	/// <summary>
	/// Last full-board count of player-owned battle pieces; only InitComponent and the owner-change
	/// handler set it.
	/// </summary>
	private int ownedByPlayer;

	public override string messageError
	{
		get { return CheckErrors() ? "SWBattleModeWinCondition: no battle pieces to own" : string.Empty; }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		ownedByPlayer = CountOwnedByPlayer();
		// Removing before adding keeps a repeated InitComponent from subscribing the handler
		// twice.
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged -= HandleOnBattleBoardPieceOwnerChanged;
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged += HandleOnBattleBoardPieceOwnerChanged;
	}

	private void OnDestroy()
	{
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged -= HandleOnBattleBoardPieceOwnerChanged;
	}

	/// <summary>
	/// Pieces the player still has to win.
	/// </summary>
	public int GetCurrentTilesToReach()
	{
		// Clamped at 0, so 7 owned against a target of 5 shows 0, not -2.
		return Mathf.Max(0, battlePiecesToOwn - ownedByPlayer);
	}

	private static int CountOwnedByPlayer()
	{
		int owned = 0;
		// With no valid manager or no board data the count is 0.
		if (!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData == null)
		{
			return owned;
		}

		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		for (int row = 0; row < boardData.numRows; row++)
		{
			for (int col = 0; col < boardData.numColumns; col++)
			{
				BattleBoardPiece piece = boardData[row, col] as BattleBoardPiece;
				if (piece != null && piece.ownedBy == BattleBoardPiece.PieceOwnedBy.player)
				{
					owned++;
				}
			}
		}
		return owned;
	}

	private void HandleOnBattleBoardPieceOwnerChanged(BattleBoardPiece piece)
	{
		if (IsReached || !IsOnActiveBoard)
		{
			return;
		}

		// The piece passed in is not used; the whole board is recounted, so several changes in one
		// step are all caught.
		int owned = CountOwnedByPlayer();
		if (owned != ownedByPlayer)
		{
			// Old count minus new: going from 3 owned to 4 gives -1, the same sign as the change
			// in what is left.
			int variation = ownedByPlayer - owned;
			ownedByPlayer = owned;
			UpdateGoalInfo(this, GetCurrentTilesToReach().ToString(), variation.ToString(), null);
		}
		CheckWin();
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(goalThumbnail, GetCurrentTilesToReach().ToString(), false, null);
	}

	public override object[] GetCondition()
	{
		return new object[] { battlePiecesToOwn };
	}

	public override AbstractWinCondition[] GetWinConditions()
	{
		return new AbstractWinCondition[] { this };
	}

	public override bool CheckErrors()
	{
		return battlePiecesToOwn <= 0;
	}

	public override bool Check()
	{
		return ownedByPlayer >= battlePiecesToOwn;
	}

	protected override void UpdateMinimumWinRequirement()
	{
	}

	public override float CalculateObjectiveProgress()
	{
		// Share of the target owned, e.g. 3 of 5 gives 0.6; a target of 0 or less counts as full
		// progress.
		return battlePiecesToOwn > 0 ? Mathf.Clamp01((float)ownedByPlayer / battlePiecesToOwn) : 1f;
	}
}
