using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Says which optional log channels ("SceneControl", "Bundles", "LogCloud"...) are on. A channel
/// is on when it is listed in enabledLogs, or when the PlayerPrefs key "DebugLogs_" + channel is 1.
/// </summary>
public class DebugController : Singleton<DebugController>
{
    private const string PREFS_PREFIX = "DebugLogs_";

    public List<string> enabledLogs = new List<string>();

    public bool ShowLogs(string channel)
    {
        if (string.IsNullOrEmpty(channel))
        {
            return false;
        }
        return (enabledLogs != null && enabledLogs.Contains(channel)) || PlayerPrefs.GetInt(PREFS_PREFIX + channel, 0) == 1;
    }
}
