/*
 * Keeps one mission configuration in a static field and answers every lookup from it. LoadMissions
 * reads Missions.json from the persistent path when that file exists. Otherwise it falls back to
 * LoadEditorMissions, which reads a Resources text asset or, failing that, installs an empty
 * configuration. SetMissions replaces the configuration from a JSON string. Character and mission
 * queries flatten chapters into characters, and characters into missions, on each call while
 * skipping null entries. So they reflect the current configuration, at the cost of a full walk
 * every time. Until a load or SetMissions has run, chapter lookups return null and the list
 * queries return empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using UnityEngine;
using JsonFx.Json;
using System.IO;
using Core.Json.Missions;

namespace Core.Json.Missions
{
    public static class MissionConfigurationDAO
    {
        static MissionConfigurationDAO()
        {
        }

        /// <summary>
        /// Null until a load or SetMissions runs; each of those replaces it wholesale rather than
        /// merging.
        /// </summary>
        static MissionConfiguration missionConfiguration;

        public static void LoadEditorMissions()
        {
            // Resources.Load takes a path relative to a Resources folder, without the file
            // extension.
            TextAsset asset = Resources.Load("Json/Missions") as TextAsset;

            if (asset == null)
            {
                // An empty but non-null configuration (its constructor creates an empty chapter
                // list) lets AddChapterMission work and makes lookups return empty results.
                missionConfiguration = new MissionConfiguration();
                return;
            }

            missionConfiguration = MissionDerialize.Deserialize(asset.text);
        }

        public static void LoadMissions()
        {
            string missionsFilePath = DordaTo.MISSIONS_PERSISTENT_FULL_PATH + "Missions.json";

            // With no persistent file, the bundled asset is used instead.
            if (!File.Exists(missionsFilePath))
            {
                LoadEditorMissions();
                return;
            }

            string data = ExternalDataController.LoadDataInPath(DordaTo.MISSIONS_PERSISTENT_FULL_PATH, "Missions.json", true);
            missionConfiguration = MissionDerialize.Deserialize(data);
        }

        public static void SetMissions(string data)
        {
            missionConfiguration = MissionDerialize.Deserialize(data);
        }

        public static List<ChapterMission> GetAllChaptersMissions()
        {
            if (missionConfiguration == null || missionConfiguration.chapterMissions == null)
            {
                return null;
            }

            return missionConfiguration.chapterMissions;
        }

        public static ChapterMission GetChapterMission(string chapterId)
        {
            if (missionConfiguration == null ||
                missionConfiguration.chapterMissions == null ||
                missionConfiguration.chapterMissions.Count == 0 ||
                String.IsNullOrEmpty(chapterId))
            {
                return null;
            }

            // When several chapters share an id the first in list order wins; no match yields
            // null.
            ChapterMission chapterMissions = (from chapter in missionConfiguration.chapterMissions
                                              where chapter.chapterId == chapterId
                                              select chapter).FirstOrDefault();
            return chapterMissions;
        }

        public static void AddChapterMission(ChapterMission chapterMission)
        {
            // Adding before any load is silently ignored, because the configuration is still null.
            if (missionConfiguration == null 
                || chapterMission == null)
            {
                return;
            }

            if (missionConfiguration.chapterMissions == null)
            {
                missionConfiguration.chapterMissions = new List<ChapterMission>();
            }
            missionConfiguration.chapterMissions.Add(chapterMission);
        }


        // CHARACTERS

        public static List<CharacterMission> GetAllCharacterMissions()
        {
            // The returned list is new and never null, but it holds the same CharacterMission
            // objects, so edits to them change the loaded configuration.
            List<CharacterMission> allCharactersMissions = new List<CharacterMission>();

            List<ChapterMission> allChaptersMissions = GetAllChaptersMissions();
            if (allChaptersMissions == null)
            {
                return allCharactersMissions;
            }

            for (int i = 0; i < allChaptersMissions.Count; i++)
            {
                if (allChaptersMissions[i] == null 
                    || allChaptersMissions[i].characterMissions == null)
                {
                    continue;
                }

                allCharactersMissions.AddRange(allChaptersMissions[i].characterMissions);
            }

            return allCharactersMissions;
        }

        public static CharacterMission GetCharacterMission(string characterId)
        {
            List<CharacterMission> charactersList = GetAllCharacterMissions();

            // characterId is not checked; characters deserialized without that key have an empty
            // id, so an empty argument matches the first of them.
            CharacterMission characterMission = (from character in charactersList
                                                 where
                                                     character.characterId == characterId
                                                 select character).FirstOrDefault();
            return characterMission;
        }

        public static CharacterMission GetCharacterMissionByChapterNameAndCharacterName(string chapterName, string characterName)
        {
            List<CharacterMission> charactersList = GetAllCharacterMissions();

            // Chapter is resolved lazily through GetChapterMission using each character's
            // chapterId, and the resolved chapter's name is what gets compared.
            CharacterMission characterMission = (from character in charactersList
                                                 where
                                                     character.characterName == characterName
                                                     && character.Chapter.chapterName == chapterName
                                                 select character).FirstOrDefault();
            return characterMission;
        }


        // MISSIONS

        public static List<AbstractMission> GetAllMissions()
        {
            List<AbstractMission> allMissions = new List<AbstractMission>();

            List<CharacterMission> allCharacter = GetAllCharacterMissions();

            for (int i = 0; i < allCharacter.Count; i++)
            {
                if (allCharacter[i] == null
                    || allCharacter[i].missions == null)
                {
                    continue;
                }

                allMissions.AddRange(allCharacter[i].missions);
            }

            return allMissions;
        }

        public static List<AbstractMission> GetMissionsForCharacterId(string characterId)
        {
            List<AbstractMission> allMissions = GetAllMissions();

            // Filters on each mission's own characterId field, not on which character's list holds
            // the mission.
            List<AbstractMission> specificMissions = (from mission in allMissions
                                                              where mission.characterId == characterId
                                                              select mission).ToList();

            return specificMissions;
        }

        public static int GetMaxMissionOrderId()
        {
            List<AbstractMission> allMissions = GetAllMissions();
            // An empty configuration returns 1, so InitComponent gives the first new mission
            // orderId 2. With existing orderIds 3, 7 and 5 the result is 7, and the next mission
            // gets 8.
            if (allMissions == null || allMissions.Count == 0)
            {
                return 1;
            }

            // Starting at 0 means a configuration whose orderIds are all zero or negative returns
            // 0.
            int max = 0;
            for (int i = 0; i < allMissions.Count; i++)
            {
                if (allMissions[i].orderId > max)
                {
                    max = allMissions[i].orderId;
                }
            }

            return max;
        }

        public static void SaveMissions()
        {
            if(!Directory.Exists(DordaTo.JSON_RESOURCES_FULL_PATH))
            {
                Directory.CreateDirectory(DordaTo.JSON_RESOURCES_FULL_PATH);
            }

            JsonWriterSettings settings = new JsonWriterSettings();
            settings.PrettyPrint = true;
            // This writes under JSON_RESOURCES_FULL_PATH, a different constant from the
            // MISSIONS_PERSISTENT_FULL_PATH that LoadMissions reads. The using block disposes the
            // writer once Write returns.
            using (JsonWriter writer = new JsonWriter(DordaTo.JSON_RESOURCES_FULL_PATH + "Missions.json", settings))
            {
                writer.Write(missionConfiguration);
            }
        }
    }
}
