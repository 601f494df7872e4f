/*
 * Plays a character's coin-throw and approval animations. DoAction starts a coroutine that can
 * wait for a stable board and then fires launchTrigger. Completion is reported only through
 * OnEndLaunch, which calls FinishAction. Separately, each destroyed SWConnectionTile, announced
 * through a static event, can fire pickTrigger, limited to one reaction every reactionWaitTime
 * seconds.
 */
using UnityEngine;
using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using System.Collections;
using ObnoNex.Game.WorldRepresentation.Characters;

public class CaptainIthanoCoinsAnimationsBaseBehaviourActor1 : AbstractBaseBehaviourActor
{
    public Animator myAnimator;
    public Transform dummyCollectPos;
    public GameObject pickEffectPrefrab;

    public string launchTrigger = "ThrowCoins";
    public string pickTrigger = "Aprobation";
    [SerializeField]
    protected float reactionWaitTime = 2;
    /// <summary>
    /// Time.timeSinceLevelLoad of the last approval reaction. It starts at 0, so no reaction can
    /// fire during the first reactionWaitTime seconds.
    /// </summary>
    float timeSinceLastReaction = 0;

    protected override void Awake()
    {
        base.Awake();

        // The event is static, so the handler stays registered until OnDestroy removes it.
        SWConnectionTile.OnDestroyed += HandleOnDestroyed;
    }

    void OnDestroy()
    {
        SWConnectionTile.OnDestroyed -= HandleOnDestroyed;
        base.StopAllCoroutines();
    }

    protected void HandleOnDestroyed(SWConnectionTile tile)
    {
        // With reactionWaitTime 2, a tile destroyed at 1.5s is ignored (0+2 < 1.5 is false). One
        // destroyed at 2.5s fires and stores 2.5, so the next reaction can come only after 4.5s.
        if (timeSinceLastReaction + reactionWaitTime < Time.timeSinceLevelLoad)
        {
            myAnimator.SetTrigger(pickTrigger);
            timeSinceLastReaction = Time.timeSinceLevelLoad;
        }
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

    /// <summary>
    /// Only path to FinishAction here; LogicChain fires the trigger and ends without finishing.
    /// </summary>
    public void OnEndLaunch()
    {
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

        myAnimator.SetTrigger(launchTrigger);
    }
}
