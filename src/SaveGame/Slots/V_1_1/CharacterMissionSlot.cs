/*
 * Serializable mission progress for one character, with a list of chapter records. Chapter names
 * are kept as strings, both on each chapter and in activeChapters.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class CharacterMissionSlot
	{
		public string characterName;
		public List<CharacterChapterMissionSlot> chapters;
		public List<string> activeChapters;

		/// <summary>
		/// characterName stays null until assigned.
		/// </summary>
		public CharacterMissionSlot()
		{
			this.chapters = new List<CharacterChapterMissionSlot>();
			this.activeChapters = new List<string>();
		}
	}
	[System.Serializable]
	public class CharacterChapterMissionSlot
	{
		public string chapterName;
		public bool wasUnlockedInDroidBay;
		public List<int> levelsAchievedXP;
		public List<string> dialoguesShownId;
		public bool	wasLockedInAlbum;
		public bool	wasUnlockedInAlbum;

		public CharacterChapterMissionSlot()
		{
			this.levelsAchievedXP = new List<int>();
			this.dialoguesShownId = new List<string>();
		}

		/// <summary>
		/// Chains to the empty constructor, then replaces levelsAchievedXP with the caller's list
		/// by reference, so later changes to that list show here. Passing null leaves the field
		/// null.
		/// </summary>
		public CharacterChapterMissionSlot(string chapterName, List<int> levelsAchievedXP) : this()
		{
			this.chapterName = chapterName;
			this.levelsAchievedXP = levelsAchievedXP;
		}
	}
}
