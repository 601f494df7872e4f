using ElmeNex.Core.Utils;

/// <summary>
/// The goals of a level loaded from the level data (SWLevelLoader fills winConditionsList from the
/// board's objectives). A change of score checks the goals again.
/// </summary>
public class SWMultipleWinCondition : MultipleWinConditions
{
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
		// A level whose only goal is score is met on a score change.
		CheckWin();
	}
}
