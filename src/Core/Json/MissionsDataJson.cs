/*
 * Serializable mission layout. Each character has a pool holding map and droid-bay icons, bundle
 * and prefab name pairs for three mission pop-ups, and a list of ChapterMissions. A separate list
 * holds bonus level entries. Data only, no methods.
 */
using System;
using System.Collections.Generic;

namespace Core.Json
{
	[Serializable]
	public class MissionsDataJson
	{
		[UnityEngine.Header("Mission levels per Characters")]
		public List<PoolCharacterMission> poolCharacterMission;
		[UnityEngine.Header("Bonus levels in Maps")]
		public List<BonusLevelInfo> bonusLevels;
	}

	[Serializable]
	public class PoolCharacterMission
	{
		public string characterName;
		public string characterKey;
		public string mapIcon;
		public string droidBayLockedIcon;
		public string droidBayUnlockedIcon;

		//Prefabs to be shown in the MissionPopUps
		#region PrefabInfo
		public string characterPrefabBundleForDialogPopUp;
		public string characterPrefabNameForDialogPopUp;
		public string characterPrefabBundleForDetailPopUp;
		public string characterPrefabNameForDetailPopUp;
		public string characterPrefabBundleForProgressPopUp;
		public string characterPrefabNameForProgressPopUp;
		#endregion
		
		public List<ChapterMissions> chapters;

		public bool forceUnknown;
	}
}
