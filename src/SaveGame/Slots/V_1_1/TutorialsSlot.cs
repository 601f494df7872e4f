/*
 * Serializable record of executed tutorial item and group names; both lists start empty, never
 * null.
 */
using System;
using System.Collections.Generic;
namespace SaveGame.Slots.V_1_1{
	[System.Serializable]
	public class TutorialsSlot
	{
		public List<string> executedTutorialItems;
		public List<string> executedTutorialGroups;
		
		public TutorialsSlot()
		{
			executedTutorialItems = new List<string>();
			executedTutorialGroups = new List<string>();
		}

	}
}
