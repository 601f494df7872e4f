/*
 * Collect-tiles mission. Deserialize reads the goals into tileTypesToCollect and the levels into
 * levelTargetNumbers. The running tallies are kept in the mission's save game as CollectTileSlotV2
 * lists: AddTileTypesCollected merges new tallies into them, and GetTileTypesCollected and
 * GetPercentageCompleted read them back per goal. Every save-game access casts
 * GetMissionSaveGame() to MissionCollectTilesSaveGame, the type CreateMissionSaveGame builds.
 * Slots are matched by tile type, with color 0 on either side matching any color. Converting
 * between CollectTileData and CollectTileSlotV2 copies type, color and count and drops the icon.
 */
namespace Core.Json.MissionsV2.CustomMissions
{
	[global::System.Serializable]
	public class MissionCollectTiles : global::Core.Json.Missions.AbstractMission
	{
		/// <summary>
		/// Goal list. Its order sets the order of GetTileTypesCollected's output, and its count,
		/// null entries included, is the divisor in GetPercentageCompleted.
		/// </summary>
		public global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> tileTypesToCollect;

		private string[] tileTypeNames;

		private string[] tileColorNames;

		private global::System.Collections.Generic.Dictionary<int, global::UnityEngine.Sprite> selectedSpriteByTileIndex = new global::System.Collections.Generic.Dictionary<int, global::UnityEngine.Sprite>();

		private const string IN_BUILD_PATH = "Assets/Data/InBuild/Textures/Atlas/Game/Jakku/SW_Atlas_Tiles_Jakku.png";

		private const string ASSET_BUNDLE_PATH = "Assets/Data/Assets Bundles Data/Textures/Atlas/Game/{0}/SW_Atlas_Tiles_{0}.png";

		private const string TILE_TYPES_PATH = "Tile Type Asset/TileTypeAsset";

		private const string TILE_COLORS_PATH = "Colors Asset/Colors";

		private const string INDENTATION_SPACE = "    ";

		/// <summary>
		/// Levels read from the "levelTargetNumbers" key and handed to the map through
		/// GetLevelNumbersToGoInMap.
		/// </summary>
		public global::System.Collections.Generic.List<int> levelTargetNumbers;

		/// <summary>
		/// Cache filled on the first GetLevelNumbersToGoInMap call with the same list object as
		/// levelTargetNumbers. A later reassignment of levelTargetNumbers, as InitComponentCustom
		/// does, is therefore not seen once the cache is set.
		/// </summary>
		private global::System.Collections.Generic.List<int> levelNumbersToGoInMap;

		private bool updatedEditorInternalData;

		private global::UnityEngine.Sprite[] tileIcons;

		public MissionCollectTiles()
		{
			levelTargetNumbers = new global::System.Collections.Generic.List<int>();
			tileTypesToCollect = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData>();
		}

		/// <summary>
		/// Returns a fresh CollectTileData copy of the saved previous tallies, with null icons, or
		/// null when the saved list is null.
		/// </summary>
		public global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> GetPreviousTileTypesCollected()
		{
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> previousTileTypesCollected = (GetMissionSaveGame() as global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame).previousTileTypesCollected;
			if (previousTileTypesCollected == null)
			{
				return null;
			}
			return ConvertCollecTileFromSaveGameToMissionData(previousTileTypesCollected);
		}

		/// <summary>
		/// Stores a converted copy, so later edits to value do not reach the save game; a null
		/// value stores null.
		/// </summary>
		public void SetPreviousTileTypesCollected(global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> value)
		{
			(GetMissionSaveGame() as global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame).previousTileTypesCollected = ConvertCollectTileFromMissionDataToSaveGame(value);
		}

		/// <summary>
		/// Builds one entry per non-null goal, in goal order, with the count taken from the first
		/// matching saved slot, or 0 when none matches. Example: goal (type 3, color 0) with saved
		/// slot (type 3, color 2, count 4) yields (3, 0, 4).
		/// </summary>
		public global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> GetTileTypesCollected()
		{
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> tileTypesCollected = (GetMissionSaveGame() as global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame).tileTypesCollected;
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> list = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData>();
			for (int i = 0; i < tileTypesToCollect.Count; i++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileData collectTileData = tileTypesToCollect[i];
				if (collectTileData != null)
				{
					int tileType = collectTileData.tileType;
					int color = collectTileData.color;
					int collectedTilesInSlotCollection = GetCollectedTilesInSlotCollection(tileTypesCollected, tileType, color);
					global::Core.Json.MissionsV2.CustomMissions.CollectTileData item = new global::Core.Json.MissionsV2.CustomMissions.CollectTileData(tileType, color, collectedTilesInSlotCollection);
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// A null argument converts to null and makes the call a no-op. Tallies for tile types with
		/// no slot are discarded.
		/// </summary>
		public void AddTileTypesCollected(global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> tilesCollected)
		{
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> list = ConvertCollectTileFromMissionDataToSaveGame(tilesCollected);
			if (list == null)
			{
				return;
			}
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> tileTypesCollected = (GetMissionSaveGame() as global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame).tileTypesCollected;
			// On the first add the saved list is seeded from the goals with every count zeroed, so
			// only goal tile types can accumulate. The zeroing touches copies, so the goal counts
			// in tileTypesToCollect stay intact.
			if (tileTypesCollected == null || tileTypesCollected.Count == 0)
			{
				tileTypesCollected = ConvertCollectTileFromMissionDataToSaveGame(tileTypesToCollect);
				for (int i = 0; i < tileTypesCollected.Count; i++)
				{
					tileTypesCollected[i].count = 0;
				}
			}
			for (int j = 0; j < list.Count; j++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2 collectTileSlotV = list[j];
				AddTilesCollectedToTilesCollection(tileTypesCollected, collectTileSlotV.tileType, collectTileSlotV.color, collectTileSlotV.count);
			}
			(GetMissionSaveGame() as global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame).tileTypesCollected = tileTypesCollected;
		}

		/// <summary>
		/// Resets both lists to empty, which drops any goals and target levels already loaded.
		/// </summary>
		public override void InitComponentCustom()
		{
			levelTargetNumbers = new global::System.Collections.Generic.List<int>();
			tileTypesToCollect = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData>();
		}

		/// <summary>
		/// Fills a new instance rather than this one. Each key is taken only when its value is
		/// exactly an int[] or a Dictionary&lt;string, object&gt;[]; any other shape leaves the
		/// empty lists from the constructor.
		/// </summary>
		public override global::Core.Json.Missions.AbstractMission Deserialize(global::System.Collections.Generic.Dictionary<string, object> missionDict)
		{
			global::Core.Json.MissionsV2.CustomMissions.MissionCollectTiles missionCollectTiles = new global::Core.Json.MissionsV2.CustomMissions.MissionCollectTiles();
			missionCollectTiles = (global::Core.Json.MissionsV2.CustomMissions.MissionCollectTiles)BaseDeserialize(missionCollectTiles, missionDict);
			if (missionDict != null)
			{
				if (missionDict.ContainsKey("levelTargetNumbers") && missionDict["levelTargetNumbers"] is int[])
				{
					int[] array = missionDict["levelTargetNumbers"] as int[];
					if (array != null)
					{
						missionCollectTiles.levelTargetNumbers = new global::System.Collections.Generic.List<int>(array);
					}
				}
				if (missionDict.ContainsKey("tileTypesToCollect") && missionDict["tileTypesToCollect"] is global::System.Collections.Generic.Dictionary<string, object>[])
				{
					global::System.Collections.Generic.Dictionary<string, object>[] tileTypes = missionDict["tileTypesToCollect"] as global::System.Collections.Generic.Dictionary<string, object>[];
					if (tileTypes != null)
					{
						missionCollectTiles.tileTypesToCollect = DeserializeCollectTileDataList(tileTypes);
					}
				}
			}
			return missionCollectTiles;
		}

		/// <summary>
		/// Averages each goal's progress, capped at 1, over every entry of the goal list. A goal
		/// with count 0, a null goal or a goal with no collected tiles adds 0. Example: goals A 10
		/// and B 4 with A 5 and B 8 collected give (0.5 + 1) / 2 = 0.75.
		/// </summary>
		public override float GetPercentageCompleted()
		{
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> list = tileTypesToCollect;
			if (list == null || list.Count == 0)
			{
				return 0f;
			}
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> tileTypesCollected = (GetMissionSaveGame() as global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame).tileTypesCollected;
			// With no saved tallies yet, progress is 0 rather than looping over the goals.
			if (tileTypesCollected == null || tileTypesCollected.Count == 0)
			{
				return 0f;
			}
			float progressSum = 0f;
			for (int i = 0; i < list.Count; i++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileData collectTileData = list[i];
				if (collectTileData == null)
				{
					continue;
				}
				int tileType = collectTileData.tileType;
				int count = collectTileData.count;
				int color = collectTileData.color;
				int collectedTilesInSlotCollection = GetCollectedTilesInSlotCollection(tileTypesCollected, tileType, color);
				if (count != 0 && collectedTilesInSlotCollection != 0)
				{
					progressSum += global::UnityEngine.Mathf.Min((float)collectedTilesInSlotCollection / (float)count, 1f);
				}
			}
			float f = progressSum / (float)list.Count;
			return global::UnityEngine.Mathf.Min(f, 1f);
		}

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
			return global::Core.Json.Missions.MissionType.COLLECT_TILES;
		}

		/// <summary>
		/// Uses the mission id, so the save game can be tied back to this mission.
		/// </summary>
		protected override global::Core.Json.Missions.AbstractMissionSaveGame CreateMissionSaveGame()
		{
			return new global::Core.Json.MissionsV2.CustomMissions.MissionCollectTilesSaveGame(id);
		}

		/// <summary>
		/// Colour 0, on the tile or on the slot, matches any colour. Only the first matching slot receives the count.
		/// </summary>
		private void AddTilesCollectedToTilesCollection(global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> tilesCollected, int tileType, int tileColor, int count)
		{
			if (tilesCollected == null)
			{
				return;
			}
			// When no slot matches, the loop ends without changing anything and the tally is lost.
			for (int i = 0; i < tilesCollected.Count; i++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2 collectTileSlotV = tilesCollected[i];
				if (collectTileSlotV != null && collectTileSlotV.tileType == tileType && (tileColor == 0 || collectTileSlotV.color == 0 || collectTileSlotV.color == tileColor))
				{
					collectTileSlotV.count += count;
					break;
				}
			}
		}

		/// <summary>
		/// Missing fields fall back to 0 for the numbers and null for the icon. A null array gives
		/// a null list.
		/// </summary>
		private global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> DeserializeCollectTileDataList(global::System.Collections.Generic.Dictionary<string, object>[] tileTypesToCollectArray)
		{
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> list = null;
			if (tileTypesToCollectArray != null)
			{
				list = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData>();
				for (int i = 0; i < tileTypesToCollectArray.Length; i++)
				{
					global::System.Collections.Generic.Dictionary<string, object> dictionary = tileTypesToCollectArray[i];
					global::Core.Json.MissionsV2.CustomMissions.CollectTileData collectTileData = new global::Core.Json.MissionsV2.CustomMissions.CollectTileData();
					collectTileData.tileType = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(dictionary, "tileType", 0);
					collectTileData.color = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(dictionary, "color", 0);
					collectTileData.count = global::ObnoNex.Utils.RenneZoUtils.TryGetValue(dictionary, "count", 0);
					collectTileData.icon = global::ObnoNex.Utils.RenneZoUtils.TryGetValue<string>(dictionary, "icon", null);
					list.Add(collectTileData);
				}
			}
			return list;
		}

		/// <summary>
		/// Uses the same first-match rule as AddTilesCollectedToTilesCollection, so a read finds
		/// the same slot an add increments. A goal with color 0 reads the first slot of that type,
		/// whatever its color.
		/// </summary>
		private int GetCollectedTilesInSlotCollection(global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> tilesCollected, int tileType, int tileColor)
		{
			if (tilesCollected == null)
			{
				return 0;
			}
			int result = 0;
			for (int i = 0; i < tilesCollected.Count; i++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2 collectTileSlotV = tilesCollected[i];
				if (collectTileSlotV != null && collectTileSlotV.tileType == tileType && (tileColor == 0 || collectTileSlotV.color == 0 || collectTileSlotV.color == tileColor))
				{
					result = collectTileSlotV.count;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Skips null slots and leaves every icon null.
		/// </summary>
		private global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> ConvertCollecTileFromSaveGameToMissionData(global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> missionTileSlotList)
		{
			if (missionTileSlotList == null)
			{
				return null;
			}
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> list = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData>();
			for (int i = 0; i < missionTileSlotList.Count; i++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2 collectTileSlotV = missionTileSlotList[i];
				if (collectTileSlotV != null)
				{
					global::Core.Json.MissionsV2.CustomMissions.CollectTileData item = new global::Core.Json.MissionsV2.CustomMissions.CollectTileData(collectTileSlotV.tileType, collectTileSlotV.color, collectTileSlotV.count);
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// Creates new slot objects, so changing their counts, as AddTileTypesCollected does, never
		/// alters the goal entries. Null goals are skipped.
		/// </summary>
		private global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> ConvertCollectTileFromMissionDataToSaveGame(global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileData> missionTileDataCollectList)
		{
			if (missionTileDataCollectList == null)
			{
				return null;
			}
			global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2> list = new global::System.Collections.Generic.List<global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2>();
			for (int i = 0; i < missionTileDataCollectList.Count; i++)
			{
				global::Core.Json.MissionsV2.CustomMissions.CollectTileData collectTileData = missionTileDataCollectList[i];
				if (collectTileData != null)
				{
					global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2 collectTileSlotV = new global::Core.Json.MissionsV2.CustomMissions.CollectTileSlotV2();
					collectTileSlotV.tileType = collectTileData.tileType;
					collectTileSlotV.color = collectTileData.color;
					collectTileSlotV.count = collectTileData.count;
					list.Add(collectTileSlotV);
				}
			}
			return list;
		}
	}
}
