/*
 * Mission completed by earning at least 3 stars on each listed level of the character's chapter.
 * Deserialize reads levelTargetNumbers from the mission dictionary. GetPercentageCompleted looks
 * each level up in the saved "coreMemories" progression and returns the share of levels that reach
 * 3 stars.
 */
using System.Collections.Generic;
using Core.Json.Missions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionMaster : global::Core.Json.Missions.AbstractMission
	{
		public global::System.Collections.Generic.List<int> levelTargetNumbers;

		private global::System.Collections.Generic.List<int> levelNumbersToGoInMap;

		public MissionMaster()
		{
			levelTargetNumbers = new global::System.Collections.Generic.List<int>();
		}

		/// <summary>
		/// A null or empty target list counts as fully complete. Example: targets 4, 5 and 6 with
		/// 3, 2 and 3 stars give 2 / 3.
		/// </summary>
		public override float GetPercentageCompleted()
		{
			if (levelTargetNumbers == null || levelTargetNumbers.Count == 0)
			{
				return 1f;
			}
			int mastered = 0;
			for (int i = 0; i < levelTargetNumbers.Count; i++)
			{
				// Target numbers are lowered by one before the lookup, so level 4 is read as 3.
				int levelNumber = levelTargetNumbers[i] - 1;
				SaveGame.Slots.AbstractLevelSlot levelInfo = global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(this.Character.chapterId, "coreMemories", levelNumber);
				// A level with no saved info counts as not mastered.
				if (levelInfo != null && levelInfo.stars >= 3)
				{
					mastered++;
				}
			}
			return (float)mastered / (float)levelTargetNumbers.Count;
		}

		/// <summary>
		/// Caches the same list object as levelTargetNumbers, so a later reassignment of that field
		/// is not seen.
		/// </summary>
		public override global::System.Collections.Generic.List<int> GetLevelNumbersToGoInMap()
		{
			if (levelNumbersToGoInMap == null)
			{
				levelNumbersToGoInMap = levelTargetNumbers;
			}
			return levelNumbersToGoInMap;
		}

		public override global::Core.Json.Missions.MissionType GetMissionType()
		{
			return global::Core.Json.Missions.MissionType.MASTER;
		}

		public override void InitComponentCustom()
		{
			levelTargetNumbers = new global::System.Collections.Generic.List<int>();
		}

		/// <summary>
		/// levelTargetNumbers is taken only when its value is exactly an int[]; otherwise the
		/// constructor's empty list remains, which counts as complete.
		/// </summary>
		public override global::Core.Json.Missions.AbstractMission Deserialize(global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> missionDict)
		{
			global::Core.Json.MissionsV2.CustomMissions.MissionMaster missionMaster = new global::Core.Json.MissionsV2.CustomMissions.MissionMaster();
			missionMaster = (global::Core.Json.MissionsV2.CustomMissions.MissionMaster)BaseDeserialize(missionMaster, missionDict);
			if (missionDict != null && missionDict.ContainsKey("levelTargetNumbers") && missionDict["levelTargetNumbers"] is int[])
			{
				int[] array = missionDict["levelTargetNumbers"] as int[];
				if (array != null)
				{
					missionMaster.levelTargetNumbers = new global::System.Collections.Generic.List<int>(array);
				}
			}
			return missionMaster;
		}

		protected override global::Core.Json.Missions.AbstractMissionSaveGame CreateMissionSaveGame()
		{
			return new global::Core.Json.MissionsV2.CustomMissions.MissionMasterSaveGame(id);
		}
	}
}
