/*
 * Shared chapter data for planet and event chapters: core-memory levels, named level sets selected
 * by activeLevelsSet, music and a highest tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using ObnoNex.RewardsSystem;

namespace Core.Json.Levels
{
	[Serializable]
	public abstract class AbstractChapter : ICloneable
	{
		public List<AbstractLevel> coreMemories;
		public string activeLevelsSet;
		public Dictionary<string, List<AbstractLevel>> levelsSets;
		public int droid;
		public string musicKey;
		public ChapterMaxTierType maxTier;

		public AbstractChapter()
		{
			this.coreMemories = new List<AbstractLevel>();
			this.levelsSets = new Dictionary<string, List<AbstractLevel>>();
		}

		public object Clone()
		{
			// Shallow copy: the clone shares the same level list and levels-set dictionary as the
			// original.
			return MemberwiseClone();
		}
	}
}
