/// <summary>
/// The screen shapes level settings can be tuned for (width:height, portrait ratios given as the
/// landscape ones).
/// </summary>
public static class CustomAspectRatio
{
    public enum Type
    {
        Ratio4_3 = 0,
        Ratio3_2 = 1,
        Ratio16_10 = 2,
        Ratio16_9 = 3,
        Ratio18_9 = 4,
        Ratio19_5_9 = 5,
    }
}
