/*
 * Save record for a progression mission, adding nothing to the base mission save data.
 */
using Core.Json.Missions;
using ObnoNex.Utils;

namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionProgressionSaveGame : global::Core.Json.Missions.AbstractMissionSaveGame
	{
		public MissionProgressionSaveGame()
		{
		}

		public MissionProgressionSaveGame(global::System.String id)
			: base(id)
		{
		}
	}
}
