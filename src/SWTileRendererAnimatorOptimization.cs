/*
 * Turns off the whole Animator once this state has finished one full play and the other layer is
 * idle: layer 1 in Empty, or layer 0 in IdleNotGlowing.
 */
using UnityEngine;

public class SWTileRendererAnimatorOptimization : StateMachineBehaviour 
{
	private bool endStateReached;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The flag resets on each entry, so the check runs once for each time the state is
		// entered.
		endStateReached = false;
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!endStateReached)
		{
			if (stateInfo.normalizedTime >= 1f)
			{
				endStateReached = true;

				if (layerIndex == 0 && animator.GetCurrentAnimatorStateInfo(1).IsName("Empty") ||
					layerIndex == 1 && animator.GetCurrentAnimatorStateInfo(0).IsName("IdleNotGlowing"))
				{
					animator.enabled = false;
				}
			}
		}
	}
}
