using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using Core.Json;
using Core.Json.Missions;
using ObnoNex.Ads;
using ObnoNex.AppManager;
using ObnoNex.Missions;

namespace ObnoNex.RewardsSystem
{
	/// <summary>
	/// Hands out rewards. Won rewards wait in the save game's inbox, under a location (the chapter
	/// that gave them), until the map runs CheckRewards: each one is then granted by the
	/// RewardBehaviour made for it (which also animates it) or, when there is none, granted here
	/// directly: currencies through the PaymentsManager, power-ups and consumables into the
	/// ItemController, lives to the HealthController, chests opened into their contents and
	/// characters activated in their chapter. The reward leaves the inbox and the game is saved
	/// as it is granted.
	/// </summary>
	public class RewardController : MonoBehaviour
	{
		#region Events
		/// <summary>
		/// Raised when CheckRewards has gone through every pending reward.
		/// </summary>
		public static event Action OnRewardsCompleted;
		/// <summary>
		/// Raised before a reward behaviour executes, so a listener can change it (for example turn
		/// its animation off).
		/// </summary>
		public static event Action<RewardBehaviour> OnBeforeExecute;
		/// <summary>
		/// A reward granted without a reward behaviour.
		/// </summary>
		public static event Action<Reward> OnRewardGranted;
		/// <summary>
		/// A chest opened: its name and the rewards that came out of it.
		/// </summary>
		public static event Action<string, List<Reward>> OnChestOpened;
		#endregion

		#region Inspector
		[Header("References")]
		/// <summary>
		/// Reward behaviour prefabs, named after the reward ("Gems_Reward") or its family
		/// ("PowerUp_Reward"). Missing ones are looked up in Resources under Game/Items/.
		/// </summary>
		public List<RewardBehaviour> rewardBehaviours = new List<RewardBehaviour>();

		[Header("Settings")]
		/// <summary>
		/// Longest wait, in seconds, for a reward animation before the next reward.
		/// </summary>
		public float asyncExecutionTimeout = 10f;
		#endregion

		#region Private Fields
		private readonly Dictionary<string, RewardBehaviour> behaviourInstances = new Dictionary<string, RewardBehaviour>();
		private readonly List<string> pendingLocations = new List<string>();
		private bool checkingRewards;
		#endregion

		#region Unity
		private void OnDestroy()
		{
			MissionsManager.OnCharacterRewardShowed -= HandleOnCharacterRewardShowed;
		}
		#endregion

		#region Public Methods
		public void InitComponent()
		{
			MissionsManager.OnCharacterRewardShowed -= HandleOnCharacterRewardShowed;
			MissionsManager.OnCharacterRewardShowed += HandleOnCharacterRewardShowed;
		}

		/// <summary>
		/// Keeps a copy of the reward in the inbox of location until CheckRewards grants it. Rewards
		/// of the same name add up.
		/// </summary>
		public void SendRewardToInbox(Reward reward, string location)
		{
			if (reward == null || string.IsNullOrEmpty(reward.name) || reward.quantity <= 0)
			{
				return;
			}

			Reward copy = reward.Clone();
			if (string.IsNullOrEmpty(copy.chapterName))
			{
				copy.chapterName = location;
			}
			Singleton<DordaTo>.Instance.memoryCard.inbox.AddReward(location, copy);
			Singleton<DordaTo>.Instance.SaveGame(false, null);
		}

		/// <summary>
		/// Grants, one after another and with their animations, the rewards waiting in the inbox of
		/// location, then raises OnRewardsCompleted. A call while rewards are being granted is run
		/// after them.
		/// </summary>
		public void CheckRewards(string location)
		{
			pendingLocations.Add(location);
			if (!checkingRewards)
			{
				StartCoroutine(CheckRewardsLogic());
			}
		}

		/// <summary>
		/// Grants at once, with no animation and no event, what is left in the current map's inbox.
		/// </summary>
		public void CheckRewardsQuietly()
		{
			string location = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			List<Reward> rewards = GetInboxRewards(location);
			for (int i = 0; i < rewards.Count; i++)
			{
				GrantFromInbox(location, rewards[i]);
			}
		}

		/// <summary>
		/// Grants one reward now (with its animation), outside the inbox.
		/// </summary>
		public void GiveReward(Reward reward)
		{
			if (reward == null)
			{
				return;
			}
			string location = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			Reward copy = reward.Clone();
			if (string.IsNullOrEmpty(copy.chapterName))
			{
				copy.chapterName = location;
			}
			StartCoroutine(ExecuteReward(location, copy, true));
		}

		/// <summary>
		/// Grants rewards now, without animation (for example when a popup shows them).
		/// </summary>
		public void GiveRewardsQuietly(List<Reward> rewards)
		{
			if (rewards == null)
			{
				return;
			}
			for (int i = 0; i < rewards.Count; i++)
			{
				if (rewards[i] != null)
				{
					GrantReward(rewards[i].Clone());
				}
			}
			Singleton<DordaTo>.Instance.SaveGame(false, null);
		}

		/// <summary>
		/// Opens a chest: one of its variants at random, and from it "ammount" rewards drawn by their
		/// percent weights (each at most once). The rewards are granted and returned.
		/// </summary>
		public List<Reward> OpenChest(string chestName, string chapterName)
		{
			List<Reward> contents = RollChest(chestName, chapterName);
			for (int i = 0; i < contents.Count; i++)
			{
				GrantReward(contents[i]);
			}

			if (OnChestOpened != null)
			{
				OnChestOpened(chestName, contents);
			}
			return contents;
		}
		#endregion

		#region Checking
		private IEnumerator CheckRewardsLogic()
		{
			checkingRewards = true;

			while (pendingLocations.Count > 0)
			{
				string location = pendingLocations[0];
				pendingLocations.RemoveAt(0);

				List<Reward> rewards = GetInboxRewards(location);
				for (int i = 0; i < rewards.Count; i++)
				{
					// A reward granted meanwhile (CheckRewardsQuietly) is not in the inbox anymore.
					if (!IsInInbox(location, rewards[i]))
					{
						continue;
					}
					yield return StartCoroutine(ExecuteReward(location, rewards[i], true));
				}
			}

			checkingRewards = false;

			if (OnRewardsCompleted != null)
			{
				OnRewardsCompleted();
			}
		}

		/// <summary>
		/// Runs the reward behaviour of the reward and waits for its animation; without a behaviour,
		/// or when the behaviour does not grant it, the reward is granted here.
		/// </summary>
		private IEnumerator ExecuteReward(string location, Reward reward, bool animate)
		{
			RewardBehaviour behaviour = GetRewardBehaviour(reward);
			bool executed = false;

			if (behaviour != null)
			{
				behaviour.disableAnimation = !animate;
				if (OnBeforeExecute != null)
				{
					OnBeforeExecute(behaviour);
				}

				try
				{
					executed = behaviour.Execute(location, reward);
				}
				catch (Exception e)
				{
					Debug.LogError("[RewardController] " + reward.name + " reward failed: " + e.Message);
					executed = false;
				}

				// A behaviour that failed before granting leaves the reward in the inbox.
				if (IsInInbox(location, reward))
				{
					executed = false;
				}
			}

			if (!executed)
			{
				GrantFromInbox(location, reward);
				yield break;
			}

			float elapsed = 0f;
			while (behaviour != null && behaviour.IsExecutingAsync && !behaviour.disableAnimation && elapsed < asyncExecutionTimeout)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}
		}

		private void GrantFromInbox(string location, Reward reward)
		{
			GrantReward(reward);
			Singleton<DordaTo>.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
			Singleton<DordaTo>.Instance.SaveGame(false, null);
		}

		private List<Reward> GetInboxRewards(string location)
		{
			List<Reward> rewards = Singleton<DordaTo>.Instance.memoryCard.inbox.GetRewardsFromLocation(location);
			// A copy: granting removes rewards from the stored list.
			return rewards != null ? new List<Reward>(rewards) : new List<Reward>();
		}

		private bool IsInInbox(string location, Reward reward)
		{
			List<Reward> rewards = Singleton<DordaTo>.Instance.memoryCard.inbox.GetRewardsFromLocation(location);
			return rewards != null && rewards.Contains(reward);
		}
		#endregion

		#region Granting
		/// <summary>
		/// Grants a reward by its name, or else by its family.
		/// </summary>
		private void GrantReward(Reward reward)
		{
			if (reward == null || string.IsNullOrEmpty(reward.name) || reward.quantity <= 0)
			{
				return;
			}

			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			string chapterName = string.IsNullOrEmpty(reward.chapterName) ? dordaTo.memoryCard.user.GetCurrentMap() : reward.chapterName;

			switch (reward.name)
			{
				case DordaTo.HARD_COIN_KEY:
					GiftHardCoins(ApplyDoubleReward(reward.quantity));
					break;
				case DordaTo.SOFT_COIN_KEY:
					GiftSoftCoins(reward.quantity);
					break;
				case DordaTo.LIVE_KEY:
					dordaTo.healthController.AddLives(reward.quantity);
					break;
				case DordaTo.UNLIMITED_LIVES_KEY:
					// Unlimited lives are given in minutes.
					dordaTo.healthController.AddInfiniteLivesMinutes(reward.quantity);
					break;
				case DordaTo.EXTRAMOVES_KEY:
					dordaTo.itemController.AddConsumible(reward.name, reward.quantity);
					break;
				default:
					GrantRewardByFamily(reward, chapterName);
					break;
			}

			if (OnRewardGranted != null)
			{
				OnRewardGranted(reward);
			}
		}

		private void GrantRewardByFamily(Reward reward, string chapterName)
		{
			DordaTo dordaTo = Singleton<DordaTo>.Instance;

			switch (GetFamily(reward))
			{
				case FamilyRewards.Consumible:
					dordaTo.itemController.AddConsumible(reward.name, reward.quantity);
					break;
				case FamilyRewards.Chest:
					for (int i = 0; i < reward.quantity; i++)
					{
						OpenChest(reward.name, chapterName);
					}
					break;
				case FamilyRewards.Character:
					dordaTo.missionsManager.ActivateCharacterByAlbumKey(chapterName, reward.name);
					break;
				case FamilyRewards.Mission:
					Debug.LogWarning("[RewardController] Mission rewards are not granted: " + reward.name);
					break;
				default:
					// Power-ups and other virtual items (by their VirtualItemIds name).
					GiftPowerUp(reward.name, ApplyDoubleReward(reward.quantity));
					break;
			}
		}

		/// <summary>
		/// The reward's family; a plain "Currency" reward that is a configured item takes the item's
		/// family, and a configured power-up counts as a power-up.
		/// </summary>
		private FamilyRewards GetFamily(Reward reward)
		{
			FamilyRewards family = FamilyRewards.Currency;
			if (!string.IsNullOrEmpty(reward.family))
			{
				Enum.TryParse(reward.family, out family);
			}
			if (family != FamilyRewards.Currency)
			{
				return family;
			}

			DataConf configuration = Singleton<DordaTo>.Instance.configuration;
			if (configuration == null || configuration.items == null)
			{
				return family;
			}

			List<ItemReward> itemRewards = configuration.items.ItemRewards;
			if (itemRewards != null)
			{
				for (int i = 0; i < itemRewards.Count; i++)
				{
					if (itemRewards[i] != null && itemRewards[i].name == reward.name)
					{
						return itemRewards[i].family;
					}
				}
			}

			if (configuration.items.Boxes != null && Singleton<DordaTo>.Instance.itemController.GetBox(reward.name) != null)
			{
				return FamilyRewards.Chest;
			}
			return family;
		}

		private List<Reward> RollChest(string chestName, string chapterName)
		{
			List<Reward> contents = new List<Reward>();
			BoxesJson box = Singleton<DordaTo>.Instance.itemController.GetBox(chestName);
			if (box == null || box.boxVariant == null || box.boxVariant.Count == 0)
			{
				Debug.LogWarning("[RewardController] Unknown or empty chest: " + chestName);
				return contents;
			}

			BoxVariant variant = box.boxVariant[UnityEngine.Random.Range(0, box.boxVariant.Count)];
			if (variant == null || variant.BoxPossibleRewards == null)
			{
				return contents;
			}

			List<BoxReward> candidates = new List<BoxReward>();
			for (int i = 0; i < variant.BoxPossibleRewards.Count; i++)
			{
				BoxReward boxReward = variant.BoxPossibleRewards[i];
				if (boxReward != null && !string.IsNullOrEmpty(boxReward.itemRewards) && boxReward.quantity > 0)
				{
					candidates.Add(boxReward);
				}
			}

			int draws = Mathf.Clamp(box.ammount <= 0 ? candidates.Count : box.ammount, 0, candidates.Count);
			for (int d = 0; d < draws; d++)
			{
				BoxReward picked = PickWeighted(candidates);
				candidates.Remove(picked);
				contents.Add(new Reward(picked.itemRewards, picked.quantity, picked.family.ToString(), chapterName));
			}
			return contents;
		}

		/// <summary>
		/// Picks by percent weights; when every weight is 0 the pick is uniform.
		/// </summary>
		private static BoxReward PickWeighted(List<BoxReward> candidates)
		{
			int total = 0;
			for (int i = 0; i < candidates.Count; i++)
			{
				total += Mathf.Max(0, candidates[i].percent);
			}
			if (total <= 0)
			{
				return candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}

			int roll = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < candidates.Count; i++)
			{
				roll -= Mathf.Max(0, candidates[i].percent);
				if (roll < 0)
				{
					return candidates[i];
				}
			}
			return candidates[candidates.Count - 1];
		}

		private int ApplyDoubleReward(int quantity)
		{
			if (AdsManager.ShouldApplyDoubleReward())
			{
				return Mathf.CeilToInt(quantity * Singleton<DordaTo>.Instance.configuration.settings.GetRewardMultiplier());
			}
			return quantity;
		}

		private void GiftHardCoins(int amount)
		{
			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			if (dordaTo.paymentsManager != null)
			{
				dordaTo.paymentsManager.GiftHardCoins(amount);
			}
			else
			{
				dordaTo.currencyController.IncrementHardCoins(amount);
			}
		}

		private void GiftSoftCoins(int amount)
		{
			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			if (dordaTo.paymentsManager != null)
			{
				dordaTo.paymentsManager.GiftSoftCoins(amount);
			}
			else
			{
				dordaTo.currencyController.IncrementSoftCoins(amount);
			}
		}

		private void GiftPowerUp(string name, int amount)
		{
			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			if (dordaTo.paymentsManager != null)
			{
				dordaTo.paymentsManager.GiftPowerUp(name, amount);
				return;
			}

			if (!dordaTo.itemController.NewPowerUp(name, amount))
			{
				dordaTo.itemController.IncrementPowerUp(name, amount);
			}
			dordaTo.SaveGame(false, null);
		}
		#endregion

		#region Reward Behaviours
		/// <summary>
		/// The behaviour instance (kept under this object) for the reward: by reward name, then by
		/// family; null when there is none.
		/// </summary>
		private RewardBehaviour GetRewardBehaviour(Reward reward)
		{
			RewardBehaviour behaviour = GetRewardBehaviour(reward.name);
			if (behaviour == null && !string.IsNullOrEmpty(reward.family))
			{
				behaviour = GetRewardBehaviour(reward.family);
			}
			return behaviour;
		}

		private RewardBehaviour GetRewardBehaviour(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			RewardBehaviour instance;
			if (behaviourInstances.TryGetValue(key, out instance))
			{
				if (instance != null)
				{
					return instance;
				}
				behaviourInstances.Remove(key);
			}

			RewardBehaviour prefab = FindRewardPrefab(key);
			if (prefab == null)
			{
				return null;
			}

			instance = Instantiate(prefab, transform);
			instance.name = prefab.name;
			behaviourInstances[key] = instance;
			return instance;
		}

		private RewardBehaviour FindRewardPrefab(string key)
		{
			string prefabName = key + DordaTo.REWARDS_TYPE;
			for (int i = 0; i < rewardBehaviours.Count; i++)
			{
				RewardBehaviour prefab = rewardBehaviours[i];
				if (prefab != null && (prefab.name == prefabName || prefab.name == key))
				{
					return prefab;
				}
			}

			GameObject resource = Resources.Load(DordaTo.ITEMS_PATH + prefabName) as GameObject;
			return resource != null ? resource.GetComponent<RewardBehaviour>() : null;
		}
		#endregion

		#region Missions
		/// <summary>
		/// The rewards popup of a character level-up shows the rewards of the level the mission
		/// completes; they are granted here as they are shown.
		/// </summary>
		private void HandleOnCharacterRewardShowed(string missionId)
		{
			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			AbstractMission mission = dordaTo.missionsManager.GetMission(missionId);
			if (mission == null || mission.Character == null)
			{
				return;
			}

			CharacterMission character = mission.Character;
			if (character.GetLevel() - 1 >= character.characterLevels.Count)
			{
				return;
			}

			List<Reward> rewards = dordaTo.missionsManager.ConvertMissionRewardsToRewardsSystem(
				character.GetCurrentLevelRewards(), dordaTo.memoryCard.user.GetCurrentMap());
			GiveRewardsQuietly(rewards);
		}
		#endregion
	}
}
