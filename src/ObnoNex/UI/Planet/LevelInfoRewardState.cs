/*
 * Lays out up to two rewards of one tier. Each reward gets a detailed slot with a sprite and
 * quantity, and a big icon prefab that may be animated. Configure rebuilds the slot wrappers and
 * the animator list, then runs CheckDetailedRewards and CheckIconReward. CheckIconReward fills
 * animators and animatorStates. OnEnable replays the stored state triggers on re-enable, and Exit
 * fires "Exit" on every collected animator. With exactly two rewards the slots move to the
 * configured left and right x positions. Otherwise only the left slot is used.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Planet
{
	public class LevelInfoRewardState : MonoBehaviour
	{
		[Header("References")]    
		[Space(5)]
		public GameObject separator;
		public GameObject infoIcon;
		public RectTransform left_Reward_Rect;
		public RectTransform right_Reward_Rect;
		public RectTransform left_big_reward_icon;
		public RectTransform right_big_reward_icon; 

		[Header("Settings")]    
		public Vector3[] rewardsDetailedPositions;
		public Vector3[] rewardsIconsPositions;


		protected LevelInfoRewardContainer.RewardUIDetailed left_RewardUi;
		protected LevelInfoRewardContainer.RewardUIDetailed right_RewardUi;

		List<Animator> animators;
		Dictionary<Animator, string> animatorStates;
		List<GameObject> spawnedIcons;

		/// <summary>
		/// These are the editor defaults used when the component is reset: ±34.22 for the detailed
		/// slots and ±27 for the big icons.
		/// </summary>
		void Reset()
		{
			rewardsDetailedPositions = new Vector3[2];
			rewardsIconsPositions = new Vector3[2];
			rewardsDetailedPositions [0] = new Vector3 (-34.22f, 0, 0);
			rewardsDetailedPositions [1] = new Vector3 (34.22f, 0, 0);
			rewardsIconsPositions [0] = new Vector3 (-27f, 0, 0);
			rewardsIconsPositions [1] = new Vector3 (27f, 0, 0);
		}

		/// <summary>
		/// This re-fires the Locked, Unlocked or Done trigger saved by the last Configure, so the
		/// icon animators show the right state again after reactivation. Before the first Configure
		/// the dictionary is null and nothing fires.
		/// </summary>
		void OnEnable()
		{
			if (animatorStates != null) {
				foreach (KeyValuePair<Animator, string> kvp in animatorStates) {
					kvp.Key.SetTrigger (kvp.Value);
				}
			}
		}

		public void Configure(LevelInfoRewardContainer.TierState state, List<ObnoNex.RewardsSystem.Reward> tier)
		{
			left_RewardUi = new LevelInfoRewardContainer.RewardUIDetailed (left_Reward_Rect);
			right_RewardUi = new LevelInfoRewardContainer.RewardUIDetailed (right_Reward_Rect);

			// The list must exist before CheckIconReward adds to it. Recreating it here also drops
			// animators from earlier calls.
			animators = new List<Animator> ();
			CheckDetailedRewards (state, tier);
			CheckIconReward (state, tier);
		}

		/// <summary>
		/// This does nothing before the first Configure. Destroyed animators are skipped.
		/// </summary>
		public void Exit()
		{
			if (animators != null) {
				foreach (Animator animator in animators) {
					if (animator != null) {
						animator.SetTrigger ("Exit");
					}
				}         
			}
		}

		private void CheckDetailedRewards(LevelInfoRewardContainer.TierState state, List<ObnoNex.RewardsSystem.Reward> tier) 
		{
			int count = 0;
			string rewardTintSufix = string.Empty;
			// Locked tiers load the "_BN" variant of each sprite. For example, a sprite named
			// "gem.png" becomes "gem_BN.png" when locked and stays "gem.png" otherwise.
			if (state == LevelInfoRewardContainer.TierState.Locked)
			{
				rewardTintSufix += "_BN";
			}

			rewardTintSufix += ".png";

			LevelInfoRewardContainer.RewardUIDetailed currentRewardUi = left_RewardUi;
			// The first reward goes to the left slot and every later one to the right slot. With
			// three rewards, the third overwrites the second's sprite and text.
			foreach (ObnoNex.RewardsSystem.Reward r in tier) {
				if (count == 0) 
					currentRewardUi = left_RewardUi;
				else if (count == 1) 
					currentRewardUi = right_RewardUi;

				if (currentRewardUi != null) {
					currentRewardUi.icon.sprite = Singleton<DordaTo> .Instance.atlasLoader.GetUISpriteFromAtlas (Singleton<DordaTo> .Instance.configuration.settings.GetSpriteNameFromKey (r.name).Replace(".png", string.Empty) + rewardTintSufix);
					currentRewardUi.count.text  = r.quantity.ToString ();
				}
				count++;
			}
			// Only exactly two rewards show the right slot and separator. With one, three or more,
			// the right slot is hidden, and with zero rewards the left slot keeps its previous
			// contents.
			if (tier.Count == 2) {
				if(left_RewardUi != null)
					left_RewardUi.rectTransform.anchoredPosition3D = new Vector3 (rewardsDetailedPositions [0].x, left_RewardUi.rectTransform.anchoredPosition3D.y, left_RewardUi.rectTransform.anchoredPosition3D.z);

				if(right_RewardUi != null)
					right_RewardUi.rectTransform.anchoredPosition3D = new Vector3 (rewardsDetailedPositions [1].x, right_RewardUi.rectTransform.anchoredPosition3D.y, right_RewardUi.rectTransform.anchoredPosition3D.z);

				if (right_RewardUi != null)
					right_RewardUi.rectTransform.gameObject.SetActive (true);

				if (separator)
					separator.SetActive (true);
			} else {
				if (separator)
					separator.SetActive (false);
				if (right_RewardUi != null)
					right_RewardUi.rectTransform.gameObject.SetActive (false);
			}
		}

		private void CheckIconReward(LevelInfoRewardContainer.TierState state, List<ObnoNex.RewardsSystem.Reward> tier) 
		{
			int count = 0;
			RectTransform current_reward_icon = left_big_reward_icon;
			// The state map is rebuilt on every call, so OnEnable only replays triggers for the
			// icons spawned most recently.
			animatorStates = new Dictionary<Animator, string> ();
			if (spawnedIcons != null) {
				foreach (GameObject old in spawnedIcons) {
					if (old != null)
						Destroy (old);
				}
			}
			spawnedIcons = new List<GameObject> ();
			// Slot choice matches CheckDetailedRewards, so a third or later reward also parents
			// its prefab under the right icon.
			foreach (ObnoNex.RewardsSystem.Reward r in tier) {
				if (count == 0) 
					current_reward_icon = left_big_reward_icon;
				else if (count == 1) 
					current_reward_icon = right_big_reward_icon;

				if (current_reward_icon != null) {
					// The prefab name depends on both the reward key and its quantity. It is
					// loaded from Resources under "Game/Items/".
					string iconName = Singleton<DordaTo>.Instance.configuration.settings.GetIconFromKeyAndQuantity(r.name, r.quantity);
					// Each call instantiates new icons under the slots; icons from an earlier
					// call are destroyed first.
					GameObject go = GameObject.Instantiate (Resources.Load ("Game/Items/" + iconName) as GameObject);
					spawnedIcons.Add (go);
					// SetParent keeps the world transform by default, so the local position and
					// scale are reset right after to centre the icon at unit scale in the slot.
					go.transform.SetParent (current_reward_icon);
					(go.transform as RectTransform).anchoredPosition3D = Vector3.zero;
					go.transform.localScale = Vector3.one;

					Animator anim = go.GetComponent<Animator> ();
					if (anim != null) {
						animators.Add (anim);

						string target = string.Empty;
						if (state == LevelInfoRewardContainer.TierState.Locked) {
							target = "Locked";
						} else if (state == LevelInfoRewardContainer.TierState.Done) {
							target = "Done";
						} else {
							target = "Unlocked";
						}
						// The trigger name follows the tier state: Locked, Done, or Unlocked for
						// anything else.
						animatorStates.Add (anim, target);
					}
				}
				count++;
			}

			// Same two-reward rule as the detailed slots: the icons only move to their x
			// positions, and the right icon only shows, when the tier has exactly two rewards.
			if (tier.Count == 2) {
				
				if (left_big_reward_icon)
					(left_big_reward_icon.transform as RectTransform).anchoredPosition3D = new Vector3 (rewardsIconsPositions [0].x, (left_big_reward_icon.transform as RectTransform).anchoredPosition3D.y, (left_big_reward_icon.transform as RectTransform).anchoredPosition3D.z);

				if (right_big_reward_icon)
					(right_big_reward_icon.transform as RectTransform).anchoredPosition3D = new Vector3 (rewardsIconsPositions [1].x, (right_big_reward_icon.transform as RectTransform).anchoredPosition3D.y, (right_big_reward_icon.transform as RectTransform).anchoredPosition3D.z);
			
				if (right_big_reward_icon)
					right_big_reward_icon.gameObject.SetActive (true);
			} else {
				if (right_big_reward_icon)
					right_big_reward_icon.gameObject.SetActive (false);
			}
		}           
	}
}
