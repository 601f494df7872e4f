using System;
using System.Collections.Generic;
using Core.Json.Missions;
using JsonFx.Json;
using ObnoNex.RewardsSystem;

namespace SaveGame.Slots
{
	/// <summary>
	/// One played level: its best result and the failed tries since the last win.
	/// </summary>
	[Serializable]
	public abstract class AbstractLevelSlot
	{
		public int stars;
		public int score;
		public int retries;
	}

	[Serializable]
	public class LevelSlot : AbstractLevelSlot
	{
	}

	[Serializable]
	public class EventLevelSlot : AbstractLevelSlot
	{
	}

	[Serializable]
	public class PlanetProgressionSlot
	{
		public string name;
		public bool isLocked;
		public List<LevelSlot> levels;

		public PlanetProgressionSlot()
		{
			this.levels = new List<LevelSlot>();
		}

		public PlanetProgressionSlot(string name) : this()
		{
			this.name = name;
		}

		/// <summary>
		/// Levels are recorded in order, one entry a played level, so the last finished index is the
		/// farthest; -1 when none. A level only lost so far holds its failed tries and no stars.
		/// </summary>
		public int farthestLevelFinished
		{
			get
			{
				int last = levels.Count - 1;
				while (last >= 0 && levels[last].stars <= 0 && levels[last].retries > 0)
				{
					last--;
				}
				return last;
			}
		}
	}

	/// <summary>
	/// Event progress is not derived from the levels: events restart from checkpoints, so the
	/// farthest level is stored on its own.
	/// </summary>
	[Serializable]
	public class EventProgressionSlot
	{
		public string name;
		public int variation;
		public int farthestLevelFinished;
		public int timesCompleted;
		public DateTime passExpirationDate;
		public List<AbstractLevelSlot> levels;

		public EventProgressionSlot()
		{
			this.farthestLevelFinished = -1;
			this.passExpirationDate = DateTime.MinValue;
			this.levels = new List<AbstractLevelSlot>();
		}

		public EventProgressionSlot(string name) : this()
		{
			this.name = name;
		}
	}

	/// <summary>
	/// The saved keys of the double reward values are not their field names (see the currency
	/// area): the fields carry the saved names and the properties the names the game uses.
	/// </summary>
	[Serializable]
	public class CurrencySlot
	{
		public int softCoins;
		public int hardCoins;
		public float accumulatedChancedOfDoubleReward;
		public DateTime timeToEndDoubleReward;
		public bool shouldApplyDoubleRewardThisTime;
		public bool hasAskedForReward;

		public CurrencySlot()
		{
			this.accumulatedChancedOfDoubleReward = 0.1f;
			this.timeToEndDoubleReward = DateTime.MinValue;
		}

		[JsonIgnore]
		public float accumulatedChanceOfDoubleReward
		{
			get { return accumulatedChancedOfDoubleReward; }
			set { accumulatedChancedOfDoubleReward = value; }
		}

		[JsonIgnore]
		public bool grantedDoubleRewardInLatestLevel
		{
			get { return shouldApplyDoubleRewardThisTime; }
			set { shouldApplyDoubleRewardThisTime = value; }
		}
	}

	[Serializable]
	public class UserSlot
	{
		public int age;
		public bool isAdult;
		public string currentMap;
		public int timesBoot;
		public int totalWins;
		public DateTime lastTimePlayed;
		public int easyRemainingGamesByTimeSpan;

		/// <summary>
		/// A new profile has not played yet: lastTimePlayed is DateTime.MaxValue, as the user area
		/// reads a missing value.
		/// </summary>
		public UserSlot()
		{
			this.age = 0;
			this.isAdult = false;
			this.lastTimePlayed = DateTime.MaxValue;
		}
	}

	[Serializable]
	public class ShownPromotionInfo
	{
		public string uid;
		public DateTime lastTimeShowed;

		public ShownPromotionInfo()
		{
		}

		public ShownPromotionInfo(string uid, DateTime lastTimeShowed)
		{
			this.uid = uid;
			this.lastTimeShowed = lastTimeShowed;
		}
	}

	[Serializable]
	public class StoreSlot
	{
		public List<string> bundlesProductIdsPurchased;
		public List<string> productIdsActives;
		public List<ShownPromotionInfo> showedPromotionsInfo;
		/// <summary>
		/// Units bought, by product id.
		/// </summary>
		public Dictionary<string, int> purchases;
		public bool isPayerUser;
		public float totalAmountSpent;
		public DateTime nextDateConversionOffer;
		public int numbersOfTimesShowed;

		public StoreSlot()
		{
			this.bundlesProductIdsPurchased = new List<string>();
			this.productIdsActives = new List<string>();
			this.showedPromotionsInfo = new List<ShownPromotionInfo>();
			this.purchases = new Dictionary<string, int>();
			this.nextDateConversionOffer = DateTime.MinValue;
		}
	}

	[Serializable]
	public class InboxSlot
	{
		public string location;
		public List<Reward> rewards;

		public InboxSlot()
		{
			this.rewards = new List<Reward>();
		}

		public InboxSlot(string location) : this()
		{
			this.location = location;
		}
	}

	/// <summary>
	/// Mission saves are written with their concrete class name ("assembly"), which rebuilds them.
	/// </summary>
	[Serializable]
	public class MissionsSlot
	{
		public List<CharacterMissionSaveGame> characters;
		public List<AbstractMissionSaveGame> missions;

		public MissionsSlot()
		{
			this.characters = new List<CharacterMissionSaveGame>();
			this.missions = new List<AbstractMissionSaveGame>();
		}
	}
}
