/*
 * Measures holo-layer progress as how many of the layered pieces found at start have no layers
 * left. InitComponent stores the board's layered pieces in illuminables, fixes the target, takes a
 * first count and subscribes to layer hits, droid clears and stable-board events. Each of these
 * events runs Refresh, which recounts the stored pieces, updates the goal frame when the count
 * moved and calls CheckWin. Pieces that gain layers after InitComponent are never added to the
 * stored list, so they never count.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.BoardPieces;
using UnityEngine;

/// <summary>
/// Holo-layer goal: a layered piece is lit once all its layers are gone. Met when
/// targetIlluminations pieces are lit, or every layered piece of the board when hasToFillAll.
/// </summary>
public class WinIlluminablesOn : AbstractWinCondition
{
	public bool hasToFillAll;
	public int targetIlluminations;
	public Sprite thumbnail;

	[HideInInspector]
	public int currentIlluminations;

	/// <summary>
	/// Filled only by FindIlluminables; CheckErrors reports an error when it is still empty after
	/// init.
	/// </summary>
	private readonly List<AbstractBoardPiece> illuminables = new List<AbstractBoardPiece>();

	public override string messageError
	{
		get { return CheckErrors() ? "WinIlluminablesOn: no holo-layers on the board" : string.Empty; }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		FindIlluminables();
		// hasToFillAll, or a target of 0 or less, makes the target the number of stored pieces,
		// e.g. 12 layered pieces with a target of 0 gives 12.
		if (hasToFillAll || targetIlluminations <= 0)
		{
			targetIlluminations = illuminables.Count;
		}
		// Pieces are only stored when they have more than 0 layers, so this first count comes out
		// 0.
		currentIlluminations = CountLit();

		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnIlluminableChanged;
		LayeredBoardPiece.OnLayeredBoardPieceHit += HandleOnIlluminableChanged;
		IlluminableDroidBoardPiece.OnLayeredBoardPieceCleared -= HandleOnIlluminableChanged;
		IlluminableDroidBoardPiece.OnLayeredBoardPieceCleared += HandleOnIlluminableChanged;
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3Logic.OnStableBoard += HandleOnStableBoard;
	}

	private void OnDestroy()
	{
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnIlluminableChanged;
		IlluminableDroidBoardPiece.OnLayeredBoardPieceCleared -= HandleOnIlluminableChanged;
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
	}

	private void FindIlluminables()
	{
		illuminables.Clear();
		if (!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData == null)
		{
			return;
		}

		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		for (int row = 0; row < boardData.numRows; row++)
		{
			for (int col = 0; col < boardData.numColumns; col++)
			{
				AbstractBoardPiece piece = boardData[row, col];
				if (LayersOf(piece) > 0)
				{
					illuminables.Add(piece);
				}
			}
		}
	}

	private static int LayersOf(AbstractBoardPiece piece)
	{
		if (piece is LayeredBoardPiece)
		{
			return (piece as LayeredBoardPiece).NumLayers;
		}
		if (piece is IlluminableDroidBoardPiece)
		{
			return (piece as IlluminableDroidBoardPiece).NumLayers;
		}
		// -1 marks a piece with no layers at all, so FindIlluminables skips it and CountLit treats
		// it as lit.
		return -1;
	}

	private int CountLit()
	{
		int lit = 0;
		foreach (AbstractBoardPiece piece in illuminables)
		{
			// A stored piece that is now null (destroyed) or down to 0 layers counts as lit.
			if (piece == null || LayersOf(piece) <= 0)
			{
				lit++;
			}
		}
		return lit;
	}

	/// <summary>
	/// The piece argument is ignored; every event leads to a full recount through Refresh.
	/// </summary>
	private void HandleOnIlluminableChanged(AbstractBoardPiece piece)
	{
		Refresh();
	}

	private void HandleOnStableBoard()
	{
		Refresh();
	}

	private void Refresh()
	{
		if (IsReached || !IsOnActiveBoard)
		{
			return;
		}

		int lit = CountLit();
		if (lit != currentIlluminations)
		{
			// New count minus old, passed negated: 2 lit becoming 3 shows -1, matching the drop in
			// what is left.
			int variation = lit - currentIlluminations;
			currentIlluminations = lit;
			UpdateGoalInfo(this, GetObjectivesLeft().ToString(), (-variation).ToString(), null);
		}
		CheckWin();
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(thumbnail, GetObjectivesLeft().ToString(), false, null);
	}

	public override object[] GetCondition()
	{
		return new object[] { targetIlluminations, currentIlluminations };
	}

	public override AbstractWinCondition[] GetWinConditions()
	{
		return new AbstractWinCondition[] { this };
	}

	public override bool CheckErrors()
	{
		// Before init the list is always empty, so no error is reported until it has been filled.
		return IsInit && illuminables.Count == 0;
	}

	public override bool Check()
	{
		return currentIlluminations >= targetIlluminations;
	}

	protected override void UpdateMinimumWinRequirement()
	{
	}

	public override float CalculateObjectiveProgress()
	{
		return targetIlluminations > 0 ? Mathf.Clamp01((float)currentIlluminations / targetIlluminations) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		// Clamped at 0, e.g. 10 lit against a target of 8 leaves 0.
		return Mathf.Max(0, targetIlluminations - currentIlluminations);
	}
}
