// Stand-in for the Swrve Unity SDK's SwrveLog: keeps the log level the game sets (the stand-in logs nothing itself).
public static class SwrveLog
{
    public enum LogLevel
    {
        Verbose,
        Info,
        Warning,
        Error,
        Disabled
    }

    public static LogLevel Level = LogLevel.Warning;
}
