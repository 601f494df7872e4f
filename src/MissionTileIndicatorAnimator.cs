/*
 * Shows the indicator through its Animator each time its count is set, plays an optional tap
 * sound, and hides it again after waitTime seconds unless a new count restarts the timer.
 */
using ObnoNex.UI;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MissionTileIndicator))]
[RequireComponent(typeof(Animator))]
public class MissionTileIndicatorAnimator : MonoBehaviour
{
    private MissionTileIndicator indicator;
    private Animator animator;
    public bool fullyShown;
    public float waitTime = 2f;
    public string audioEventOnTap = string.Empty;

    public void Awake()
    {
        indicator = GetComponent<MissionTileIndicator>();
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        indicator.OnSetCount += OnSetCount;
    }

    private void OnDisable()
    {
        indicator.OnSetCount -= OnSetCount;
    }

    public void OnSetCount()
    {
        // Cancels a pending close, so each new count restarts the full waitTime delay.
        StopAllCoroutines();

        animator.SetBool("show", true);
        if (!string.IsNullOrEmpty(audioEventOnTap))
        {
            AudioEventsBroadcaster.SendAudioEvent(audioEventOnTap, MasterSoundManager.EventOption.PLAY, null);
        }
        StartCoroutine(WaitForClose());
        // While already open, values refresh at once; otherwise they wait for FullyShown.
        if (fullyShown)
            indicator.UpdateValuesNow();
    }

    private IEnumerator WaitForClose()
    {
        yield return new WaitForSeconds(waitTime);
        fullyShown = false;
        animator.SetBool("show", false);
    }

    /// <summary>
    /// Sets the open state that later OnSetCount calls check before refreshing values.
    /// </summary>
    public void FullyShown()
    {
        indicator.UpdateValuesNow();
        fullyShown = true;
    }
}
