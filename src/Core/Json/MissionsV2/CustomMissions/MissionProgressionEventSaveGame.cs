/*
 * Save record for a progression-event mission, adding nothing to the base mission save data.
 */
using Core.Json.Missions;
using ObnoNex.Utils;

namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionProgressionEventSaveGame : global::Core.Json.Missions.AbstractMissionSaveGame
	{
		public MissionProgressionEventSaveGame()
		{
		}

		public MissionProgressionEventSaveGame(global::System.String id)
			: base(id)
		{
		}
	}
}
