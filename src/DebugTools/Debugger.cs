/*
 * Levelled logger for the DebugTools code. Each LogX method passes its level, message and style to
 * Write. Write drops the message when the logger is off or the level is under the threshold, puts
 * the style in front when there is one, and sends the result to the Unity console at the matching
 * severity.
 */
namespace DebugTools
{
    /// <summary>
    /// Levels from the most to the least talkative: a message goes out when its level is at or
    /// above Debugger.LogLevel.
    /// </summary>
    public enum LogLevel
    {
        Verbose = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
    }

    public enum LogColor
    {
        none = 0,
    }

    public enum LogStyle
    {
        none = 0,
        connected_to_server = 1,
    }

    /// <summary>
    /// Levelled logger of the window and flow tools. Enabled switches it off entirely.
    /// </summary>
    public static class Debugger
    {
        public static bool Enabled = true;
        /// <summary>
        /// The threshold is compared by the enum's numbers: Verbose lets every level through, and
        /// Warning keeps only warnings and errors.
        /// </summary>
        public static LogLevel LogLevel = LogLevel.Verbose;

        public static void LogVerbose(string message, LogColor color = LogColor.none, LogStyle style = LogStyle.none)
        {
            Write(LogLevel.Verbose, message, style);
        }

        public static void LogDebug(string message, LogColor color = LogColor.none, LogStyle style = LogStyle.none)
        {
            Write(LogLevel.Debug, message, style);
        }

        public static void LogInfo(string message, LogColor color = LogColor.none, LogStyle style = LogStyle.none)
        {
            Write(LogLevel.Info, message, style);
        }

        public static void LogWarning(string message, LogColor color = LogColor.none, LogStyle style = LogStyle.none)
        {
            Write(LogLevel.Warning, message, style);
        }

        public static void LogError(string message, LogColor color = LogColor.none, LogStyle style = LogStyle.none)
        {
            Write(LogLevel.Error, message, style);
        }

        private static void Write(LogLevel level, string message, LogStyle style)
        {
            // Here LogLevel is the field, not the type. With the threshold at Info (2), a Debug
            // (1) message stops here.
            if (!Enabled || level < LogLevel)
            {
                return;
            }
            if (style != LogStyle.none)
            {
                // The enum's name goes in brackets: connected_to_server with "ok" gives
                // "[connected_to_server] ok".
                message = string.Format("[{0}] {1}", style, message);
            }
            // Verbose, Debug and Info all end up in UnityEngine.Debug.Log.
            switch (level)
            {
                case LogLevel.Error:
                    UnityEngine.Debug.LogError(message);
                    break;
                case LogLevel.Warning:
                    UnityEngine.Debug.LogWarning(message);
                    break;
                default:
                    UnityEngine.Debug.Log(message);
                    break;
            }
        }
    }
}
