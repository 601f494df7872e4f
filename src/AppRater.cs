using System;
using System.Globalization;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using UnityEngine;

/// <summary>
/// Decides when to ask the player to rate the game, from the server's rate settings: after a won
/// level of at least minLevel, once levelsWinThreshold wins have been counted since the last time
/// it was asked, and at least minDaysToShow days after that time. A player who rated is not asked
/// again until the settings' minVersion grows past the one of the rating.
/// </summary>
public static class AppRater
{
    private const string WINS_KEY = "AppRater_Wins";
    private const string LAST_SHOWN_KEY = "AppRater_LastShown";
    private const string RATED_VERSION_KEY = "AppRater_RatedVersion";

    /// <summary>
    /// Called once after each won level (it counts that win).
    /// </summary>
    public static bool IsTimeToShowRate()
    {
        RateSettings settings = GetSettings();
        if (settings == null)
        {
            return false;
        }
        int wins = PlayerPrefs.GetInt(WINS_KEY, 0) + 1;
        PlayerPrefs.SetInt(WINS_KEY, wins);

        if (PlayerPrefs.HasKey(RATED_VERSION_KEY) && PlayerPrefs.GetInt(RATED_VERSION_KEY) >= settings.minVersion)
        {
            return false;
        }
        if (Singleton<BlackBoard>.IsInstanceValid && Singleton<BlackBoard>.Instance.LevelNumber < settings.minLevel)
        {
            return false;
        }
        if (wins < settings.levelsWinThreshold)
        {
            return false;
        }
        DateTime now = UnbiasedTime.Instance.Now();
        DateTime since;
        if (!DateTime.TryParse(PlayerPrefs.GetString(LAST_SHOWN_KEY, string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out since))
        {
            // The first check starts the wait.
            since = now;
            PlayerPrefs.SetString(LAST_SHOWN_KEY, now.ToString("o", CultureInfo.InvariantCulture));
        }
        return (now - since).TotalDays >= settings.minDaysToShow;
    }

    /// <summary>
    /// Opens the rate popup and starts counting again.
    /// </summary>
    public static void ShowRate()
    {
        PlayerPrefs.SetInt(WINS_KEY, 0);
        PlayerPrefs.SetString(LAST_SHOWN_KEY, UnbiasedTime.Instance.Now().ToString("o", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        DordaTo.Instance.analyticsController.SendRateUs("show");
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.RatePopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    /// <summary>
    /// Opens the game's page in the store of the device and remembers that the player rated.
    /// </summary>
    public static void OpenRateUrl()
    {
        RateSettings settings = GetSettings();
        if (settings == null)
        {
            return;
        }
        PlayerPrefs.SetInt(RATED_VERSION_KEY, settings.minVersion);
        PlayerPrefs.Save();
        DordaTo.Instance.analyticsController.SendRateUs("rate");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://itunes.apple.com/app/id" + settings.iosAppId);
        }
        else if (!string.IsNullOrEmpty(settings.amazonAppId) && string.IsNullOrEmpty(settings.androidAppId))
        {
            Application.OpenURL("amzn://apps/android?p=" + settings.amazonAppId);
        }
        else
        {
            Application.OpenURL("market://details?id=" + settings.androidAppId);
        }
    }

    private static RateSettings GetSettings()
    {
        if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.configuration == null || DordaTo.Instance.configuration.settings == null)
        {
            return null;
        }
        return DordaTo.Instance.configuration.settings.Rate;
    }
}
