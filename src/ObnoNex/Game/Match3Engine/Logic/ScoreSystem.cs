using System;
using UnityEngine;

/// <summary>
/// The level's score. Destroyed tiles give points, multiplied by the cascade: the first wave of a
/// move counts once, the next twice, and so on. OnScoreUpdated is raised on every change.
/// </summary>
public class ScoreSystem : MonoBehaviour
{
	public static event Action OnScoreUpdated;

	[SerializeField]
	private int score;
	private int multiplier = 1;

	public int Score
	{
		get { return score; }
		set
		{
			if (score != value)
			{
				score = value;
				RaiseOnScoreUpdated();
			}
		}
	}

	/// <summary>
	/// Cascade wave of the move being resolved (1 for the first).
	/// </summary>
	public int Multiplier
	{
		get { return multiplier; }
		set { multiplier = Mathf.Max(1, value); }
	}

	protected virtual void OnEnable()
	{
		Match3Logic.OnStartGame += HandleOnStartGame;
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
	}

	protected virtual void OnDisable()
	{
		Match3Logic.OnStartGame -= HandleOnStartGame;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	/// <summary>
	/// Points for newBasePoints, with the cascade multiplier when asked.
	/// </summary>
	public virtual int CalculateNewPoints(int newBasePoints, bool applyMultiplier = true)
	{
		return newBasePoints * (applyMultiplier ? multiplier : 1);
	}

	/// <summary>
	/// Adds the points and returns how many were added.
	/// </summary>
	public int AddPoints(int newBasePoints, bool applyMultiplier = true)
	{
		int points = CalculateNewPoints(newBasePoints, applyMultiplier);
		if (points != 0)
		{
			Score = score + points;
		}
		return points;
	}

	/// <summary>
	/// A later board of the level starts (the previous one was cleaned).
	/// </summary>
	protected virtual void HandleOnCurrentBoardCleaned(int board)
	{
	}

	private void HandleOnStartGame(int board)
	{
		if (board > 0)
		{
			HandleOnCurrentBoardCleaned(board);
		}
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		multiplier = 1;
	}

	protected static void RaiseOnScoreUpdated()
	{
		if (OnScoreUpdated != null)
		{
			OnScoreUpdated();
		}
	}
}
