using UnityEngine;

/// <summary>
/// The score system class for SW.
/// Uses the same functions as our ScoreSystem manager.
/// </summary>
public class SWScoreSystem : ScoreSystem
{
    public override int CalculateNewPoints(int newBasePoints, bool applyMultiplier = true)
    {
        // A multiplier below 1 counts as 1, so applying it never lowers points; for example 50
        // base points with multiplier 3 gives 150.
        int newAppliedPoints = newBasePoints * (applyMultiplier ? Mathf.Max(Multiplier, 1) : 1);
        return newAppliedPoints;
    }

    protected override void HandleOnCurrentBoardCleaned(int board)
    {
        // Throws if the win condition is not a MultipleWinConditions or has no entries; the score
        // resets only when the first condition is SWWinScore.
        if( (Match3Manager.Instance.ActiveBoard.winCondition as MultipleWinConditions).GetWinConditions()[0] is SWWinScore )
        {
            Score = 0;
        }
    }
}
