using UnityEngine;

namespace ObnoNex.RewardsSystem
{
	/// <summary>
	/// Grants one kind of reward and plays its animation. Execute grants at once (the save holds the
	/// reward before any animation); an animation that runs on its own calls LaunchInitAsyncExecution
	/// when it starts and LaunchFinishAsyncExecution when it ends, and RewardController waits for it
	/// before the next reward.
	/// </summary>
	public abstract class RewardBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Set before Execute (for example by a tutorial) to skip the animation.
		/// </summary>
		public bool disableAnimation;

		private bool isExecutingAsync;

		public bool IsExecutingAsync
		{
			get { return isExecutingAsync; }
		}

		/// <summary>
		/// Grants reward (taken from the inbox at location) and starts its animation. Returns false
		/// when the reward could not be granted.
		/// </summary>
		public abstract bool Execute(string location, Reward reward);

		protected void LaunchInitAsyncExecution()
		{
			isExecutingAsync = true;
		}

		protected void LaunchFinishAsyncExecution()
		{
			isExecutingAsync = false;
		}
	}
}
