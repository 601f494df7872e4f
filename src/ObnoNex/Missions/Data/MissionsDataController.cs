/*
 * Keeps chapter, character and mission records from MissionConfigurationDAO in memory and answers
 * filtered queries over them. InitComponent fills the three lists; before it runs they are empty,
 * so every lookup misses. The Select methods treat a null or empty string, a NONE enum or a false
 * flag as no constraint. Single-record lookups return the first match or log an error and return
 * null. The Update methods find a record through those lookups, change it, then call
 * Singleton<DordaTo>.Instance.SaveGame.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Core.Json.Missions;
using Core.Json.MissionsV2.CustomMissions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

#endregion

namespace ObnoNex.Missions.Data
{
    public class MissionsDataController : MonoBehaviour
    {
        /// <summary>
        /// All three lists start empty and are replaced as whole lists by GenerateDatabase, not
        /// merged.
        /// </summary>
        private List<ChapterMission> chapterDatas = new List<ChapterMission>();
        private List<CharacterMission> characterDatas = new List<CharacterMission>();
        private List<AbstractMission> missionDatas = new List<AbstractMission>();


        public void InitComponent()
        {
            GenerateDatabase();
        }

        #region SelectDatas

        /// <summary>
        /// With a null or empty id every chapter matches; ToList returns a new list, so a caller
        /// can reorder or trim it without touching chapterDatas.
        /// </summary>
        public List<ChapterMission> SelectChapters(string id = null)
        {
            var retVals = chapterDatas.Where(data => string.IsNullOrEmpty(id) || data.chapterId == id).ToList();
            return retVals;
        }

        public List<CharacterMission> SelectCharacters(string id = null, string chapterName = null, string characterName = null,
            string albumCharacterKey = null, CharacterAlbumState albumState = CharacterAlbumState.NONE, CharacterAlbumState ignoredAlbumState = CharacterAlbumState.NONE, bool onlyNotShowedInAlbum = false)
        {
            // Each clause passes when its argument is left at the default, so the arguments
            // combine as an AND. The chapter clause also needs a non-null Chapter. albumState
            // keeps only that state and ignoredAlbumState drops only that state, so both can be
            // given at once.
            var retVals = characterDatas.Where(data =>
                (string.IsNullOrEmpty(id) || data.characterId == id) &&
                (string.IsNullOrEmpty(characterName) || data.characterName == characterName) &&
                (string.IsNullOrEmpty(chapterName) || data.Chapter != null && data.Chapter.chapterName == chapterName) &&
                (string.IsNullOrEmpty(albumCharacterKey) || data.albumCharacterKey == albumCharacterKey) &&
                (albumState == CharacterAlbumState.NONE || data.GetAlbumState() == albumState) &&
                (ignoredAlbumState == CharacterAlbumState.NONE || data.GetAlbumState() != ignoredAlbumState) &&
                (!onlyNotShowedInAlbum || !data.GetShowedUnlockedInAlbum())).ToList();
            return retVals;
        }

        public List<string> SelectCharacterNames(string id = null, string chapterName = null, string characterName = null,
            string albumCharacterKey = null, CharacterAlbumState albumState = CharacterAlbumState.NONE, bool onlyNotShowedInAlbum = false)
        {
            List<string> retVal = new List<string>();
            // ignoredAlbumState is fixed at NONE here, so this method can only include by album
            // state, never exclude.
            var characters = SelectCharacters(id, chapterName, characterName, albumCharacterKey, albumState, CharacterAlbumState.NONE, onlyNotShowedInAlbum);
            if (characters == null) return null;
            for (var i = 0; i < characters.Count; i++) retVal.Add(characters[i].characterName);

            return retVal;
        }

        public CharacterMission SelectCharacterByAlbumKey(string chapterName, string albumCharacterKey)
        {
            var characterDataFound = SelectCharacters(chapterName: chapterName, albumCharacterKey: albumCharacterKey);
            if (characterDataFound == null || characterDataFound.Count == 0)
            {
                Debug.LogError("Failed to find albumCharacterKey: " + albumCharacterKey);
                return null;
            }

            // With several matches the earliest in characterDatas order wins, which is the order
            // the DAO returned.
            return characterDataFound[0];
        }

        public CharacterMission SelectCharacter(string chapterName, string characterName)
        {
            var characterDataFound = SelectCharacters(chapterName: chapterName, characterName: characterName);
            if (characterDataFound == null || characterDataFound.Count == 0)
            {
                Debug.LogError("Failed to find characterName: " + characterName);
                return null;
            }

            return characterDataFound[0];
        }

        public CharacterMission SelectCharacterByCharacterId(string characterId)
        {
            // The single argument binds to the id parameter, so this matches on characterId only.
            var characterDataFound = SelectCharacters(characterId);
            if (characterDataFound == null || characterDataFound.Count == 0)
            {
                Debug.LogError("Failed to find characterName: " + characterId);
                return null;
            }

            return characterDataFound[0];
        }


        /// <summary>
        /// Every flag can only be switched on: passing false leaves the stored value as it was and
        /// never clears it. rewardXp of -1 means no XP, but 0 still passes the check and calls
        /// AddXP(0). The game is saved even when no argument changed anything.
        /// </summary>
        public void UpdateCharacter(string selectedChapterName, string selectedCharacterName,
            int rewardXp = -1, bool activate = false, bool showedUnlockedInAlbum = false, bool showedLockedInAlbum = false)
        {
            var characterDataFound = SelectCharacter(selectedChapterName, selectedCharacterName);
            if (characterDataFound == null)
            {
                Debug.LogError("Failed to update characterName: " + selectedCharacterName);
                return;
            }

            if (rewardXp > -1)
                characterDataFound.AddXP(rewardXp);

            if (activate)
                characterDataFound.SetIsStarted(true);

            if (showedUnlockedInAlbum)
                characterDataFound.SetShowedUnlockedInAlbum(true);

            if (showedLockedInAlbum)
                characterDataFound.SetShowedLockedInAlbum(true);

            Singleton<DordaTo>.Instance.SaveGame(false, null);
        }

        public List<AbstractMission> SelectMissions(string id = null, string chapterName = null, string characterName = null
            , MissionType type = MissionType.NONE, MissionState status = MissionState.NONE, bool onlyCompleted = false
            , bool ignoreCompleted = false, int maxLenghtByCharacter = -1, int maxLength = -1)
        {
            // Same no-constraint rule as SelectCharacters; onlyCompleted and ignoreCompleted
            // together match nothing.
            var missions = missionDatas.Where(data =>
                (string.IsNullOrEmpty(id) || data.id == id) &&
                (string.IsNullOrEmpty(characterName) || data.Character != null &&
                data.Character.characterName == characterName) &&
                (string.IsNullOrEmpty(chapterName) ||
                data.Character.Chapter != null && data.Character.Chapter.chapterName == chapterName) &&
                (type == MissionType.NONE || data.GetMissionType() == type) &&
                (status == MissionState.NONE || data.GetState() == status) &&
                (!onlyCompleted || data.GetIsCompleted()) &&
                (!ignoreCompleted || !data.GetIsCompleted())).ToList();

            // Keeps at most maxLenghtByCharacter missions per characterId, taking the first ones
            // in list order. Example with a cap of 2 and missions for characters A, A, A, B: the
            // first A is added with count 1, the second raises the count to 2 and is added, the
            // third finds 2 >= 2 and is skipped, and B starts at 1, giving A, A, B.
            if (maxLenghtByCharacter > 0 && missions.Count > 0)
            {
                Dictionary<string, int> counterCharacter = new Dictionary<string, int>();

                List<AbstractMission> missionsByCharacter = new List<AbstractMission>();

                for (int i = 0; i < missions.Count; i++)
                {
                    var missionData = missions[i];
                    string characterId = missionData.characterId;
                    // When the id is new, TryGetValue leaves counterInt at 0, so the check below
                    // still passes and the mission is added.
                    if (counterCharacter.TryGetValue(characterId, out int counterInt))
                    {
                        if (counterInt >= maxLenghtByCharacter)
                            continue;
                        counterInt++;
                        counterCharacter[characterId] = counterInt;
                    }

                    else counterCharacter.Add(characterId, 1);

                    if (counterInt <= maxLenghtByCharacter)
                        missionsByCharacter.Add(missionData);
                }
                missions = missionsByCharacter;
            }


            // Trims to the first maxLength entries after the per-character cap. Example: 5
            // missions with maxLength 3 keep the first 3. A list shorter than maxLength is
            // returned unchanged.
            if (maxLength > 0 && missions.Count > 0 && missions.Count >= maxLength)
                missions = missions.GetRange(0, maxLength);

            return missions;
        }

        public AbstractMission SelectMission(string id)
        {
            // The id is passed positionally, so only the id filter applies.
            var missionFound = SelectMissions(id);
            if (missionFound == null || missionFound.Count == 0)
            {
                Debug.LogError("Failed to find missionId: " + id);
                return null;
            }

            return missionFound[0];
        }

        /// <summary>
        /// -1 is the do-nothing value for percentagePrevious; any larger value, 0 included, is
        /// stored. The bool flags only set values to true, never false, and a save follows in every
        /// case where the mission was found.
        /// </summary>
        public void UpdateMission(string selectedMissionId, float percentagePrevious = -1, bool collected = false
            , bool showedActivation = false, bool showedCompletion = false, bool appearedInMissionsPopup = false)
        {
            var missionFound = SelectMission(selectedMissionId);
            if (missionFound == null)
            {
                Debug.LogError("Failed to update missionId: " + selectedMissionId);
                return;
            }

            if (percentagePrevious > -1f)
                missionFound.SetPercentagePrevious(percentagePrevious);

            if (collected)
                missionFound.SetIsCollected(true);

            if (showedActivation)
                missionFound.SetProcessedActivation(true);

            if (showedCompletion)
                missionFound.SetProcessedCompletion(true);

            if (appearedInMissionsPopup)
                missionFound.SetAppearedInMissionPopup(true);

            Singleton<DordaTo>.Instance.SaveGame(false, null);
        }


        public void UpdateMissionCollectTile(string selectedMissionId, List<CollectTileData> tilesColletedToAdd)
        {
            // The as cast gives null for a mission of any other type, so that case logs the same
            // failure as an unknown id.
            var missionFound = SelectMission(selectedMissionId) as MissionCollectTiles;
            if (missionFound == null)
            {
                Debug.LogError("Failed to update missionId: " + selectedMissionId);
                return;
            }

            if (tilesColletedToAdd != null)
            {
                // Stores the current tiles as the previous set before adding, so both the state
                // before and after this batch stay available. Calling this twice for one batch
                // would overwrite that snapshot.
                missionFound.SetPreviousTileTypesCollected(missionFound.GetTileTypesCollected());
                missionFound.AddTileTypesCollected(tilesColletedToAdd);
            }
            // Runs even when tilesColletedToAdd is null, so the game is saved with nothing added.
            Singleton<DordaTo>.Instance.SaveGame(false, null);
        }

        /// <summary>
        /// Each id is updated and saved on its own, so N ids cause N SaveGame calls. The same tile
        /// list is added to every mission.
        /// </summary>
        public void UpdateMissionsCollectTile(List<string> missionIds, List<CollectTileData> tilesColleted)
        {
            for (var i = 0; i < missionIds.Count; i++)
            {
                var missionId = missionIds[i];
                // Null entries are skipped rather than reaching SelectMission's error log.
                if (missionId == null)
                    continue;
                UpdateMissionCollectTile(missionId, tilesColleted);
            }
        }

        #endregion

        #region Database

        private void GenerateDatabase()
        {
            // LoadMissions runs before the three getters read their data, so it must stay first.
            MissionConfigurationDAO.LoadMissions();
            chapterDatas = MissionConfigurationDAO.GetAllChaptersMissions();
            characterDatas = MissionConfigurationDAO.GetAllCharacterMissions();
            missionDatas = MissionConfigurationDAO.GetAllMissions();
        }

        #endregion
    }
}
