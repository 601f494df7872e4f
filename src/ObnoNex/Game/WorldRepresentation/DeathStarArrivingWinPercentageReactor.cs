/*
 * Reacts to a win-percentage reaction by setting an Animator integer; parameterValue must parse as
 * an integer or int.Parse throws.
 */
namespace ObnoNex.Game.WorldRepresentation
{
    using UnityEngine;
    using ElmeNex.Core.Utils;
    using ObnoNex.Utils;

    public class DeathStarArrivingWinPercentageReactor : WinPercentageReactor
    {
        public Animator myAnimator;

        protected override void CustomReaction(ReactionToPercentage reaction)
        {
            myAnimator.SetInteger(reaction.parameterKey, int.Parse(reaction.parameterValue));
        }
    }
}
