using System;

/// <summary>
/// The board is lost when the moves run out: every move of the player spends one (moves made in
/// the enemy's turn of a battle do not), and the loss is checked when the board settles with none
/// left. Giving moves back (RemainingMoves up) lets the player go on.
/// </summary>
public class LoseMoves : AbstractLoseCondition
{
	/// <summary>
	/// (moves left).
	/// </summary>
	public static event Action<int> OnMovesChanged;

	public int startMoves = 20;

	/// <summary>
	/// Set by the battle controller while the enemy plays.
	/// </summary>
	[UnityEngine.HideInInspector]
	public bool isEnemyTurn = false;

	private int remainingMoves = -1;

	public int StartMoves
	{
		get { return startMoves; }
		set { startMoves = value; }
	}

	public int RemainingMoves
	{
		get { return remainingMoves < 0 ? startMoves : remainingMoves; }
		set
		{
			int newValue = Math.Max(0, value);
			bool gotMoves = newValue > RemainingMoves;
			remainingMoves = newValue;
			if (gotMoves && newValue > 0)
			{
				ResetReached();
			}
			if (OnMovesChanged != null)
			{
				OnMovesChanged(remainingMoves);
			}
		}
	}

	public int SpentMoves
	{
		get { return Math.Max(0, startMoves - RemainingMoves); }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		if (remainingMoves < 0)
		{
			remainingMoves = startMoves;
		}
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		Match3Logic.OnStableBoard += HandleOnStableBoard;
		if (OnMovesChanged != null)
		{
			OnMovesChanged(remainingMoves);
		}
	}

	private void OnDestroy()
	{
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
	}

	public override bool Check()
	{
		return RemainingMoves <= 0;
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		if (isEnemyTurn || RemainingMoves <= 0)
		{
			return;
		}
		RemainingMoves = RemainingMoves - 1;
	}

	private void HandleOnStableBoard()
	{
		CheckLose();
	}
}
