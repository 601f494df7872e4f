/*
 * Serializable description of one memory: names, scene objects, audio and bundle lists, and
 * materials for locked and unlocked states. Locked reads saved progression keyed by memoryName
 * under coreMemories.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex;

namespace ObnoNex.DroidBay
{
	[System.Serializable]
	public class DroidMemoryData
	{
		public String memoryName;
		public string memoryDescription;

		public string memoryLocalizationKey;
		public GameObject memoryPlanet;
		public Droid memoryDroid;
		public GameObject pathInfoPrefab;
		public string musicAudioEvent;
		public string droidName;
		public string droidPowerUp;

		public string[] bundlesNeeded;
		public string[] soundsNeededInMap;
		public string[] soundsNeededInGame;

		private bool locked;
		public bool Locked
		{
			get
			{
				// Coming-soon chapters count as locked whatever the saved progression says.
				if(AppManager.DordaTo.Instance.configuration.progression.GetChapterInfo(memoryName).isComingSoon)
				{
					return true;
				}
				
				// The first read creates the progression entry and locks it, so this getter writes
				// save data and a new memory starts locked.
				if(!AppManager.DordaTo.Instance.memoryCard.planetProgression.ExistProgression(memoryName, "coreMemories"))
				{
					AppManager.DordaTo.Instance.memoryCard.planetProgression.AddProgression(memoryName, "coreMemories");
					AppManager.DordaTo.Instance.memoryCard.planetProgression.LockProgression(memoryName, "coreMemories", true);
				}
				return AppManager.DordaTo.Instance.memoryCard.planetProgression.IsLockedProgression(memoryName, "coreMemories");
			}
		}

		public Material unlockedMaterial;
		public Material lockedMaterial;
	}
}
