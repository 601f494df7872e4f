namespace Core.Json.Levels
{
	/// <summary>
	/// Highest difficulty tier a chapter's levels offer. The value is the number of tiers (stars)
	/// a level of the chapter can give: NORMAL 1 (tier1), EXPERT 2, MASTER 3.
	/// </summary>
	public enum ChapterMaxTierType
	{
		NORMAL = 1,
		EXPERT = 2,
		MASTER = 3
	}
}
