/// <summary>
/// The signed-in Play Games player's side of the achievements: each achievement's state is kept in
/// PlayerPrefs under its id.
/// </summary>
public static class GeotermicPlayer
{
	public enum AchievementState
	{
		Locked = 0,
		UnlockInLocalButNotOnline = 1,
		UnlockAndSendToGooglePlay = 2
	}

	public static AchievementState GetAchievementState(string achievementId)
	{
		return (AchievementState)UnityEngine.PlayerPrefs.GetInt(achievementId, (int)AchievementState.Locked);
	}
}
