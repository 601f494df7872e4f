using ElmeNex.Core.Utils;

/// <summary>
/// The goals of a level loaded from the level data (SWLevelLoader fills winConditionsList from the
/// board's objectives). Besides the goals, it keeps the stars earned by the score so far.
/// </summary>
public class SWMultipleWinCondition : MultipleWinConditions
{
	private int stars;

	public override void InitComponent()
	{
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
		ScoreSystem.OnScoreUpdated += HandleOnScoreUpdated;
		base.InitComponent();
		HandleOnScoreUpdated();
	}

	private void OnDestroy()
	{
		ScoreSystem.OnScoreUpdated -= HandleOnScoreUpdated;
	}

	private void HandleOnScoreUpdated()
	{
		stars = GetStars(CurrentScore);
		// A level whose only goal is score is met on a score change.
		CheckWin();
	}
}
