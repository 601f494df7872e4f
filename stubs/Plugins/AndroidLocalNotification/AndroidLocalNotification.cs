// Stand-in for the Android local-notification plug-in (AndroidLocalNotification): notifications are not shown; the
// scheduled ones are kept in memory (AndroidLocalNotification.Scheduled) until cancelled, cancellations in Cancelled.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidLocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact
    }

    public class Notification
    {
        public int Id;
        public long DelaySeconds;
        public string Title;
        public string Message;
        public Color32 BackgroundColor;
        public bool Sound;
        public bool Vibrate;
        public bool Lights;
        public string BigIcon;
        public NotificationExecuteMode ExecuteMode;
        /// <summary>Engine time (Time.time) when it was scheduled.</summary>
        public float ScheduledAt;
    }

    /// <summary>Notifications waiting to fire, by id (scheduling an id again replaces it).</summary>
    public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

    /// <summary>Every id the game cancelled, in order.</summary>
    public static readonly List<int> Cancelled = new List<int>();

    static AndroidLocalNotification()
    {
        EngineHost.OnReset += () =>
        {
            Scheduled.Clear();
            Cancelled.Clear();
        };
    }

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        Scheduled[id] = new Notification
        {
            Id = id,
            DelaySeconds = delay,
            Title = title,
            Message = message,
            BackgroundColor = bgColor,
            Sound = sound,
            Vibrate = vibrate,
            Lights = lights,
            BigIcon = bigIcon,
            ExecuteMode = executeMode,
            ScheduledAt = Time.time,
        };
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
        Cancelled.Add(id);
    }
}
