/*
 * Saved progress for a collect-tiles mission: the current tile tallies and a previous set, both as
 * CollectTileSlotV2 lists, on top of the common mission save data. Both constructors start the
 * lists empty. Deserialize runs the base first and then replaces each list only when its key holds
 * a Dictionary<string, object>[].
 */
using System.Collections.Generic;
using Core.Json.Missions;
using ObnoNex.Utils;

namespace Core.Json.MissionsV2.CustomMissions
{
	[System.Serializable]
	public class MissionCollectTilesSaveGame : global::Core.Json.Missions.AbstractMissionSaveGame
	{
		/// <summary>
		/// Read and written through MissionCollectTiles.GetPreviousTileTypesCollected and
		/// SetPreviousTileTypesCollected, which convert to and from CollectTileData.
		/// </summary>
		public global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> previousTileTypesCollected;

		/// <summary>
		/// Running tallies. MissionCollectTiles seeds this list from its goals on the first add and
		/// finds entries by tile type and color.
		/// </summary>
		public global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> tileTypesCollected;

		public MissionCollectTilesSaveGame()
		{
			previousTileTypesCollected = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2>();
			tileTypesCollected = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2>();
		}

		public MissionCollectTilesSaveGame(global::System.String id)
			: base(id)
		{
			previousTileTypesCollected = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2>();
			tileTypesCollected = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2>();
		}

		/// <summary>
		/// missionDict must not be null, since ContainsKey is called on it without a check. A key
		/// that is missing or holds another type leaves that list as it was.
		/// </summary>
		public override void Deserialize(global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> missionDict)
		{
			base.Deserialize(missionDict);
			if (missionDict.ContainsKey("previousTileTypesCollected") && missionDict["previousTileTypesCollected"] is global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[])
			{
				global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[] dictArray = missionDict["previousTileTypesCollected"] as global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[];
				if (dictArray != null)
				{
					previousTileTypesCollected = DeserializeCollectTileSlotList(dictArray);
				}
			}
			if (missionDict.ContainsKey("tileTypesCollected") && missionDict["tileTypesCollected"] is global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[])
			{
				global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[] dictArray2 = missionDict["tileTypesCollected"] as global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[];
				if (dictArray2 != null)
				{
					tileTypesCollected = DeserializeCollectTileSlotList(dictArray2);
				}
			}
		}

		/// <summary>
		/// Each slot is rebuilt with 0 passed as the default for any missing tileType, color or
		/// count field. A null array gives a null list.
		/// </summary>
		private global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> DeserializeCollectTileSlotList(global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object>[] dictArray)
		{
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> list = null;
			if (dictArray != null)
			{
				list = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2>();
				for (int i = 0; i < dictArray.Length; i++)
				{
					global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> dictionary = dictArray[i];
					global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2 collectTileSlotV = new global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2();
					collectTileSlotV.tileType = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(dictionary, "tileType", 0);
					collectTileSlotV.color = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(dictionary, "color", 0);
					collectTileSlotV.count = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(dictionary, "count", 0);
					list.Add(collectTileSlotV);
				}
			}
			return list;
		}
	}
}
