using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a promotion's prefab (interstitial, map button, store header) or a generic info panel: shows
/// the time left until the promotion ends, refreshed every frame, in whichever label is set.
/// animations (optional) plays the piece's entry and exit.
/// </summary>
public class InfoConfigurator : MonoBehaviour
{
    [Header("References")]
    public Text timeText;
    public TextMeshProUGUI timeTextPro;
    public WindowAnimator animations;

    private bool hasEndTime;
    private DateTime endTime;

    /// <summary>
    /// A panel without promotion: no time is shown.
    /// </summary>
    public virtual void InitComponent()
    {
        hasEndTime = false;
        SetTimeText(string.Empty);
    }

    /// <summary>
    /// The promotion's second time entry is its end; without one no time is shown.
    /// </summary>
    public virtual void InitComponent(InterstitialPopupConfigurator.InfoPromotionData data)
    {
        hasEndTime = data != null && data.time != null && data.time.Length >= 2 && DateTime.TryParse(data.time[1], out endTime);
        if (hasEndTime)
        {
            UpdateTime();
        }
        else
        {
            SetTimeText(string.Empty);
        }
    }

    protected virtual void Update()
    {
        if (hasEndTime)
        {
            UpdateTime();
        }
    }

    /// <summary>
    /// For example 1 day 2 hours left gives "1d 02:00:00", and 5 minutes "00:05:00"; past the end
    /// it stays at "00:00:00".
    /// </summary>
    public static string FormatTimeLeft(TimeSpan left)
    {
        if (left < TimeSpan.Zero)
        {
            left = TimeSpan.Zero;
        }
        string clock = string.Format("{0:D2}:{1:D2}:{2:D2}", left.Hours, left.Minutes, left.Seconds);
        return left.Days > 0 ? left.Days + "d " + clock : clock;
    }

    private void UpdateTime()
    {
        SetTimeText(FormatTimeLeft(endTime - UnbiasedTime.Instance.Now()));
    }

    private void SetTimeText(string text)
    {
        if (timeText != null)
        {
            timeText.text = text;
        }
        if (timeTextPro != null)
        {
            timeTextPro.text = text;
        }
    }
}
