/*
 * Enabling starts a coroutine that refreshes the counter at once and then every second, reading
 * the lives and the timer text from DordaTo's health controller.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lives counter: the lives left (or the unlimited mark) and, each second, the time to the next
/// life or the unlimited time left.
/// </summary>
public class LivesUIController : TopBarCounter
{
    [SerializeField]
    private Text timer;

    [SerializeField]
    private GameObject unlimitedIcon;

    private void OnEnable()
    {
        StartCoroutine(UpdateTimer());
    }

    public void UpdateLivesCounter()
    {
        if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.healthController == null)
        {
            return;
        }
        bool unlimited = DordaTo.Instance.healthController.IsInfiniteLivesActive;
        // With unlimited lives, the count is blanked and the unlimited icon is shown in its place.
        SetCounterText(unlimited ? string.Empty : DordaTo.Instance.healthController.GetLivesLeft().ToString());
        if (unlimitedIcon != null)
        {
            unlimitedIcon.SetActive(unlimited);
        }
        UpdateTimerText();
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            UpdateLivesCounter();
            yield return new WaitForSeconds(1f);
        }
    }

    private void UpdateTimerText()
    {
        if (timer == null)
        {
            return;
        }
        bool unlimitedTime;
        // Only reached from UpdateLivesCounter, after it has checked DordaTo and its health
        // controller.
        timer.text = DordaTo.Instance.healthController.HealthTimeToString(out unlimitedTime);
    }
}
