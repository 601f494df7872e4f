using System;

/// <summary>
/// The board is lost when the moves run out: every move of the player spends one (moves made in
/// the enemy's turn of a battle do not). The game checks CheckLoseCondition when the board settles;
/// giving moves back (RemainingMoves up) lets the player go on.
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
			remainingMoves = Math.Max(0, value);
			if (OnMovesChanged != null)
			{
				OnMovesChanged(remainingMoves);
			}
		}
	}

	public override void InitComponent()
	{
		base.InitComponent();
		if (remainingMoves < 0)
		{
			remainingMoves = startMoves;
		}
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		if (OnMovesChanged != null)
		{
			OnMovesChanged(remainingMoves);
		}
	}

	private void OnDestroy()
	{
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	public override bool Check()
	{
		return RemainingMoves <= 0;
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		if (!IsInit || isEnemyTurn || RemainingMoves <= 0)
		{
			return;
		}
		// Only the board being played spends moves.
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.LoseCondition != null && Match3Manager.Instance.LoseCondition != this)
		{
			return;
		}
		RemainingMoves = RemainingMoves - 1;
	}
}
