/*
 * A dictionary built once when the class is first used pairs six achievement enum values with the
 * id constants below. Both the lookup and the id listing read only that dictionary, so an
 * achievement missing from it has no Play Games id.
 */
using System.Collections.Generic;

/// <summary>
/// The game's Play Games achievement ids and their conversion from the game's achievements.
/// </summary>
public static class GPGSIdsUtils
{
	public const string achievement_rey_level_max = "achievement_rey_level_max";
	public const string achievement_unkar_level_max = "achievement_unkar_level_max";
	public const string achievement_hansolo_old_level_max = "achievement_hansolo_old_level_max";
	public const string achievement_mazkanata_level_max = "achievement_mazkanata_level_max";
	public const string achievement_jakku_map_complete = "achievement_jakku_map_complete";
	public const string achievement_takodana_map_complete = "achievement_takodana_map_complete";

	/// <summary>
	/// Only these six entries exist. A new achievement needs both a constant and an entry here, or
	/// AchievementsEnumToString returns an empty string for it.
	/// </summary>
	private static readonly Dictionary<AchievementController.AchievementsEnum, string> ids = new Dictionary<AchievementController.AchievementsEnum, string>()
	{
		{ AchievementController.AchievementsEnum.Rey_LevelMax, achievement_rey_level_max },
		{ AchievementController.AchievementsEnum.Unkar_LevelMax, achievement_unkar_level_max },
		{ AchievementController.AchievementsEnum.HanSolo_Old_LevelMax, achievement_hansolo_old_level_max },
		{ AchievementController.AchievementsEnum.MazKanata_LevelMax, achievement_mazkanata_level_max },
		{ AchievementController.AchievementsEnum.Jakku_MapComplete, achievement_jakku_map_complete },
		{ AchievementController.AchievementsEnum.Takodana_MapComplete, achievement_takodana_map_complete },
	};

	/// <summary>
	/// The Play Games id of the achievement; an empty string when it has none.
	/// </summary>
	public static string AchievementsEnumToString(AchievementController.AchievementsEnum achievement)
	{
		// TryGetValue avoids the KeyNotFoundException that the indexer would throw for an unmapped
		// value, so callers get string.Empty instead.
		string id;
		return ids.TryGetValue(achievement, out id) ? id : string.Empty;
	}

	public static IEnumerable<string> AllAchievementIds
	{
		// This is the dictionary's live value collection, not a copy, and its order follows the
		// dictionary's enumeration.
		get { return ids.Values; }
	}
}
