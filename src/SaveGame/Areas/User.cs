/*
 * Wraps the user section of a save slot: age and adult flag, current map, boot and win counters,
 * last play time, and a counter of remaining easy games. The constructor loads it from the "user"
 * object, and the other methods read or change the slot data directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using JsonFx.Json;

namespace SaveGame.Areas
{
	public class User
	{
		SWSlot slot;

		public User (SWSlot slot, Dictionary<string, object> jsonDict)
		{	
			this.slot = slot;
			if (jsonDict == null) {
				return;
			}

			// When a dictionary is given, it must contain "user", or the indexer throws.
			this.Deserialize (jsonDict ["user"] as Dictionary<string, object>);
		}

		private void Deserialize(Dictionary<string, object> user)
		{
			slot.user.isAdult = StarWarsUtils.TryGetValue (user, "isAdult", false);
			// Defaults: age 1, map "Jakku", and DateTime.MaxValue as the last play time.
			slot.user.age = StarWarsUtils.TryGetValue (user, "age", 1);
			slot.user.currentMap = StarWarsUtils.TryGetValue (user, "currentMap", "Jakku");
			slot.user.timesBoot = StarWarsUtils.TryGetValue (user, "timesBoot", 0);
			slot.user.totalWins = StarWarsUtils.TryGetValue (user, "totalWins", 0);
			slot.user.lastTimePlayed = StarWarsUtils.TryGetValue (user, "lastTimePlayed", DateTime.MaxValue);
			slot.user.easyRemainingGamesByTimeSpan = StarWarsUtils.TryGetValue (user, "easyRemainingGamesByTimeSpan", 0);
		}

		public int GetAge()
		{
			return slot.user.age;
		}

		public bool IsAdult()
		{
			return slot.user.isAdult;
		}

		public void SetAge(int newAge)
		{
			slot.user.age = newAge;
			// The adult flag follows the age: 17 gives false, and 18 gives true.
			slot.user.isAdult = (newAge >= 18) ? true : false;
		}

		public void SetCurrentMap(string map)
		{
			slot.user.currentMap = map;
		}

		public string GetCurrentMap()
		{
			// An empty or null map also falls back to "Jakku".
			if (string.IsNullOrEmpty(slot.user.currentMap))
				return "Jakku";
			else
				return slot.user.currentMap;
		}

		public void AddBoot()
		{
			slot.user.timesBoot++;
		}

		public int GetBootTimes()
		{
			return slot.user.timesBoot;
		}

		public void AddWin()
		{
			slot.user.totalWins++;
		}

		public int GetTotalWins()
		{
			return slot.user.totalWins;
		}

		public void UpdateLastTimePlayed()
		{
			slot.user.lastTimePlayed = UnbiasedTime.Instance.Now();
		}

		public DateTime GetLastTimePlayed()
		{
			return slot.user.lastTimePlayed;
		}

		public void SetEasyRemainingGamesByTimeSpan(int remainingGames)
		{
			slot.user.easyRemainingGamesByTimeSpan = remainingGames;
		}

		public void UpdateEasyRemainingGamesByTimeSpanCounter()
		{
			// The counter stops at zero and never goes negative.
			if (slot.user.easyRemainingGamesByTimeSpan > 0)
				slot.user.easyRemainingGamesByTimeSpan--;
		}

		public int GetEasyRemainingGamesByTimeSpan()
		{
			return slot.user.easyRemainingGamesByTimeSpan;
		}
	}
}
