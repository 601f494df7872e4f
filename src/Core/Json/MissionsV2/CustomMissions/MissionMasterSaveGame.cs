/*
 * Save record for a master mission, adding nothing to the base mission save data.
 */
using Core.Json.Missions;
using ObnoNex.Utils;

namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionMasterSaveGame : global::Core.Json.Missions.AbstractMissionSaveGame
	{
		public MissionMasterSaveGame()
		{
		}

		public MissionMasterSaveGame(global::System.String id)
			: base(id)
		{
		}
	}
}
