/*
 * Drives the coming-soon popup. It shows the events controller's coming-soon image and a
 * description built from localized text plus a countdown to the current event chapter's next
 * activation. A coroutine rewrites the text once a second. It is created in Awake, started on each
 * enable and stopped on destroy. If the first dynamic parameter is true, the window logic is
 * switched to leave the event on exit instead of just closing the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Core.Json;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using DebugTools;
using ObnoNex.UI.PopUps;

public class EventComingSoonViewConfigurator : WindowViewConfigurator
{
    public UnityEngine.UI.Image popupImage;
    public UnityEngine.UI.Text description;
    public string translationKey;

    /// <summary>
    /// One enumerator is built once and reused, so every OnEnable restarts the same loop instead of
    /// creating a new one.
    /// </summary>
    IEnumerator updateCounterEnumerator;

    // Use this for initialization
    void Awake()
    {
        updateCounterEnumerator = UpdateCounter();
    }

    protected override void DynamicConfigure(WindowViewConfiguration configuration)
    {
        if (configuration == null || configuration.parameters == null)
        {
            return;
        }

        // This requires a non-empty parameter list whose first element is a boxed bool.
        if ((bool)configuration.parameters[0] == true)
        {
            Window.GetWindowComponent<EventComingSoonWindowLogic>().SetForceExit();
        }
    }

    protected internal override void StaticConfigure()
    {
        popupImage.sprite = DordaTo.Instance.eventsController.comingSoonImage;
        SetText();
    }

    private void OnEnable()
    {
        StartCoroutine(updateCounterEnumerator);
    }

    private void OnDestroy()
    {
        StopCoroutine(updateCounterEnumerator);
    }

    IEnumerator UpdateCounter()
    {
        while (true)
        {
            SetText();
            yield return new WaitForSeconds(1);
        }
    }

    private void SetText()
    {
        EventChapter eventChapter = LevelDataController.GetAbstractChapter(DordaTo.Instance.eventsController.CurrentEventChapterName) as EventChapter;
        // Asuming the chapter need to be unlocked if can't grant the chapter exists
        if(eventChapter != null)
        {
            // If the lookup does not yield an EventChapter, or the time is null, the previous text
            // stays.
            System.TimeSpan? timeToWait = eventChapter.GetTimeUntilNextIntervalActivation(UnbiasedTime.Instance.Now());

            if (timeToWait != null)
            {
                // The text is the translation, a space, then the formatted seconds. TotalSeconds
                // is truncated, so 90.7 becomes 90.
                description.text = DordaTo.Instance.localization.Get(translationKey.ToLowerInvariant()) + " " + StarWarsUtils.Instance.GetPromotionStringFromSeconds((int)timeToWait.Value.TotalSeconds);
            }
            else
            {
                Debug.LogError("Can't get time until next activation");
            }
        }
    }
}
