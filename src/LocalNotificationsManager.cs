/*
 * Schedules and cancels Android local notifications around app pause, resume and quit. A pause, or
 * the DordaTo quit event, runs ScheduleNotifications. It builds a lives-refill notification under
 * ID 1 when lives are not full, and one notification per configured temporized entry under IDs 3
 * and up. A resume, or a pause before DordaTo is ready, runs ClearNotifications. PlayerPrefs holds
 * a sent flag for each ID and the count of temporized entries, so clearing can reach every ID.
 * Message text is filled by string.Format with droid and map names, looked up through conversion
 * lists that InitComponent loads.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using Core.Json;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using System.Linq;
using UnityEngine;

public class LocalNotificationsManager : MonoBehaviour
{
    #region CONSTANTS
    private const string DEFAULT_DROID_NAME = "BB-8";
    private const string DEFAULT_MAP_NAME = "Jakku";
    #endregion

    #region MEMBERS
    private string notificationsTitle;
    /// <summary>
    /// Both lists come from DordaTo's LocalNotifications settings in InitComponent. While null,
    /// GetChapterConversion and GetDroidConversion return null and the raw names are used instead.
    /// </summary>
    private List<NotificationChapterConversion> chaptersConversions;
    private List<NotificationDroidConversion> droidsConversions;
    #endregion MEMBERS


    #region PUBLIC methods

    /// <summary>
    /// Reads the settings chain without null checks, so DordaTo's configuration, settings and
    /// LocalNotifications must all exist when this is called.
    /// </summary>
    public void InitComponent()
    {
        chaptersConversions = Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications.chaptersConversions;
        droidsConversions = Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications.droidsConversions;
    }
    #endregion PUBLIC methods

    #region LIFECYCLE METHODS

    /// <summary>
    /// Subscribing here lets scheduling also run when DordaTo announces application quit, not only
    /// on pause. If DordaTo is missing, only an error is logged and quit-time scheduling never
    /// happens.
    /// </summary>
    private void Awake()
    {
        if (Singleton<DordaTo>.IsInstanceValid)
        {
            Singleton<DordaTo>.Instance.OnBeforeApplicationQuit += HandleOnDordaToBeforeDestroy;
        }
        else
        {
            Debug.LogError("[LocalNotificationsManager] - Awake: DordaTo.Instance is NULL");
        }
    }

    private void OnDestroy()
    {
        if (Singleton<DordaTo>.IsInstanceValid)
        {
            // Unsubscribes so DordaTo does not keep calling into a destroyed manager.
            Singleton<DordaTo>.Instance.OnBeforeApplicationQuit -= HandleOnDordaToBeforeDestroy;
        }
    }

    /// <summary>
    /// Pausing schedules and resuming clears; if DordaTo is not ready, anything left over from an
    /// earlier session is cleared instead of scheduled.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {        
        if (DordaTo.isReady)
        {
            if (pauseStatus)
            {
                ScheduleNotifications();
            }
            else
            {
                ClearNotifications();
            }
        }
        else
        {
            ClearNotifications();
        }
    }

    private void HandleOnDordaToBeforeDestroy()
    {
        // Removes itself from the event before scheduling, so a second quit announcement cannot
        // run scheduling again.
        if (Singleton<DordaTo>.IsInstanceValid)
        {
            Singleton<DordaTo>.Instance.OnBeforeApplicationQuit -= HandleOnDordaToBeforeDestroy;
        }
        ScheduleNotifications();
    }
    #endregion LIFECYCLE METHODS

    #region SCHEDULES NOTIFICATIONS METHODS

    private void ScheduleNotifications()
    {
        // Nothing is scheduled unless the whole chain from DordaTo down to the LocalNotifications
        // settings exists.
        if (Singleton<DordaTo>.IsInstanceValid 
            && Singleton<DordaTo>.Instance.configuration != null 
            && Singleton<DordaTo>.Instance.configuration.settings != null 
            && Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications != null)
        {
            LocalNotificationSettings notifSettings = null;
            if (Singleton<DordaTo>.IsInstanceValid)
            {
                if (Singleton<DordaTo>.Instance.configuration != null)
                {
                    if (Singleton<DordaTo>.Instance.configuration.settings != null)
                    {
                        notifSettings = Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications;
                    }
                    else
                    {
                        Debug.LogError("[LocalNotificationsManager] - ScheduleNotifications: Settings is NULL");
                    }
                }
                else
                {
                    Debug.LogError("[LocalNotificationsManager] - ScheduleNotifications: Configuration is NULL");
                }
            }
            if (notifSettings == null)
            {
                return;
            }

            // The lives-refill notification goes out only while lives are below maximum.
            if (Singleton<DordaTo>.IsInstanceValid && !Singleton<DordaTo>.Instance.healthController.IsLifeAtMax())
            {
                ScheduleLiveFullfillNotification(notifSettings.livesRefilledNotification);
            }

            List<TemporizedLocalNotificationData> localNotificationsConfig = notifSettings.temporizedNotifications;
            if (localNotificationsConfig != null)
            {
                // The loop index sets the ID offset, so configuration order decides the IDs:
                // entries 0, 1 and 2 get IDs 3, 4 and 5.
                for (int i = 0; i < localNotificationsConfig.Count; i++)
                {
                    ScheduleTemporizedNotification(localNotificationsConfig[i], i);
                }
                // The full count is stored even when entries are skipped as null or zero-delay.
                // This lets ClearNotifications cancel the whole range from 3 to count + 2. An
                // empty list stores 0.
                PlayerPrefs.SetInt("LocalScheduledNotificationsNumber", localNotificationsConfig.Count);
            }

        }
    }

    private void ScheduleLiveFullfillNotification(LocalNotificationData notificationConfig)
    {
        if (notificationConfig == null)
        {
            return;
        }

        LocalNotificationRequestData notification = new LocalNotificationRequestData();
        notification.Title = GetNotificationsTitle();
        notification.Message = FormatMessage(notificationConfig.GetMessage(), notificationConfig.formatSources);
        notification.repeatInterval = notificationConfig.repetitionType;
        // Delay is the number of seconds DordaTo's health controller reports until lives refill. A
        // result of zero or less makes ScheduleNotification drop the request.
        notification.Delay = GetTimeToRefillLives();

        // ID 1 is reserved for the lives-refill notification; temporized ones start at 3.
        ScheduleNotification(notification, 1);
    }

    private void ScheduleTemporizedNotification(TemporizedLocalNotificationData notificationConfig, int number)
    {
        if (notificationConfig == null)
        {
            return;
        }

        LocalNotificationRequestData notification = new LocalNotificationRequestData();
        notification.Title = GetNotificationsTitle();
        notification.Message = FormatMessage(notificationConfig.GetMessage(), notificationConfig.formatSources);
        notification.repeatInterval = notificationConfig.repetitionType;
        // Converts days to seconds: 2 days gives 2 * 24 * 3600 = 172800. Zero days gives 0, and
        // the notification is then dropped.
        notification.Delay = notificationConfig.days * 24 * 3600;

        // The offset of 3 keeps temporized IDs clear of IDs 1 and 2, which ClearNotifications
        // cancels separately.
        ScheduleNotification(notification, number + 3);
    }

    /// <summary>
    /// Null requests and delays of zero or less are dropped. A request is sent only when
    /// notification permission is granted and the PlayerPrefs flag for its ID is not already 1.
    /// </summary>
    public void ScheduleNotification(LocalNotificationRequestData notification, int localNotificationId)
    {
        if (notification == null)
        {
            return;
        }

        if (notification.Delay <= 0)
        {
            return;
        }

        //PlayerPrefs is used to ensure that notifications are only created once (avoid duplications when game closed/opened once)
        if (AndroidPermissions.notificationsGranted && (PlayerPrefs.GetInt("LocalNotification"+ localNotificationId, 0) != 1))
        {
            // Mathf.CeilToInt turns the delay into whole seconds, rounding any fraction up. The
            // flag is set only after a send, so a refused permission leaves the ID free to send on
            // a later pause.
            AndroidLocalNotification.SendNotification(localNotificationId, Mathf.CeilToInt(notification.Delay), notification.Title, notification.Message, new Color32(0xF5, 0x93, 0x31, 255), true, true, true, string.Empty, AndroidLocalNotification.NotificationExecuteMode.Inexact);
            PlayerPrefs.SetInt("LocalNotification" + localNotificationId, 1);
        }
    }

    /// <summary>
    /// Cancels IDs 1 and 2, then the range starting at 3 whose length the last
    /// ScheduleNotifications saved. Each ID's sent flag is deleted, so the next pause can send it
    /// again.
    /// </summary>
    private void ClearNotifications()
    {
        AndroidLocalNotification.CancelNotification(1);
        PlayerPrefs.DeleteKey("LocalNotification" + 1);
        AndroidLocalNotification.CancelNotification(2);
        PlayerPrefs.DeleteKey("LocalNotification" + 2);
        // GetInt returns 0 when the key is absent, for example before any scheduling, and then
        // only IDs 1 and 2 are cleared. With a stored count of 3, the loop covers IDs 3, 4 and 5.
        int notificationNumber = PlayerPrefs.GetInt("LocalScheduledNotificationsNumber");
        if(notificationNumber > 0)
        {
            for (int i = 3; i < notificationNumber+3; i++)
            {
                AndroidLocalNotification.CancelNotification(i);
                PlayerPrefs.DeleteKey("LocalNotification" + i);
            }
        }
    }

    #endregion

    #region MESSAGES FORMATTING METHODS

    /// <summary>
    /// With no sources, the text is returned unchanged and its braces are never parsed. Otherwise
    /// each source becomes the argument at its list position: sources [DROID_NAME, MAP] fill {0}
    /// with the droid name and {1} with the map name.
    /// </summary>
    private string FormatMessage(string text, List<LocalNotificationFormatSourceType> formatSources)
    {
        if (formatSources == null || formatSources.Count == 0)
        {
            return text;
        }

        //FormatSource.length must be the same as the format arguments length in the message
        List<string> sources = new List<string>();
        for (int i = 0; i < formatSources.Count; i++)
        {
            sources.Add(GetSourceText(formatSources[i]));
        }
        // string.Format throws FormatException if the text references an index beyond the number
        // of sources.
        return string.Format(text, sources.ToArray());
    }

    private string GetSourceText(LocalNotificationFormatSourceType type)
    {
        string source = string.Empty;
        // Unknown source types yield an empty string instead of failing, which keeps the argument
        // count aligned with the source list.
        switch (type)
        {
            case LocalNotificationFormatSourceType.DROID_NAME:
                source = GetDroidName();
                break;
            case LocalNotificationFormatSourceType.MAP:
                source = GetMap();
                break;
            default:
                source = string.Empty;
                break;
        }

        return source;
    }

    //Method that gets the name that we want to add to the text
    private string GetDroidName()
    {
        // Falls back in order. It uses the default droid constant when BlackBoard is missing or
        // has no selected name, then the localized conversion, then the selected name as it
        // stands.
        if (!Singleton<BlackBoard>.IsInstanceValid || String.IsNullOrEmpty(Singleton<BlackBoard>.Instance.droidSelectedName))
        {
            return DEFAULT_DROID_NAME;
        }
        string unicodeCharactersDroidName = GetDroidConversion(Singleton<BlackBoard>.Instance.droidSelectedName);
        if (String.IsNullOrEmpty(unicodeCharactersDroidName))
        {
            unicodeCharactersDroidName = Singleton<BlackBoard>.Instance.droidSelectedName;
        }

        return unicodeCharactersDroidName;
    }

    //Method that gets the name that we want to add to the text
    private string GetMap()
    {
        // Returns the default map constant when DordaTo or its memory card is missing, or no
        // planet name exists. Otherwise it returns the localized conversion of the last planet, or
        // that planet's raw name when no conversion matches.
        if (Singleton<DordaTo>.IsInstanceValid && Singleton<DordaTo>.Instance.memoryCard != null)
        {
            string planetName = GetLastPlanetName();
            if (String.IsNullOrEmpty(planetName))
            {             
                return DEFAULT_MAP_NAME;
            }

            string unicodeCharacters = GetChapterConversion(planetName);       
            if (String.IsNullOrEmpty(unicodeCharacters))
            {
                unicodeCharacters = planetName;
            }

            return unicodeCharacters;
        }

        return DEFAULT_MAP_NAME;
    }

    // Gets the last planet in the progression
    private string GetLastPlanetName()
    {
        var planetNames = Singleton<DordaTo>.Instance.memoryCard.planetProgression.GetProgressionNames();
        // A null or empty progression returns null, which GetMap treats as missing and replaces
        // with the default map constant.
        if(planetNames == null || planetNames.Length == 0)
        {
            return null;
        }
        return planetNames.Last();
    }

    private int GetTimeToRefillLives()
    {
        // Reads DordaTo without a validity check. It is reached only through
        // ScheduleNotifications, after that method has checked DordaTo.
        return Singleton<DordaTo>.Instance.healthController.GetSecondsToRefillLives();
    }

    private string GetChapterConversion(string chapterName)
    {
        if(chaptersConversions == null)
        {
            return null;
        }
        for (int i = 0; i < chaptersConversions.Count; i++)
        {
            // The first entry whose chapterName matches exactly wins. Its notificationMapName is
            // used as a localization key, not shown directly.
            if (chaptersConversions[i].chapterName == chapterName)
            {
                return Singleton<DordaTo>.Instance.localization.Get(chaptersConversions[i].notificationMapName);
            }
        }
        return null;
    }

    private string GetDroidConversion(string droidName)
    {
        if (droidsConversions != null)
        {
            for (int i = 0; i < droidsConversions.Count; i++)
            {
                // Null entries are reported as breadcrumbs with their index and then skipped, so
                // one bad entry does not stop the search.
                if (droidsConversions[i] == null)
                {
                    Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum(string.Format("LocalNotificationsManager : droidsConversions [{0}] is null", i.ToString()));
                }
                else if (droidsConversions[i] != null && droidsConversions[i].droidName == droidName)
                {
                    return Singleton<DordaTo>.Instance.localization.Get(droidsConversions[i].notificationDroidName);
                }
            }
        }
        return null;
    }

    private string GetNotificationsTitle()
    {
        // The title is fetched once and cached. An empty result is not cached, so it is fetched
        // again on the next call.
        if(string.IsNullOrEmpty(notificationsTitle))
        {
            notificationsTitle = Singleton<DordaTo>.Instance.configuration.settings.LocalNotifications.GetNotificationsTitle();
        }
        return notificationsTitle;
    }

    #endregion

}
