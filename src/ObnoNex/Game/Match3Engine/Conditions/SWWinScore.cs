/*
 * Tracks a score goal by keeping the highest score seen since InitComponent, so a later drop in
 * score does not undo progress. InitComponent falls back to the one-star score when targetScore is
 * unset, then listens for score updates. On the active board, each rise refreshes the goal frame
 * with the points still missing and the gain, and every update calls CheckWin until the goal is
 * reached.
 */
using UnityEngine;

/// <summary>
/// Score goal: met when the best score of the game reaches targetScore (the one-star score). The
/// goal frame shows the points still missing.
/// </summary>
public class SWWinScore : AbstractWinCondition
{
	public int targetScore;
	public int targetScore1Stars;
	public int targetScore2Stars;
	public int targetScore3Stars;
	public Sprite goalThumbnail;

	/// <summary>
	/// Highest score reached in this game (the score may be reset when a board is cleaned).
	/// </summary>
	[HideInInspector]
	public int bestScore;

	public override string messageError
	{
		get { return CheckErrors() ? "SWWinScore: the target score is not set" : string.Empty; }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		// A zero or negative target takes the one-star score; with both at 0, Check passes at once
		// because a bestScore of 0 reaches 0.
		if (targetScore <= 0)
		{
			targetScore = targetScore1Stars;
		}
		bestScore = CurrentScore;
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
		ScoreSystem.OnScoreUpdated += HandleOnScoreUpdated;
	}

	private void OnDestroy()
	{
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
	}

	private static int CurrentScore
	{
		get
		{
			return (Match3Manager.IsInstanceValid && Match3Manager.Instance.scoreSystem != null) ? Match3Manager.Instance.scoreSystem.Score : 0;
		}
	}

	private void HandleOnScoreUpdated()
	{
		if (IsReached || !IsOnActiveBoard)
		{
			return;
		}
		int score = CurrentScore;
		if (score > bestScore)
		{
			// Example: best 1200 and score 1500 give a variation of 300, so the frame shows "-300"
			// and, with target 2000, 500 left.
			int variation = score - bestScore;
			bestScore = score;
			UpdateGoalInfo(this, GetObjectivesLeft().ToString(), "-" + variation, null);
		}
		CheckWin();
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		CreateAndInitializeGoalInfo(goalThumbnail, GetObjectivesLeft().ToString(), false, null);
	}

	public override object[] GetCondition()
	{
		return new object[] { targetScore };
	}

	public override AbstractWinCondition[] GetWinConditions()
	{
		return new AbstractWinCondition[] { this };
	}

	public override bool CheckErrors()
	{
		return targetScore <= 0 && targetScore1Stars <= 0;
	}

	public override bool Check()
	{
		return bestScore >= targetScore;
	}

	protected override void UpdateMinimumWinRequirement()
	{
	}

	public override float CalculateObjectiveProgress()
	{
		// A target of zero or less counts as fully done, which avoids dividing by zero.
		return targetScore > 0 ? Mathf.Clamp01((float)bestScore / targetScore) : 1f;
	}

	public override int GetObjectivesLeft()
	{
		return Mathf.Max(0, targetScore - bestScore);
	}
}
