/*
 * Drives a character's launch and walking animations and sounds. DoAction starts a coroutine that
 * only waits for a stable board when configured, so the normal action finishes when OnEndLaunch is
 * called while onWin is false. HandleOnWin sets onWin and fires the "Launch" trigger after
 * launchDelay seconds. With onWin set, OnStartLaunch shows netObject and OnEndLaunch no longer
 * finishes the action. StartWalkSound and StopWalkSound control a loop that plays stepAudioEvent
 * every loopDelay seconds.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;

public class TeedoAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
    public UnityEngine.Animator myAnimator;

    public GameObject netObject;
    /// <summary>
    /// Switches the launch callbacks from the normal action to the win sequence. HandleOnWin sets
    /// it, and nothing here clears it.
    /// </summary>
    public bool onWin = false;
    public float loopDelay = 0f;

    public float launchDelay = 1f;

    public string stepAudioEvent = string.Empty;

    /// <summary>
    /// Loop condition for playWalkSound; StartWalkSound sets it and StopWalkSound clears it.
    /// </summary>
    private bool isWalking = true;

    void OnDestroy()
    {
        base.StopAllCoroutines();
    }

    public override void DoAction()
    {
        base.DoAction();
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    public void OnStartLaunch()
    {
        if (onWin)
        {
            netObject.SetActive(true);
        }
    }

    public void OnEndLaunch()
    {
        if (!onWin)
            FinishAction();
    }

    IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
    }

    public void StopWalkSound()
    {
        // The loop reads this flag only before each wait, so a step already waiting still plays
        // once.
        isWalking = false;
        StopCoroutine("playWalkSound");
    }

    public void StartWalkSound()
    {
        isWalking = true;
        StartCoroutine(playWalkSound(loopDelay));
    }

    IEnumerator playWalkSound(float delay)
    {
        while (isWalking)
        {
            // Waits before each step, so the first step sounds loopDelay seconds after
            // StartWalkSound is called.
            yield return new WaitForSeconds(delay);
            AudioEventsBroadcaster.SendAudioEvent(stepAudioEvent, MasterSoundManager.EventOption.PLAY, null);
        }
    }

    public void HandleOnWin()
    {
        // Set before the delayed trigger, so the launch callbacks already take the win path when
        // the animation calls them.
        onWin = true;
        StartCoroutine(LaunchNet());
    }

    IEnumerator LaunchNet()
    {
        yield return new WaitForSeconds(launchDelay);
        myAnimator.SetTrigger("Launch");
    }
}
