/// <summary>
/// Kind of goal, to pick the phrase and names of the level-completed text.
/// </summary>
public enum LevelCompletedWinCondType
{
	SCORE = 0,
	VERSUS = 1,
	DROP = 2,
	COLLECT = 3,
	DESTROY = 4,
	SEQUENCE = 5
}
