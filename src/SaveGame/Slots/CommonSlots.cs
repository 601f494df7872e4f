using System;

namespace SaveGame
{
	/// <summary>
	/// Records shared by every save version (the None, 1.1 and current slots hold the same shape),
	/// so they live in the SaveGame namespace that all versions see.
	/// </summary>
	[Serializable]
	public class LevelTierSlot
	{
		public string levelTierKey;
		public int difficulty;

		public LevelTierSlot()
		{
		}

		public LevelTierSlot(string levelTierKey, int difficulty)
		{
			this.levelTierKey = levelTierKey;
			this.difficulty = difficulty;
		}
	}

	[Serializable]
	public class ActionTimesSlot
	{
		public string actionKey;
		public int times;

		public ActionTimesSlot()
		{
		}

		public ActionTimesSlot(string actionKey, int times)
		{
			this.actionKey = actionKey;
			this.times = times;
		}
	}

	/// <summary>
	/// A named count: power-ups and consumables are both stored this way.
	/// </summary>
	[Serializable]
	public class PowerUpsSlot
	{
		public string name;
		public int quantity;

		public PowerUpsSlot()
		{
		}

		public PowerUpsSlot(string name, int quantity)
		{
			this.name = name;
			this.quantity = quantity;
		}
	}

	/// <summary>
	/// Lives and the two times that drive their refill; kept as saved, the health area applies the
	/// limits.
	/// </summary>
	[Serializable]
	public class HealthSlot
	{
		public int lives;
		public DateTime timeToRefill;
		public DateTime timeToEndOfInfiniteLives;

		public HealthSlot()
		{
			this.lives = 0;
			this.timeToRefill = DateTime.MinValue;
			this.timeToEndOfInfiniteLives = DateTime.MinValue;
		}
	}
}
