/*
 * Planet level that adds gate blocking, key and hard-coin unlock costs, and three reward tiers.
 * The chained constructors set the index, progress state and layout, and the last one also sets
 * the blocked flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using JsonFx.Json;
using ObnoNex.RewardsSystem;
using Core.Json.Levels.WinConditionsSerializer;

namespace Core.Json.Levels
{
	[Serializable]
	public class PlanetLevel : AbstractLevel
	{
		public bool isBlocked;
		public int quantityKey;
		public bool canBuyWithHardCoins;
		public int quantityHardCoins;
		public string heroicMemoryPrefabName;
		public bool isOnlyOneTier;
		public List<Reward> tier1;
		public List<Reward> tier2;
		public List<Reward> tier3;

		public PlanetLevel() : base()
		{
			this.tier1 = new List<Reward>();
			this.tier2 = new List<Reward>();
			this.tier3 = new List<Reward>();
			this.isBlocked = false;
			// Buying with hard coins is allowed by default, at a cost of 0 until the data sets
			// one.
			this.canBuyWithHardCoins = true;
			this.quantityKey = 0;
			this.quantityHardCoins = 0;
			this.heroicMemoryPrefabName = string.Empty;
		}
		
		public PlanetLevel(int index, bool inProgress, string layoutPrefab) : this()
		{
			this.index = index;
			this.inProgress = inProgress;
			this.layoutPrefab = layoutPrefab;
			// Difficulty is reset to 0 in both positional constructors.
			this.difficulty = 0;
		}
		
		public PlanetLevel(int index, bool inProgress, string layoutPrefab, bool blockedByGate) : this(index, inProgress, layoutPrefab)
		{
			this.isBlocked = blockedByGate;
		}

	}
}
