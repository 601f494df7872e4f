/*
 * Serializable holder for a local notification's title, message, delay and repeat interval;
 * ToString joins all four into one labeled line.
 */
using UnityEngine;
using Core.Json;

[System.Serializable]
public class LocalNotificationRequestData
{
    public string Title;
    public string Message;
    public float Delay;
    public LocalNotificationRepetitionType repeatInterval;

    public override string ToString()
    {
        return "Title: " + Title + " Message: " + Message + " Delay: " + Delay + " repeatInterval: "+ repeatInterval;
    }
}
