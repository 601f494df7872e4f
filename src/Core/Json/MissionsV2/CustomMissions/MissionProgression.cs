/*
 * Mission to advance the chapter's "coreMemories" progression from the activation level to
 * targetLevelNumber. Progress is the number of levels passed since activation divided by the
 * number of levels between activation and target. The map points at the single target level.
 */
using System.Collections.Generic;
using Core.Json.Missions;
using ObnoNex.Utils;
using SaveGame.Slots;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionProgression : global::Core.Json.Missions.AbstractMission
	{
		public int targetLevelNumber;

		private global::System.Collections.Generic.List<int> levelNumbersToGoInMap;

		/// <summary>
		/// Example: activation 10, target 20, farthest finished 14 gives next level 15 and (15 -
		/// 10) / (20 - 10) = 0.5. The result is not clamped, so it can exceed 1 or be negative.
		/// </summary>
		public override float GetPercentageCompleted()
		{
			int nextLevelNumber = global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(this.Character.chapterId, "coreMemories") + 1;
			float result = 0f;
			int levelsPassed = 0;
			int activationLevel = activationLevelNumber;
			// A negative activation level is treated as 0 for this ratio.
			if (activationLevel < 0)
			{
				activationLevel = 0;
			}
			if (nextLevelNumber < 0)
			{
				result = 0f;
			}
			else
			{
				levelsPassed = nextLevelNumber - activationLevel;
				result = (float)levelsPassed / (float)(targetLevelNumber - activationLevel);
			}
			return result;
		}

		/// <summary>
		/// Built on the first call and cached, so later changes to targetLevelNumber do not change
		/// the returned list.
		/// </summary>
		public override global::System.Collections.Generic.List<int> GetLevelNumbersToGoInMap()
		{
			if (levelNumbersToGoInMap == null)
			{
				levelNumbersToGoInMap = new global::System.Collections.Generic.List<int>();
				levelNumbersToGoInMap.Add(targetLevelNumber);
			}
			return levelNumbersToGoInMap;
		}

		public override global::Core.Json.Missions.MissionType GetMissionType()
		{
			return global::Core.Json.Missions.MissionType.PROGRESS;
		}

		/// <summary>
		/// Clears the target level to 0.
		/// </summary>
		public override void InitComponentCustom()
		{
			targetLevelNumber = 0;
		}

		public override global::Core.Json.Missions.AbstractMission Deserialize(global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> missionDict)
		{
			global::Core.Json.MissionsV2.CustomMissions.MissionProgression missionProgression = new global::Core.Json.MissionsV2.CustomMissions.MissionProgression();
			missionProgression = (global::Core.Json.MissionsV2.CustomMissions.MissionProgression)BaseDeserialize(missionProgression, missionDict);
			if (missionDict != null)
			{
				missionProgression.targetLevelNumber = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(missionDict, "targetLevelNumber", 0);
			}
			return missionProgression;
		}

		protected override global::Core.Json.Missions.AbstractMissionSaveGame CreateMissionSaveGame()
		{
			return new global::Core.Json.MissionsV2.CustomMissions.MissionProgressionSaveGame(id);
		}
	}
}
