/*
 * Event version of the progression mission. It activates only when the chapter has event
 * progression completed at least eventTimesCompleted times and the main "coreMemories" progression
 * has reached the activation level. Progress uses the same activation-to-target ratio as
 * MissionProgression. The map target is worked out on each call from the chapter's next level.
 */
using System.Collections.Generic;
using Core.Json.Missions;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionProgressionEvent : global::Core.Json.Missions.AbstractMission
	{
		public int eventTimesCompleted;

		public int targetLevelNumber;

		/// <summary>
		/// The checks run in order and the first failure returns false, so a negative activation
		/// level never activates. Example: activation 12 with farthest finished level 11 gives next
		/// level 12, which passes.
		/// </summary>
		public override bool ReachActivation()
		{
			if (activationLevelNumber < 0)
			{
				return false;
			}
			if (!global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.memoryCard.eventProgression.ExistProgression(this.Character.chapterId, "coreMemories"))
			{
				return false;
			}
			if (global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.memoryCard.eventProgression.GetTimesCompleted(this.Character.chapterId, "coreMemories") < eventTimesCompleted)
			{
				return false;
			}
			int nextLevelNumber = global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(this.Character.chapterId, "coreMemories") + 1;
			return nextLevelNumber >= activationLevelNumber;
		}

		/// <summary>
		/// Example: activation 5, target 15, farthest finished 9 gives (10 - 5) / (15 - 5) = 0.5.
		/// The result is unclamped and does not consider the event checks from ReachActivation.
		/// </summary>
		public override float GetPercentageCompleted()
		{
			int nextLevelNumber = global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(this.Character.chapterId, "coreMemories") + 1;
			float result = 0f;
			int levelsPassed = 0;
			int activationLevel = activationLevelNumber;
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
		/// Returns a new list on each call, one above the chapter's next level, so it follows
		/// progress instead of a fixed target.
		/// </summary>
		public override global::System.Collections.Generic.List<int> GetLevelNumbersToGoInMap()
		{
			return new List<int> {
				ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(this.Character.chapterId) + 1
			};
		}

		public override global::Core.Json.Missions.MissionType GetMissionType()
		{
			return global::Core.Json.Missions.MissionType.PROGRESS_EVENT;
		}

		public override void InitComponentCustom()
		{
			eventTimesCompleted = 0;
			targetLevelNumber = 0;
		}

		/// <summary>
		/// Keys missing from the dictionary leave eventTimesCompleted and targetLevelNumber at 0.
		/// </summary>
		public override global::Core.Json.Missions.AbstractMission Deserialize(global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> missionDict)
		{
			global::Core.Json.MissionsV2.CustomMissions.MissionProgressionEvent missionProgressionEvent = new global::Core.Json.MissionsV2.CustomMissions.MissionProgressionEvent();
			missionProgressionEvent = (global::Core.Json.MissionsV2.CustomMissions.MissionProgressionEvent)BaseDeserialize(missionProgressionEvent, missionDict);
			if (missionDict != null)
			{
				missionProgressionEvent.eventTimesCompleted = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(missionDict, "eventTimesCompleted", 0);
				missionProgressionEvent.targetLevelNumber = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(missionDict, "targetLevelNumber", 0);
			}
			return missionProgressionEvent;
		}

		protected override global::Core.Json.Missions.AbstractMissionSaveGame CreateMissionSaveGame()
		{
			return new global::Core.Json.MissionsV2.CustomMissions.MissionProgressionEventSaveGame(id);
		}
	}
}
