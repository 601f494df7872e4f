/*
 * Holds the currency part of a save slot. The constructor loads soft and hard coin counts and
 * double-reward state from the "currencies" JSON section, passing a fallback value for each field,
 * and the getters, setters and adders afterwards read and write slot.currencies directly.
 */
using System.Collections.Generic;
using ObnoNex.Utils;
using SaveGame.Slots;
using System;

namespace SaveGame.Areas
{
	public class Currency
	{

		private SWSlot 		slot;

		public Currency (SWSlot slot, Dictionary<string, object> jsonDict)
		{
			this.slot = slot;

			if (jsonDict == null)
				return;

			// A null dictionary loads nothing; otherwise the "currencies" key must exist, or the
			// indexer throws.
			Deserialize (jsonDict ["currencies"] as Dictionary<string, object>);
		}

		void Deserialize (Dictionary<string, object> currencies)
		{
			slot.currencies.softCoins 			= currencies.TryGetValue <int> ("softCoins", 0);
			slot.currencies.hardCoins 			= currencies.TryGetValue <int> ("hardCoins", 0);
			// The stored key is "accumulatedChancedOfDoubleReward", spelled differently from the
			// field, so anything writing this section must use that exact string; the fallback
			// here is 0.1.
			slot.currencies.accumulatedChanceOfDoubleReward = currencies.TryGetValue <float> ("accumulatedChancedOfDoubleReward", 0.1f);
			slot.currencies.timeToEndDoubleReward = currencies.TryGetValue <DateTime> ("timeToEndDoubleReward", DateTime.MinValue);
			// The flag is read from the key "shouldApplyDoubleRewardThisTime", while
			// hasAskedForReward is not loaded at all and keeps its current slot value.
			slot.currencies.grantedDoubleRewardInLatestLevel = currencies.TryGetValue <bool> ("shouldApplyDoubleRewardThisTime", false);
		}

		public int GetSoftCoins ()
		{
			return slot.currencies.softCoins;
		}

		/// <summary>
		/// A negative amount subtracts and no lower bound is enforced, so 100 plus -130 leaves -30.
		/// </summary>
		public void AddSoftCoins (int ammount)
		{
			slot.currencies.softCoins += ammount;
		}

		public void SetSoftCoins (int ammount)
		{
			slot.currencies.softCoins = ammount;
		}

		public int GetHardCoins ()
		{
			return slot.currencies.hardCoins;
		}

		public void AddHardCoins (int ammount)
		{
			// Same unbounded addition as soft coins, applied to hard coins.
			slot.currencies.hardCoins += ammount;
		}

		public void SetHardCoins (int ammount)
		{
			slot.currencies.hardCoins = ammount;
		}

		public DateTime TimeToEndDoubleReward
		{
			get { return slot.currencies.timeToEndDoubleReward; }
			set { slot.currencies.timeToEndDoubleReward = value; }
		}

		public bool HasAskedForReward
		{
			get { return slot.currencies.hasAskedForReward; }
			set { slot.currencies.hasAskedForReward = value; }
		}

		public float AccumulatedChanceOfDoubleReward
		{
			get { return slot.currencies.accumulatedChanceOfDoubleReward; }
			set { slot.currencies.accumulatedChanceOfDoubleReward = value; }
		}

		public bool GrantedDoubleRewardInLatestLevel
		{
			get { return slot.currencies.grantedDoubleRewardInLatestLevel; }
			set { slot.currencies.grantedDoubleRewardInLatestLevel = value; }
		}
	}
}
