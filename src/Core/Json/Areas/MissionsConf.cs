using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using Core.Json.Areas;
using Core.Json.Missions;

namespace Core.Json.Areas {
    /// <summary>
    /// Missions configuration class for the generation of missions
    /// </summary>
    public class MissionsConf {

        private MissionsDataJson data;

        /// <summary>
        /// Default constructor, need a MissionsDataJson which is serialized by JsonUtility
        /// This MissionsDataJson contains all the missions and maps and levels for the progression
        /// </summary>
        /// <param name="data">Missions data serialized by JsonUtility</param>
        public MissionsConf(MissionsDataJson data) {
            this.data = data;
        }

        public MissionsDataJson MissionData { get { return data; } }

		/// <summary>
		/// Returns the pool character for a given characterName.
		/// Returns null if characterName does not exist or parameter is wrong.
		/// </summary>
		public PoolCharacterMission GetPoolCharacterMission(string characterName) {
			// All lookups in this class treat a null data as "nothing configured" and return the
			// method's error value instead of throwing.
			if( data == null || string.IsNullOrEmpty( characterName ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = null;
			for( int i = 0; i < data.poolCharacterMission.Count; i++ ) {
				poolCharacterMission = data.poolCharacterMission[i];
				// Entries that are null or have no name are skipped rather than aborting the
				// search, so one malformed entry does not hide the rest.
				if( poolCharacterMission == null || string.IsNullOrEmpty( poolCharacterMission.characterName ) ) {
					continue;
				}
				// Names are compared case-insensitively via ToLower, so "Han" and "han" match; the
				// first matching entry wins if the list holds duplicates.
				if( poolCharacterMission.characterName.ToLower() == characterName.ToLower() ) {
					return poolCharacterMission;
				}
			}

			//not found
			return null;
		}

		/// <summary>
		/// Returns the characters list. Null on error;
		/// </summary>
		public List<PoolCharacterMission> GetAllGetPoolCharacterMission() {
			if( data == null ) {				
				return null;
			}
			// This returns the live list, not a copy, so callers that modify it change the
			// configuration for every later lookup.
			return data.poolCharacterMission;
		}

		/// <summary>
		/// Returns the pool character for a given characterKey.
		/// Returns null if characterKey does not exist or parameter is wrong.
		/// </summary>
		public PoolCharacterMission GetPoolCharacterMissionFromCharacterKey(string characterKey) {
			if( data == null || string.IsNullOrEmpty( characterKey ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = null;
			for( int i = 0; i < data.poolCharacterMission.Count; i++ ) {
				poolCharacterMission = data.poolCharacterMission[i];
				if( poolCharacterMission == null || string.IsNullOrEmpty( poolCharacterMission.characterKey ) ) {
					continue;
				}
				// Keys are compared case-insensitively like names; the first matching entry wins.
				if( poolCharacterMission.characterKey.ToLower() == characterKey.ToLower() ) {
					return poolCharacterMission;
				}
			}

			//not found
			return null;
		}
		
		/// <summary>
		/// Returns the chapter for a given characterName.
		/// Returns null if characterName or chapterName does not exist or parameter is wrong.
		/// </summary>
		public ChapterMissions GetCharacterChapterMissions(string characterName, string chapterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) || string.IsNullOrEmpty( chapterName ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission( characterName );
			if( poolCharacterMission == null ) {
				return null;
			}
			List<ChapterMissions> chaptersList = poolCharacterMission.chapters;
			if( chaptersList == null ) {
				return null;
			}
			
			ChapterMissions chapterMissions = null;
			for( int i = 0; i < chaptersList.Count; i++ ) {
				chapterMissions = chaptersList[i];
				if( chapterMissions == null || string.IsNullOrEmpty( chapterMissions.chapterName ) ) {
					continue;
				}
				// Chapter names are matched case-insensitively within the chosen character only;
				// the same chapter name may exist under other characters.
				if( chapterMissions.chapterName.ToLower() == chapterName.ToLower() ) {
					return chapterMissions;
				}
			}

			//not found
			return null;			
		}

		/// <summary>
		/// Returns the level missions for a given character, chapter name and level index
		/// Returns null if error
		/// </summary>
		private LevelMissions GetCharacterLevelMissions(string characterName, string chapterName, int levelIndex) {
			if( data == null || string.IsNullOrEmpty( characterName ) || string.IsNullOrEmpty( chapterName ) || 
			   levelIndex < 0 ) {
				return null;
			}
			
			List<LevelMissions> levelMissionsList = GetCharacterLevels( characterName, chapterName );
			// An index past the end yields null instead of an exception, so callers can probe
			// beyond the last level.
			if( levelMissionsList == null || levelIndex >= levelMissionsList.Count ) {
				return null;
			}
			return levelMissionsList[ levelIndex ];			
		}
		
		/// <summary>
		/// Returns all the levels and their progress and expert missions for a given character, chapter name
		/// Returns null if error
		/// </summary>
		public List<LevelMissions> GetCharacterLevels(string characterName, string chapterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) || string.IsNullOrEmpty( chapterName ) ) {
				return null;
			}
			
			ChapterMissions chapterMissions = GetCharacterChapterMissions( characterName, chapterName );
			if( chapterMissions == null ) {
				return null;
			}

			return chapterMissions.levelMissions;
		}
		
		/// <summary>
		/// This is the level where the first mission appears
		/// This is the number to start generating the preview of the missions
		/// If the level number is -1, there are not missions for this character and chapter
		/// </summary>
		public int GetCharacterLevelNumberToActivate(string characterName, string chapterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) || string.IsNullOrEmpty( chapterName ) ) {
				return -1;
			}
			
			ChapterMissions chapterMissions = GetCharacterChapterMissions( characterName, chapterName );
			if( chapterMissions == null ) {
				return -1;
			}

			// This is -1 whenever the character or chapter cannot be found, the same value that
			// means the chapter has no missions.
			return chapterMissions.levelNumberToActivate;
		}

		/// <summary>
		/// Returns the UI text when user has all the missions completed
		/// Returns null if error
		/// </summary>
		public string GetCharacterTextForActivate(string characterName, string chapterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) || string.IsNullOrEmpty( chapterName ) ) {
				return null;
			}
			
			ChapterMissions chapterMissions = GetCharacterChapterMissions( characterName, chapterName );
			if( chapterMissions == null ) {
				return null;
			}
			
			return chapterMissions.GetTextForActivate();
		}
		
		/// <summary>
		/// Returns the number of levels for a given character and chapter.
		/// Returns 0 on error
		/// </summary>
		public int GetCharacterLevelsCount(string characterName, string chapterName) {
			List<LevelMissions> levelMissionList = GetCharacterLevels( characterName, chapterName );
			if( levelMissionList == null ) {
				return 0;
			}
			return levelMissionList.Count;
		}
		
		/// <summary>
		/// Returns the 3 progress + 1 expert level mission for a given character, chapter and level index
		/// Returns null if error
		/// </summary>
		public List<Mission> GetCharacterMissionsForLevel(string characterName, string chapterName, int levelIndex) {
			if( data == null || string.IsNullOrEmpty( characterName ) || string.IsNullOrEmpty( chapterName ) ||
			   levelIndex < 0 ) {
				return null;
			}
			
			LevelMissions levelMissions = GetCharacterLevelMissions( characterName, chapterName, levelIndex );
			if( levelMissions == null ) {
				return null;
			}

			// Missions are appended in a fixed order: progress, then expert, then collect-tile.
			// Callers that index into the result depend on that order.
			List<Mission> missions = new List<Mission>();

			//progress missions
			List<ProgressMission> progressMissionsList = levelMissions.progressMissions;
			if( progressMissionsList != null ) {
				for( int i = 0; i < progressMissionsList.Count; i++ ) {
					// A null entry in a mission list is added as is, so the result may contain
					// nulls.
					missions.Add( progressMissionsList[i] );
				}
			}

			//expert missions
			List<ExpertMission> expertMissionsList = levelMissions.expertMissions;
			if( expertMissionsList != null ) {
				for( int i = 0; i < expertMissionsList.Count; i++ ) {
					missions.Add( expertMissionsList[i] );
				}
			}
			
			//collect tile missions
			List<CollectTileMission> collectTileMissionList = levelMissions.collectTileMissions;
			if( collectTileMissionList != null ) {
				for( int i = 0; i < collectTileMissionList.Count; i++ ) {
					missions.Add( collectTileMissionList[i] );
				}
			}

			return missions;
		}
		
		/// <summary>
		/// Returns ALL the missions for a given character and chapter
		/// Returns null if error
		/// </summary>
		public List<Mission> GetAllCharacterMissions(string characterName, string chapterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) || 
			   string.IsNullOrEmpty( chapterName ) ) {
				return null;
			}
			
			List<LevelMissions> levelMissionsList = GetCharacterLevels( characterName, chapterName );
			if( levelMissionsList == null ) {
				return null;
			}

			List<Mission> missions = new List<Mission>();

			LevelMissions levelMissions;
			List<ProgressMission> progressMissionsList;
			List<ExpertMission> expertMissionsList;
			List<CollectTileMission> collectTileMissionsList;
			for( int i = 0; i < levelMissionsList.Count; i++ ) {
				levelMissions = levelMissionsList[i];
				// Null levels are skipped, but the order across levels is kept: level 0's missions
				// come first, each level in progress, expert, collect-tile order.
				if( levelMissions == null ) {
					continue;
				}

				progressMissionsList = levelMissions.progressMissions;
				if( progressMissionsList != null ) {
					for( int j = 0; j < progressMissionsList.Count; j++ ) {
						missions.Add( progressMissionsList[ j ] );
					}
				}
				
				expertMissionsList = levelMissions.expertMissions;
				if( expertMissionsList != null ) {
					for( int j = 0; j < expertMissionsList.Count; j++ ) {
						missions.Add( expertMissionsList[ j ] );
					}
				}
				
				collectTileMissionsList = levelMissions.collectTileMissions;
				if( collectTileMissionsList != null ) {
					for( int j = 0; j < collectTileMissionsList.Count; j++ ) {
						missions.Add( collectTileMissionsList[ j ] );
					}
				}
			}

			return missions;
		}

		/// <summary>
		/// Returns the number of missions for a given character and chapter.
		/// Returns 0 on error
		/// </summary>
		public int GetAllCharacterMissionsCount(string characterName, string chapterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) || 
			   string.IsNullOrEmpty( chapterName ) ) {
				return 0;
			}
			
			// This builds the whole mission list just to count it, so its cost grows with the
			// chapter size.
			List<Mission> missions = GetAllCharacterMissions( characterName, chapterName );
			if( missions == null ) {
				return 0;
			}
			return missions.Count;
		}
		
		/// <summary>
		/// Returns the name of the map's icon sprite for a given character.
		/// Returns null on error.
		/// </summary>
		public string GetCharacterMapIconName(string characterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission( characterName );
			if( poolCharacterMission == null ) {
				return null;
			}

			return poolCharacterMission.mapIcon;	
		}

		/// <summary>
		/// Returns the name of the icon sprite for a given character when droid is not unlocked.
		/// Returns null on error.
		/// </summary>
		public string GetCharacterDroidBayLockedIconName(string characterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission( characterName );
			if( poolCharacterMission == null ) {
				return null;
			}
			
			return poolCharacterMission.droidBayLockedIcon;	
		}
		
		/// <summary>
		/// Returns the name of the icon sprite for a given character when droid is unlocked.
		/// Returns null on error.
		/// </summary>
		public string GetCharacterDroidBayUnlockedIconName(string characterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission( characterName );
			if( poolCharacterMission == null ) {
				return null;
			}
			
			return poolCharacterMission.droidBayUnlockedIcon;
		}
		
		/// <summary>
		/// Returns the unlock text key for a given character.
		/// Returns null on error.
		/// </summary>
		public string GetCharacterKey(string characterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) ) {
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission( characterName );
			if( poolCharacterMission == null ) {
				return null;
			}
			
			return poolCharacterMission.characterKey;
		}

		/// <summary>
		/// Returns the forceUnknown value for a given character.
		/// Returns true on error.
		/// </summary>
		public bool IsForceUnknown(string characterName) {
			if( data == null || string.IsNullOrEmpty( characterName ) ) {
				// Unknown characters and bad input report true, so a missing entry is treated as
				// forced unknown rather than revealed.
				return true;
			}

			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission( characterName );
			if( poolCharacterMission == null ) {
				return true;
			}

			return poolCharacterMission.forceUnknown;
		}

		/// <summary>
		/// Returns a list of character names for a given chapter name
		/// Returns null on error
		/// </summary>
		public List<string> GetCharacterNamesForChapter(string chapterName) {
			if( data == null || string.IsNullOrEmpty( chapterName ) ) {
				return null;
			}
			
			List<string> characterNames = new List<string>();

			PoolCharacterMission poolCharacterMission = null;
			for( int i = 0; i < data.poolCharacterMission.Count; i++ ) {
				poolCharacterMission = data.poolCharacterMission[i];
				if( poolCharacterMission == null || string.IsNullOrEmpty( poolCharacterMission.characterName ) ) {
					continue;
				}
				string characterName = poolCharacterMission.characterName;
				if( string.IsNullOrEmpty( characterName ) ) {
					continue;
				}

				List<ChapterMissions> chaptersList = poolCharacterMission.chapters;
				if( chaptersList == null ) {
					continue;
				}
				bool found = false;
				ChapterMissions chapterMissions = null;
				// The loop stops at the first matching chapter; the Contains check below keeps a
				// character listed once even if it appears in the pool twice.
				for( int j = 0; j < chaptersList.Count && !found; j++ ) {
					chapterMissions = chaptersList[j];
					if( chapterMissions == null || string.IsNullOrEmpty( chapterMissions.chapterName ) ) {
						continue;
					}
					// Chapter names match case-insensitively here, but the character name is
					// returned with its original casing.
					if( chapterMissions.chapterName.ToLower() == chapterName.ToLower() ) {
						found = true;
					}
				}
				if( found && !characterNames.Contains( characterName ) ) {
					characterNames.Add( characterName );
				}
			}
			return characterNames;
		}
		
		/// <summary>
		/// Returns mission information for a given mission id
		/// The mission out is Mission (for common Mission purpose)
		/// The LevelMissions out is the level for the Mission
		/// The ChapterMissions out is the chapter fro the Mission
		/// The PoolCharacterMission out is the character for the Mission
		/// </summary>
		public bool GetMissionInfo(string missionId, out Mission missionOut, out LevelMissions levelMisionOut,
		                		   out ChapterMissions chapterOut, out PoolCharacterMission poolCharacterMissionOut ) {
			// The out values are cleared first so that every false return leaves them null.
			missionOut = null;
			levelMisionOut = null;
			chapterOut = null;
			poolCharacterMissionOut = null;
			if( data == null ) {
				return false;
			}

			//find the mission
			PoolCharacterMission poolCharacterMission = null;
			for( int i = 0; i < data.poolCharacterMission.Count; i++ ) {
				poolCharacterMission = data.poolCharacterMission[i];
				if( poolCharacterMission == null ) {
					continue;
				}
				List<ChapterMissions> chaptersList = poolCharacterMission.chapters;
				if( chaptersList == null ) {
					continue;
				}
				for( int j = 0; j < chaptersList.Count; j++ ) {
					ChapterMissions chapterMissions = chaptersList[j];
					if( chapterMissions == null ) {
						continue;
					}
					List<LevelMissions> levelMissionsList = chapterMissions.levelMissions;
					if( levelMissionsList == null ) {
						continue;
					}
					for( int k = 0; k < levelMissionsList.Count; k++ ) {
						LevelMissions levelMissions = levelMissionsList[k];
						if( levelMissions == null ) {
							continue;
						}
						List<ProgressMission> progressMissions = levelMissions.progressMissions;
						// A level without progress missions is skipped entirely by this continue,
						// so its expert and collect-tile missions are never searched.
						if( progressMissions == null ) {
							continue;
						}
						for( int l = 0; l < progressMissions.Count; l++ ) {
							Mission mission = progressMissions[l];
							if( mission == null ) {
								continue;
							}
							// Ids are compared exactly, with case, unlike the name lookups; the
							// first mission with a matching id across all characters wins.
							if( mission.id == missionId ) {
								missionOut = mission;
								levelMisionOut = levelMissions;
								chapterOut = chapterMissions;
								poolCharacterMissionOut = poolCharacterMission;
								return true;
							}
						}
						List<ExpertMission> expertMissions = levelMissions.expertMissions;
						// A level without expert missions likewise skips its collect-tile
						// missions.
						if( expertMissions == null ) {
							continue;
						}
						for( int l = 0; l < expertMissions.Count; l++ ) {
							Mission mission = expertMissions[l];
							if( mission == null ) {
								continue;
							}
							if( mission.id == missionId ) {
								missionOut = mission;
								levelMisionOut = levelMissions;
								chapterOut = chapterMissions;
								poolCharacterMissionOut = poolCharacterMission;
								return true;
							}
						}

						List<CollectTileMission> collectTileMissions = levelMissions.collectTileMissions;
						if( collectTileMissions == null ) {
							continue;
						}
						for( int l = 0; l < collectTileMissions.Count; l++ ) {
							Mission mission = collectTileMissions[l];
							if( mission == null ) {
								continue;
							}
							if( mission.id == missionId ) {
								missionOut = mission;
								levelMisionOut = levelMissions;
								chapterOut = chapterMissions;
								poolCharacterMissionOut = poolCharacterMission;
								return true;
							}
						}
					}
				}
			}

			//not found
			return false;			
		}

		/// <summary>
		/// Returns the names of the chapters found in missions json
		/// Returns null on error
		/// </summary>
		public List<string> GetAllChapterNames() {
			if( data == null ) {
				return null;
			}

			List<string> chapterNames = new List<string>();
			
			PoolCharacterMission poolCharacterMission = null;
			for( int i = 0; i < data.poolCharacterMission.Count; i++ ) {
				poolCharacterMission = data.poolCharacterMission[i];
				if( poolCharacterMission == null || string.IsNullOrEmpty( poolCharacterMission.characterName ) ) {
					continue;
				}
				
				List<ChapterMissions> chaptersList = poolCharacterMission.chapters;
				if( chaptersList == null ) {
					continue;
				}
				
				for( int j = 0; j < chaptersList.Count; j++ ) {
					ChapterMissions chapterMissions = chaptersList[j];
					if( chapterMissions == null ) {
						continue;
					}
					string chapterName = chapterMissions.chapterName;
					if( string.IsNullOrEmpty( chapterMissions.chapterName ) ) {
						continue;
					}
					
					// Names are kept once each in first-seen order; the duplicate check is
					// case-sensitive, so "Ch1" and "ch1" both appear.
					if( !chapterNames.Contains( chapterName ) ) {
						chapterNames.Add( chapterName );
					}
				}
			}
			
			return chapterNames;			
		}
		
		/// <summary>
		/// Gets the order of a given mission id in its character's level.
		/// Returns the order index (starting at 1).
		/// Returns -1 on error.
		/// </summary>
		public int GetMissionOrderId(string missionId) {
			Mission missionOut;
			LevelMissions levelMisionOut;
			ChapterMissions chapterOut; 
			PoolCharacterMission poolCharacterMissionOut;
			bool found = GetMissionInfo( missionId, out missionOut, out levelMisionOut,
			                             out chapterOut, out poolCharacterMissionOut );
			if( !found ) {
				return -1;
			}
			// The index counts missions across every level of the chapter in progress, expert,
			// collect-tile order and starts at 1. Example: with 3 progress and 1 expert mission
			// per level, the first progress mission of level 1 gets 5.
			int index = 0;
			found = false;
			List<LevelMissions> levelMissionsList = chapterOut.levelMissions;
			for( int i = 0; i < levelMissionsList.Count; i++ ) {
				LevelMissions levelMissions = levelMissionsList[ i ];
				if( levelMissions == null ) {
					continue;
				}
				
				// Unlike GetMissionInfo, this loop does not guard against null progress lists
				// or null missions.
				List<ProgressMission> progressMissions = levelMissions.progressMissions;
				for( int j = 0; j < progressMissions.Count; j++ ) {
					Mission mission = progressMissions[j];
					index++;
					if( mission.id == missionId ) {
						found = true;
						// The break ends only the progress loop; the !found conditions on the
						// later loops and the check below stop the outer scan.
						break;
					}
				}
				List<ExpertMission> expertMissions = levelMissions.expertMissions;
				for( int j = 0; expertMissions != null && j < expertMissions.Count && !found; j++ ) {
					Mission mission = expertMissions[j];
					index++;
					if( mission.id == missionId ) {
						found = true;
						break;
					}
				}

				List<CollectTileMission> collectTileMissions = levelMissions.collectTileMissions;
				for( int j = 0; collectTileMissions != null && j < collectTileMissions.Count && !found; j++ ) {
					Mission mission = collectTileMissions[j];
					index++;
					if( mission.id == missionId ) {
						found = true;
						break;
					}
				}
				if( found ) {
					break;
				}
			}
			if( !found ) {
				return -1;
			}
			return index;
		}

        public AbstractMission GetCharacterMissioJson( string chapter, string characterName, string id ) {
            return null;
        }

    }
}
