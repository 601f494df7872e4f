/*
 * Drives the popup shown while an event pass is active. It shows the unlocked image and a
 * localized description whose timePattern placeholder is replaced by the formatted time left on
 * the pass. A coroutine created in Awake, started on enable and stopped on destroy rewrites the
 * text every second.
 */
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Core.Json.Levels;

public class EventTimeRemainingPopupWindowViewConfigurator : WindowViewConfigurator
{
    [SerializeField]
    private UnityEngine.UI.Image popupImage;
    [SerializeField]
    private UnityEngine.UI.Text description;
    /// <summary>
    /// The key is lowercased before lookup, so its casing in the inspector does not matter.
    /// </summary>
    [SerializeField]
    private string localizationKey;
    /// <summary>
    /// This substring is swapped for the formatted time. If it does not appear in the translation,
    /// the text shows no countdown.
    /// </summary>
    [SerializeField]
    private string timePattern;

    IEnumerator updateCounterEnumerator;

    // Use this for initialization
    void Awake()
    {
        updateCounterEnumerator = UpdateCounter();
    }

    protected internal override void StaticConfigure()
    {
        popupImage.sprite = DordaTo.Instance.eventsController.unlockedImage;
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
        if (eventChapter != null)
        {
            // The truncation to int means 3725.9 seconds left reaches the formatter as 3725.
            System.TimeSpan? timeExpires = eventChapter.GetTimeUntilPassExpires(DordaTo.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now());

            if (timeExpires != null)
            {
                description.text = DordaTo.Instance.localization.Get(localizationKey.ToLowerInvariant()).Replace(timePattern, StarWarsUtils.Instance.GetPromotionStringFromSeconds((int)timeExpires.Value.TotalSeconds));
            }
            else
            {
                // When no expiry time is available, the description keeps its previous text.
                Debug.LogError("Can't get time until next activation");
            }
        }
    }
}
