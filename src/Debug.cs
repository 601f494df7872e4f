using UnityEngine;

/// <summary>
/// The game's logger. Declared in the global namespace so that it takes the place of
/// UnityEngine.Debug in the game scripts; everything ends up in UnityEngine.Debug.
/// enableDebug switches the informative logs off (release builds); warnings and errors always go out.
/// The priority and colour only tag the message.
/// </summary>
public static class Debug
{
    /// <summary>
    /// Both spellings are used by different callers; ordered from least to most important.
    /// </summary>
    public enum Priority
    {
        Lowest = 0,
        Low = 1,
        LOW = 2,
        Medium = 3,
        NORMAL = 4,
        MiddleUp = 5,
        High = 6,
        HIGH = 7,
        Max = 8,
        ERROR = 9,
    }

    public static bool enableDebug = true;

    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    public static void Log(object message)
    {
        if (enableDebug)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void Log(object message, Priority priority)
    {
        if (priority == Priority.ERROR)
        {
            UnityEngine.Debug.LogError(message);
        }
        else if (enableDebug)
        {
            UnityEngine.Debug.Log(string.Format("[{0}] {1}", priority, message));
        }
    }

    public static void Log(object message, Color color, Priority priority = Priority.NORMAL)
    {
        Log(message, priority);
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
    {
        UnityEngine.Debug.DrawRay(start, dir, color, duration);
    }
}
