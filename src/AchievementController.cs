/*
 * Reports game achievements to Google Play Games and records the result locally. A caller passes a
 * key and an AchievementsTypes value. The type picks a suffix, and the joined name is matched
 * against the names of AchievementsEnum. A match is turned into a Google Play id and reported at
 * full progress. The report's outcome is stored in PlayerPrefs under that id. InitComponent must
 * run first, because the name list stays null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class AchievementController : MonoBehaviour
{
    public static string NOT_NOTIFIED_ACHIEVEMENTS_SEARCH = "Not_notified_achievements_search";

    public enum AchievementsEnum
    {
        Rey_LevelMax,

        Unkar_LevelMax,
        HanSolo_Old_LevelMax,

        MazKanata_LevelMax,

        Jakku_MapComplete,
        Takodana_MapComplete
    }

    public enum AchievementsTypes
    {
        LevelMax,
        Map
    }

    /// <summary>
    /// Names of AchievementsEnum members in value order. List index i is the member with value i,
    /// because no member has an explicit value.
    /// </summary>
    private List<string> achievements;

    /// <summary>
    /// Precondition for LaunchNewAchievement: without it, SearchAndLaunchAchievements iterates a
    /// null list.
    /// </summary>
    public void InitComponent()
    {
        achievements = Enum.GetNames(typeof(AchievementsEnum)).ToList();
    }

    /// <summary>
    /// The type only decides which suffix is appended; a value outside the two cases does nothing.
    /// </summary>
    public void LaunchNewAchievement(string key, AchievementsTypes type)
    {
        switch(type)
        {
            case AchievementsTypes.Map:
                {
                    LaunchMap(key);
                    break;
                }

            case AchievementsTypes.LevelMax:
                {
                    LaunchLevelMax(key);
                    break;
                }
        }
    }

    private void LaunchMap(string key)
    {
        string append = "_MapComplete";
        // Example: key "Jakku" becomes "Jakku_MapComplete", which matches a member name.
        string achievementText = key + append;

        SearchAndLaunchAchievements(achievementText);
    }

    private void LaunchLevelMax(string key)
    {
        string append = "_LevelMax";
        // Example: key "HanSolo_Old" becomes "HanSolo_Old_LevelMax"; the key is used verbatim, so
        // its case must match the enum name.
        string achievementText = key + append;

        SearchAndLaunchAchievements(achievementText);
    }

    private void SearchAndLaunchAchievements(string achievementText)
    {
        bool foundAchievement = false;
        // Enum names are unique, so at most one entry matches even though the loop does not stop
        // early.
        for (int i = 0; i < achievements.Count; ++i)
        {
            if (achievements[i] == achievementText)
            {
                foundAchievement = true;

                // The list index is cast straight to the enum, which holds because GetNames keeps
                // value order.
                UnlockAchievement((AchievementsEnum)i);
            }
        }

        if (!foundAchievement)
        {
            Debug.LogError("There is no achievement for " + achievementText);
        }
    }

    private void UnlockAchievement(AchievementsEnum achievementToUnlock)
    {
        // A null or empty id means the member has no Google Play mapping; then nothing is reported
        // or stored.
        string achievementId = GPGSIdsUtils.AchievementsEnumToString(achievementToUnlock);

        if (!string.IsNullOrEmpty(achievementId))
        {
            // Reporting is asynchronous, so in this branch PlayerPrefs is written only when the
            // callback runs, not before this method returns.
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                Social.ReportProgress(achievementId, 100.0f, (bool success) => {
                    // Este bloque se ejecuta después de reportar los logros
                    if (success)
                    {
                        // Al lograr el achievement correctamente a Google Play...
                        PlayerPrefs.SetInt(achievementId, (int)GeotermicPlayer.AchievementState.UnlockAndSendToGooglePlay);
                    }
                    else
                    {
                        // Si logramos el achievement pero no a Google Play, nos guardamos un estado para cuando entremos a jugar de nuevo
                        PlayerPrefs.SetInt(achievementId, (int)GeotermicPlayer.AchievementState.UnlockInLocalButNotOnline);
                    }
                });
            }
            else
            {
                // Si logramos el achievement pero no a Google Play, nos guardamos un estado para cuando entremos a jugar de nuevo
                PlayerPrefs.SetInt(achievementId, (int)GeotermicPlayer.AchievementState.UnlockInLocalButNotOnline);
            }
        }
    }
}
