namespace ObnoNex.Game.WorldRepresentation
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using ElmeNex.Core.Utils;
	using UnityEngine;

	/// <summary>
	/// Scenery that reacts as the board's goals progress: once InitComponent has run (after the level
	/// has loaded), every half second each reaction whose percentage is reached runs once (CustomReaction).
	/// </summary>
	public abstract class WinPercentageReactor : MonoBehaviour
	{
		public List<ReactionToPercentage> reactions = new List<ReactionToPercentage>();

		private readonly WaitForSeconds waitSeconds = new WaitForSeconds(0.5f);

		public virtual void InitComponent()
		{
			StopAllCoroutines();
			StartCoroutine(EvaluateReactions());
		}

		protected virtual void OnDestroy()
		{
			StopAllCoroutines();
		}

		private IEnumerator EvaluateReactions()
		{
			while (true)
			{
				if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.WinConditions != null)
				{
					float progress = Singleton<Match3Manager>.Instance.WinConditions.CalculateObjectiveProgress();
					foreach (ReactionToPercentage reaction in reactions)
					{
						if (!reaction.IsConsumed && reaction.normalizedPercentage <= progress)
						{
							reaction.React(() => CustomReaction(reaction));
						}
					}
				}
				yield return waitSeconds;
			}
		}

		protected abstract void CustomReaction(ReactionToPercentage reaction);

		[Serializable]
		public class ReactionToPercentage
		{
			/// <summary>
			/// Goal progress, 0 to 1, from which the reaction runs.
			/// </summary>
			public float normalizedPercentage;
			public string parameterKey;
			public string parameterValue;

			protected bool consumed;

			public bool IsConsumed { get { return consumed; } }

			public void React(Action action)
			{
				consumed = true;
				if (action != null)
				{
					action();
				}
			}
		}
	}
}
