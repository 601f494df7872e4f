/*
 * Fires one-time animation triggers as the win objective progresses. A coroutine checks every
 * reaction each half second and fires any that has not fired yet once Match3Manager's objective
 * progress reaches its normalized threshold. Consuming a reaction marks it so it never fires
 * again, and OnDestroy stops the polling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using ElmeNex.Core;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class WinPercentageActorController : AbstractIdleActorController
  {
    [Header("")]
    [Space(5)]
    public List <ReactionToPercentage> reactions;

    private WaitForSeconds waitSeconds;

    protected override void InitComponent()
    {
      base.InitComponent();
      // One WaitForSeconds is created and reused on every loop pass.
      waitSeconds = new WaitForSeconds(0.5f);
      StartCoroutine(EvaluateReaction());
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      StopAllCoroutines();
    }

    /// <summary>
    /// Several reactions can fire in the same pass if progress jumps past their thresholds
    /// together.
    /// </summary>
    private IEnumerator EvaluateReaction()
    {
      while (true)
      {
        foreach (ReactionToPercentage reaction in reactions)
        {
          if (!reaction.IsConsumed && reaction.PercentageIsReached)
          {
            reaction.React(() => CustomReaction(reaction));
          }
        }
        yield return waitSeconds;
      }
    }

    /// <summary>
    /// Virtual so subclasses can replace the default trigger with their own response.
    /// </summary>
    protected virtual void CustomReaction (ReactionToPercentage reaction)
    {
      myAnimator.SetTrigger(reaction.animationTrigger);
    }

    [Serializable]
    public class ReactionToPercentage
    {
      /// <summary>
      /// Threshold on the 0–1 progress scale; for example, 0.5 fires once progress reaches half the
      /// objective.
      /// </summary>
      public float normalizedPercentage;
      public string animationTrigger;
      
      protected bool consumed;

      /// <summary>
      /// Marks the reaction as consumed before running the action, so it is never fired twice.
      /// </summary>
      public void React (Action _action)
      {
        consumed = true;
        _action?.Invoke();
      }

      public bool IsConsumed
      {
        get { return consumed; }
      }

      public bool PercentageIsReached
      {
        get { return normalizedPercentage <= Match3Manager.Instance.WinConditions.CalculateObjectiveProgress(); }
      }
    }
  }
}
