using GooglePlayGames;
using UnityEngine;

/// <summary>
/// The game's Play Games session, beside the cloud manager: signs in once the platform is
/// active and then sends the achievements unlocked while offline.
/// </summary>
public class SWGPGS : MonoBehaviour
{
	private void Start()
	{
		SignIn();
	}

	public void SignIn()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			HandleOnAuthenticated(true);
			return;
		}
		PlayGamesPlatform.Instance.Authenticate(HandleOnAuthenticated);
	}

	private void HandleOnAuthenticated(bool success)
	{
		if (success)
		{
			SendPendingAchievements();
		}
	}

	/// <summary>
	/// Every achievement unlocked locally but not yet sent is reported again; a report that
	/// succeeds marks it as sent.
	/// </summary>
	public void SendPendingAchievements()
	{
		foreach (string achievementId in GPGSIdsUtils.AllAchievementIds)
		{
			if (GeotermicPlayer.GetAchievementState(achievementId) != GeotermicPlayer.AchievementState.UnlockInLocalButNotOnline)
			{
				continue;
			}
			string id = achievementId;
			PlayGamesPlatform.Instance.ReportProgress(id, 100.0, (bool sent) =>
			{
				if (sent)
				{
					PlayerPrefs.SetInt(id, (int)GeotermicPlayer.AchievementState.UnlockAndSendToGooglePlay);
				}
			});
		}
	}
}
