/*
 * Mission button for rewarded video ads. When double reward is enabled, the description shows the
 * double-reward text with a countdown refreshed every second. Otherwise it shows the plain
 * watch-video text. A tap opens the video reward popup in the context that matches the same flag.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Ads;
using ObnoNex.AppManager;
using UnityEngine;

public class VideoRewardButtonController : MissionButtonController
{
    [Header("Video Ad")]
    public string doubleRewardEnabledKey;
    public string watchVideoAdKey;

    public override void TapButton()
    {
        OpenVideoRewardPopup();
    }
    
    private void Start()
    {
        RefreshText();
    }

    public void RefreshText()
    {
        PrintVideoAdDescription();
    }

    private void PrintVideoAdDescription()
    {
        // After TranslateKey, the translated text is read back and used as a format string, and
        // {0} receives the timer.
        if (AdsManager.IsDoubleRewardEnabled())
        {
            // update text
            descriptionText.GetComponent<Localize>().TranslateKey(doubleRewardEnabledKey);

            // update countdown
            StartCoroutine(UpdateCounter(descriptionText.text));
        }
        else
        {
            descriptionText.GetComponent<Localize>().TranslateKey(watchVideoAdKey);
        }
    }

    private static void OpenVideoRewardPopup()
    {
        var context = WindowContext.VideoRewardPopup_doubleEnabled;
        // This line always replaces the initial value, so the context depends only on the
        // double-reward flag.
        context = AdsManager.IsDoubleRewardEnabled() ? WindowContext.VideoRewardPopup_doubleEnabled : WindowContext.VideoRewardPopup;
        WindowViewConfiguration windowConfiguration = new WindowViewConfiguration(context, null);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.VideoRewardPopup, windowConfiguration, NavigationActionPriority.ExecuteWhenReady);
    }

    protected IEnumerator UpdateCounter(string localizedString)
    {
        // A single WaitForSeconds object is reused for every tick.
        var wait = new WaitForSeconds(1);
        var timer = string.Empty;

        // The loop never ends by itself, so it runs until the coroutine is stopped or the object
        // is disabled or destroyed. Each double-reward pass through PrintVideoAdDescription starts
        // another such loop.
        while (true)
        {
            timer = Singleton<DordaTo>.Instance.currencyController.DoubleRewardTimeToString();
            descriptionText.text = string.Format(localizedString, timer);
            yield return wait;
        }
    }
}
