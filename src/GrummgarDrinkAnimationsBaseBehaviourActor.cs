/*
 * Plays a character's launch animation and finishes the action once per DoAction. After the
 * optional wait for a stable board, LogicChain fires launchTrigger and then waits 1.2 seconds.
 * Completion comes from whichever arrives first: an OnEndLaunch call or the end of that wait. The
 * shared isFinishedActionCalled flag makes sure FinishAction runs a single time. DoAction clears
 * the flag so every new action can finish again.
 */
using UnityEngine;
using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using System.Collections;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.Match3Engine.Tiles;

public class GrummgarDrinkAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
    public Animator myAnimator;
    public Transform dummyCollectPos;
    public GameObject pickEffectPrefrab;

    public string launchTrigger = "ThrowCoins";
    [SerializeField]
    protected float reactionWaitTime = 2;
    float timeSinceLastReaction = 0;

    protected override void Awake()
    {
        base.Awake();
    }

    void OnDestroy()
    {
        base.StopAllCoroutines();
    }

    public override void DoAction()
    {
        base.DoAction();
        // Reset before the coroutine starts so the guard in OnEndLaunch and LogicChain applies to
        // this action only.
        isFinishedActionCalled = false;
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    /// <summary>
    /// Set by whichever of OnEndLaunch or LogicChain finishes first. The other one then does
    /// nothing, so FinishAction is not called twice for one DoAction.
    /// </summary>
    bool isFinishedActionCalled = false;
    public void OnEndLaunch()
    {
        if (isFinishedActionCalled)
            return;

        FinishAction();
        isFinishedActionCalled = true;
    }

    protected List<AbstractTile> pendingTilesToDestroy = new List<AbstractTile>();

    IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }

        myAnimator.SetTrigger(launchTrigger);

        // Fallback timeout. If OnEndLaunch has not come within 1.2 seconds of the trigger, the
        // action finishes here.
        yield return new WaitForSeconds(1.2f);

        if(isFinishedActionCalled) yield break;
        FinishAction();
        isFinishedActionCalled = true;
    }
}
