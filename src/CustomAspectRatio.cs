using UnityEngine;

/// <summary>
/// The screen shapes level settings can be tuned for (width:height, portrait ratios given as the
/// landscape ones), and which one the current screen is closest to.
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

    private static readonly float[] ratios = { 4f / 3f, 3f / 2f, 16f / 10f, 16f / 9f, 18f / 9f, 19.5f / 9f };

    public static Type Current
    {
        get
        {
            float ratio = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
            int best = 0;
            for (int i = 1; i < ratios.Length; i++)
            {
                if (Mathf.Abs(ratios[i] - ratio) < Mathf.Abs(ratios[best] - ratio))
                {
                    best = i;
                }
            }
            return (Type)best;
        }
    }
}
