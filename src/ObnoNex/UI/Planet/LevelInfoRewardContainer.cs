/*
 * Shows one reward tier of a level. It switches between three backgrounds by tier state, then
 * hands the state and reward list to the first LevelInfoRewardState in states. It also declares
 * RewardUIDetailed, which wraps one reward slot, and the TierState enum used by callers.
 */
using UnityEngine;
using System.Collections.Generic;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Planet
{
	public class LevelInfoRewardContainer : MonoBehaviour
	{

		[Header("References Background")]
		public GameObject baseBackground;
		public GameObject lockedBackground;
		public GameObject doneBackground;
		public GameObject body;

		public LevelInfoRewardState[] states;

		public void Configure(TierState newState, List<ObnoNex.RewardsSystem.Reward> tier)
		{
			ConfigureBackground (newState, tier);
		}

		protected void ConfigureBackground(TierState state, List<ObnoNex.RewardsSystem.Reward> tier)
		{
			switch(state)
			{
			case TierState.Locked:
				SetLockedState ();
				break;
			case TierState.Unlocked:
				SetUnlockedState();
				break;
			case TierState.Done:
				SetDoneState();
				break;
			}
			// Only states[0] is configured, and it must exist. Any further entries are ignored.
			states [0].Configure (state, tier);
		}

		/// <summary>
		/// Each of the three setters leaves exactly one background active. Body is not touched.
		/// </summary>
		private void SetLockedState()
		{
			baseBackground.SetActive(false);
			lockedBackground.SetActive(true);
			doneBackground.SetActive(false);

		}

		private void SetUnlockedState()
		{
			baseBackground.SetActive(true);
			lockedBackground.SetActive(false);
			doneBackground.SetActive(false);
		}

		private void SetDoneState()
		{
			baseBackground.SetActive(false);
			lockedBackground.SetActive(false);
			doneBackground.SetActive(true);
		}
		[System.Serializable]
		public class RewardUIDetailed 
		{
			public RectTransform rectTransform;
			public UnityEngine.UI.Image icon;
			public UnityEngine.UI.Text count;
			/// <summary>
			/// When rectTransform is null, all fields stay null. GetComponentInChildren also checks
			/// the slot object itself, so an Image or Text on the slot root wins over ones on its
			/// children.
			/// </summary>
			public RewardUIDetailed(RectTransform rectTransform)
			{
				if( rectTransform )
				{
					this.rectTransform = rectTransform;
					icon  = rectTransform.gameObject.GetComponentInChildren<UnityEngine.UI.Image>();
					count = rectTransform.gameObject.GetComponentInChildren<UnityEngine.UI.Text>();
				}
			}  
		}    
		public enum TierState
		{
			Locked,
			Unlocked,
			Done
		}
	}
}
