/*
 * Turns the untyped tree that JsonFx makes from the levels JSON (nested Dictionary<string, object>
 * values and arrays) into chapter and level objects, and answers single-field queries straight
 * from that raw tree. The root object, passed around as `father`, holds a "chapter" dictionary
 * keyed by chapter name. Each chapter holds a "coreMemories" array of level dictionaries and a
 * "levelsSets" dictionary of named level arrays. Planet and event builders both go through
 * DeserializeAbstractLevel, which reads boards with GetPuzzle and creates characters and win
 * conditions by reflection. Building boards and, during play, filling unset move offsets and
 * currency rewards reads the DordaTo singleton, so it must exist first. GetAbstractChapter and
 * GetAbstractLevel also need DordaTo.isReady and its prebuilt gameChapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Core.Json.Levels.WinConditionsSerializer;
using Core.Json.Levels.CharactersSerializer;
using JsonFx.Json;
using ObnoNex.Utils;
using ObnoNex.RewardsSystem;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using DebugTools;

namespace Core.Json.Levels
{
    /// <summary>
    /// All members are static and the class keeps no state of its own; every query either takes the
    /// parsed root as `father` and walks it again, or reads the chapters already held by the
    /// DordaTo singleton. Required keys are read with the dictionary indexer and direct casts, so a
    /// missing key throws KeyNotFoundException and a value of another type throws
    /// InvalidCastException. Optional keys go through a TryGetValue helper that returns the given
    /// default.
    /// </summary>
    public static class LevelDataController
    {
        #region Private functions

        /// <summary>
        /// Reads the optional top-level "version" number and returns 0 when the key is absent.
        /// `father` must be a Dictionary&lt;string, object&gt;, and the boxed value must be an int
        /// for the unboxing cast to succeed.
        /// </summary>
        public static int Version(object father)
        {
            if (((Dictionary<string, object>)father).ContainsKey("version"))
            {
                return (int)(((Dictionary<string, object>)father)["version"]);
            }

            return 0;
        }

        /// <summary>
        /// Every chapter lookup goes through here. It indexes the root's "chapter" entry, so a root
        /// without that key throws, while an entry of another type comes back as null from the `as`
        /// cast.
        /// </summary>
        private static Dictionary<string, object> GetBase(object father)
        {
            return ((Dictionary<string, object>)father)["chapter"] as Dictionary<string, object>;
        }

        /// <summary>
        /// An unknown chapter name throws from the indexer rather than returning null; only an
        /// entry that exists but is not a dictionary yields null.
        /// </summary>
        private static Dictionary<string, object> GetChapter(object father, string chapter)
        {
            var tmp = GetBase(father);
            var chapterDict = tmp[chapter] as Dictionary<string, object>;
            return chapterDict;
        }

        /// <summary>
        /// The names come in the dictionary's own enumeration order and are copied into a new list,
        /// so later changes to the tree (for example through AddEventToFather) do not show up in a
        /// list already returned.
        /// </summary>
        public static List<string> GetChaptersName(object father)
        {
            var tmp = GetBase(father);
            return tmp.Keys.ToList();
        }

        #endregion

        /************************************************************
         * 
         *             GENERIC SERIALIZATION AND METHODS
         * 
        *************************************************************/
        #region Generic Methods
        private static void DeserializeAbstractLevel(Dictionary<string, object> dictionary, AbstractLevel level)
        {
            // index, inProgress, description, difficulty, layoutPrefab and puzzle are required and
            // cast directly. The three move offsets default to -999, which DeserializePlanetLevel
            // replaces with configured values during play; event levels keep -999. movesToComplete
            // defaults to 1 and isHorizontalInOut to false.
            level.index = (int)dictionary["index"];
            level.inProgress = (bool)dictionary["inProgress"];
            level.description = (string)dictionary["description"];
            level.difficulty = (int)dictionary["difficulty"];
            level.layoutPrefab = (string)dictionary["layoutPrefab"];
            level.movesToComplete = StarWarsUtils.TryGetValue<int>(dictionary, "movesToComplete", 1);
            level.movesOffsetEasy = StarWarsUtils.TryGetValue<int>(dictionary, "movesOffsetEasy", -999);
            level.movesOffsetMedium = StarWarsUtils.TryGetValue<int>(dictionary, "movesOffsetMedium", -999);
            level.movesOffsetMaster = StarWarsUtils.TryGetValue<int>(dictionary, "movesOffsetMaster", -999);
            level.isHorizontalInOut = StarWarsUtils.TryGetValue<bool>(dictionary, "isHorizontalInOut", false);
            // When the key is absent descriptionText is not assigned at all, so the level keeps
            // the value its constructor or field initializer gives it.
            if (dictionary.ContainsKey("descriptionText"))
            {
                level.descriptionText = (string)dictionary["descriptionText"];
            }
            // musicQuantity and musicKeyOverrided are read only when a musicKey exists. A key
            // without a quantity counts as 1. With no key all three are reset, so a quantity of 0
            // is what marks a level without its own music.
            if (dictionary.ContainsKey("musicKey"))
            {
                level.musicKey = (string)dictionary["musicKey"];
                level.musicQuantity = dictionary.ContainsKey("musicQuantity") ? (int)dictionary["musicQuantity"] : 1;
                level.musicKeyOverrided = dictionary.ContainsKey("musicKeyOverrided") ? (bool)dictionary["musicKeyOverrided"] : false;
            }
            else
            {
                level.musicKey = string.Empty;
                level.musicQuantity = 0;
                level.musicKeyOverrided = false;
            }

            // The override flag is read only alongside its key. Without the key both fields are
            // reset to empty and false, so a stray "stableBoardOverrided" entry on its own has no
            // effect.
            if (dictionary.ContainsKey("stableBoardOverrideKey"))
            {
                level.stableBoardOverrideKey = (string)dictionary["stableBoardOverrideKey"];
                level.stableBoardOverrided = dictionary.ContainsKey("stableBoardOverrided") ? (bool)dictionary["stableBoardOverrided"] : false;
            }
            else
            {
                level.stableBoardOverrideKey = string.Empty;
                level.stableBoardOverrided = false;
            }
            // The "puzzle" key is required, but GetPuzzle returns null for a value that is not an
            // array of dictionaries, so level.puzzle can be null. GetTutorialNamesInLevel checks
            // for that.
            level.puzzle = GetPuzzle(dictionary["puzzle"]);

            // AÑADIMOS TUTORIALES DE MAPA
            if (dictionary.ContainsKey("beforeLevelMapTutorials"))
            {
                // Each map tutorial list is assigned only when its key exists; otherwise the level
                // keeps whatever value the field starts with.
                level.beforeLevelMapTutorials = GetMapTutorials(dictionary["beforeLevelMapTutorials"]);
            }

            if (dictionary.ContainsKey("afterLevelWonMapTutorials"))
            {
                level.afterLevelWonMapTutorials = GetMapTutorials(dictionary["afterLevelWonMapTutorials"]);
            }
        }

        /// <summary>
        /// Copies one difficulty's goals from a board dictionary into objectivesList, one entry per
        /// key, each key being the type name that GetWinCondition instantiates. An absent
        /// difficulty key adds nothing. During play an empty one is logged and replaced by
        /// fallBackDifficulty, which must then exist. Outside play an empty set stays empty.
        /// Dictionary.Add throws if objectivesList already holds the same key.
        /// </summary>
        private static void LoadObjectives(Dictionary<string, object> source, string difficulty, string fallBackDifficulty, Dictionary<string, AbstractWinConditionSerializer> objectivesList)
        {
            if (!source.ContainsKey(difficulty))
            {
                return;
            }
            // The cast throws if the difficulty entry is not a dictionary. The Count check runs
            // only in play mode, so editor tools load an empty goal set as it is instead of
            // copying another difficulty.
            if (Application.isPlaying && ((Dictionary<string, object>)source[difficulty]).Count == 0)
            {
                Debug.LogError("<color=red>Difficulty " + difficulty + " is empty. Replacing with goals of " + fallBackDifficulty + "</color>");
                difficulty = fallBackDifficulty;
            }
            AbstractWinConditionSerializer aux;
            // After a fallback this reads the fallback key's goals. For Normal, the key and the
            // fallback are both "objectives", so an empty Normal set simply stays empty.
            foreach (KeyValuePair<string, object> obj in (source[difficulty] as Dictionary<string, object>))
            {
                aux = GetWinCondition(obj);
                objectivesList.Add(obj.Key, aux);

            }
        }
        /// <summary>
        /// Returns null, not an empty list, when the value is not exactly Dictionary&lt;string,
        /// object&gt;[], because the check compares types for equality. Each board gets fixed
        /// default background and colour names when those keys are absent, and its lists are filled
        /// in the order the JSON gives them.
        /// </summary>
        private static List<BoardData> GetPuzzle(object puzzle)
        {
            var puzzleContent = new List<BoardData>();
            if (puzzle.GetType() != typeof(Dictionary<string, object>[]))
            {
                return null;
            }

            var boardDataArray = puzzle as Dictionary<string, object>[];
            foreach (Dictionary<string, object> bd in boardDataArray)
            {
                var newBard = new BoardData();
                newBard.boardBackground = StarWarsUtils.TryGetValue<string>(bd, "boardBackground", "SWBackgroundBeveled");
                newBard.boardColor = StarWarsUtils.TryGetValue<string>(bd, "boardColor", "Jakku Desert");

                // "characters" must be present on every board because it is read with the indexer,
                // but any value that is not an array of dictionaries is skipped and leaves the
                // list empty.
                if (bd["characters"].GetType() == typeof(Dictionary<string, object>[]))
                {
                    var charactersArray = bd["characters"] as Dictionary<string, object>[];
                    foreach (Dictionary<string, object> ch in charactersArray)
                    {
                        var character = GetCharacter(ch);
                        newBard.characters.Add(character);
                    }
                }

                //charactersV2
                if (bd.ContainsKey("charactersV2"))
                {
                    // Each charactersV2 entry is a JSON document held inside a string. The raw
                    // text is kept in charactersV2 and the parsed template in charactersTemplate
                    // at the same position, so both lists stay index-aligned. actionsSerialized is
                    // cleared only after DeserializeContent has run on the template.
                    if (bd["charactersV2"].GetType() == typeof(string[]))
                    {
                        var charactersArray = bd["charactersV2"] as string[];
                        foreach (string ch in charactersArray)
                        {
                            newBard.charactersV2.Add(ch);

                            CharacterTemplate template = JsonFx.Json.JsonReader.Deserialize<CharacterTemplate>(ch);
                            template.DeserializeContent();
                            template.actionsSerialized.Clear();
                            newBard.charactersTemplate.Add(template);
                        }
                    }
                }

                // Expert and Master both fall back to the Normal "objectives" key. For example,
                // during play an empty "objectivesExpert": {} logs an error and the Expert list
                // receives freshly created copies of the Normal goals, not shared instances.
                LoadObjectives(bd, "objectives", "objectives", newBard.GetObjectivesByDifficulty(ObnoNex.blackBoard.BlackBoard.DifficultEnum.Normal));
                LoadObjectives(bd, "objectivesExpert", "objectives", newBard.GetObjectivesByDifficulty(ObnoNex.blackBoard.BlackBoard.DifficultEnum.Expert));
                LoadObjectives(bd, "objectivesMaster", "objectives", newBard.GetObjectivesByDifficulty(ObnoNex.blackBoard.BlackBoard.DifficultEnum.Master));

                // Each dynamic difficulty flag defaults to false when its key is absent.
                newBard.dynamicDifficultyNormalEnabled = StarWarsUtils.TryGetValue<bool>(bd, "dynamicDifficultyNormalEnabled", false);
                newBard.dynamicDifficultyExpertEnabled = StarWarsUtils.TryGetValue<bool>(bd, "dynamicDifficultyExpertEnabled", false);
                newBard.dynamicDifficultyMasterEnabled = StarWarsUtils.TryGetValue<bool>(bd, "dynamicDifficultyMasterEnabled", false);
            
                // When a board has no configuration key, LoadDinamicDifficultyConfiguration
                // returns (-1, -1, -1, -1), and that replaces the board's current configuration
                // object.
                newBard.dynamicDifficultyConfigurationNormal = LoadDinamicDifficultyConfiguration(bd, "dynamicDifficultyConfigurationNormal", newBard.dynamicDifficultyConfigurationNormal, newBard.dynamicDifficultyNormalEnabled);
                newBard.dynamicDifficultyConfigurationExpert = LoadDinamicDifficultyConfiguration(bd, "dynamicDifficultyConfigurationExpert", newBard.dynamicDifficultyConfigurationExpert, newBard.dynamicDifficultyExpertEnabled);
                newBard.dynamicDifficultyConfigurationMaster = LoadDinamicDifficultyConfiguration(bd, "dynamicDifficultyConfigurationMaster", newBard.dynamicDifficultyConfigurationMaster, newBard.dynamicDifficultyMasterEnabled);

                // Board tutorials that have no prefab or no chapter are dropped. groupId may stay
                // null. difficulty defaults to 0 and is the value GetTutorialNamesInLevel matches
                // exactly.
                if (bd.ContainsKey("tutorials"))
                {
                    object tutorialsArrayDict = bd["tutorials"];
                    if (tutorialsArrayDict != null && tutorialsArrayDict is Dictionary<string, object>[])
                    {
                        foreach (Dictionary<string, object> ch in tutorialsArrayDict as Dictionary<string, object>[])
                        {
                            LevelTutorialData newTutorial = new LevelTutorialData();
                            newTutorial.prefab = StarWarsUtils.TryGetValue<string>(ch, "prefab", null);
                            if (string.IsNullOrEmpty(newTutorial.prefab))
                            {
                                continue;
                            }
                            newTutorial.chapter = StarWarsUtils.TryGetValue<string>(ch, "chapter", null);
                            if (string.IsNullOrEmpty(newTutorial.chapter))
                            {
                                continue;
                            }
                            newTutorial.groupId = StarWarsUtils.TryGetValue<string>(ch, "groupId", null);
                            newTutorial.difficulty = StarWarsUtils.TryGetValue<int>(ch, "difficulty", 0);
                          
                            newBard.tutorials.Add(newTutorial);
                        }
                    }
                }

                puzzleContent.Add(newBard);
            }

            return puzzleContent;
        }

        /// <summary>
        /// Reads the two retry thresholds as ints and the two severities as floats. Each missing
        /// field becomes -1, and a missing configuration key gives -1 for all four. The constructor
        /// arguments are passed in the order minRetries, minSeverity, maxRetries, maxSeverity.
        /// </summary>
        private static DynamicDifficultyConfiguration LoadDinamicDifficultyConfiguration(Dictionary<string, object> bd, string difficultyConfiguration, DynamicDifficultyConfiguration boarDataDynamicDifficultyConfiguration, bool dynamicDifficultyEnabled)
        {
            if (!bd.ContainsKey(difficultyConfiguration))
            {
                return new DynamicDifficultyConfiguration(-1, -1, -1, -1);
            }

            Dictionary<string, object> dynamicDifficultyConfigurationDict = bd[difficultyConfiguration] as Dictionary<string, object>;
            DynamicDifficultyConfiguration aux = new DynamicDifficultyConfiguration(
                StarWarsUtils.TryGetValue<int>(dynamicDifficultyConfigurationDict, "minRetriesThreshold", -1),
                StarWarsUtils.TryGetValue<float>(dynamicDifficultyConfigurationDict, "minSeverity", -1),
                StarWarsUtils.TryGetValue<int>(dynamicDifficultyConfigurationDict, "maxRetriesThreshold", -1),
                StarWarsUtils.TryGetValue<float>(dynamicDifficultyConfigurationDict, "maxSeverity", -1)
                );
            return aux;
        }

        /// <summary>
        /// Returns an empty list, not null, when the input is null or not an array of dictionaries.
        /// Entries without a "prefab" key are skipped. The other fields are optional but cast
        /// directly when present, so a "level" stored as something other than an int throws.
        /// </summary>
        private static List<MapTutorialData> GetMapTutorials(object mapTutorialsArrayDict)
        {
            var mapTutorials = new List<MapTutorialData>();
            if (mapTutorialsArrayDict != null && mapTutorialsArrayDict is Dictionary<string, object>[])
            {
                object aux;
                object auxGroupId;
                object auxDifficulty;
                object auxLevel;
                object auxChapter;
                foreach (Dictionary<string, object> ch in mapTutorialsArrayDict as Dictionary<string, object>[])
                {
                    MapTutorialData newTutorial = new MapTutorialData();
                    if (ch.TryGetValue("prefab", out aux))
                    {
                        newTutorial.prefab = (string)aux;
                        if(ch.TryGetValue("groupId", out auxGroupId))
                        {
                            newTutorial.groupId = (string)auxGroupId;
                        }
                        if(ch.TryGetValue("difficulty", out auxDifficulty))
                        {
                            newTutorial.difficulty = (int)auxDifficulty;
                        }
                        if(ch.TryGetValue("level", out auxLevel))
                        {
                            newTutorial.level = (int)auxLevel;
                        }
                        if (ch.TryGetValue("chapter", out auxChapter))
                        {
                            newTutorial.chapter = (string)auxChapter;
                        }
                        mapTutorials.Add(newTutorial);
                    }
                }
            }
            return mapTutorials;
        }
        #endregion
		
        /// <summary>
        /// Loads the TextAsset at Resources path "Json/Levels" and parses it with JsonFx's untyped
        /// reader, producing the nested dictionaries every `father` parameter expects. If the asset
        /// is missing, Resources.Load returns null and reading .text throws NullReferenceException.
        /// Each call reads and parses the text again and returns a new tree, so callers that query
        /// repeatedly should keep the result.
        /// </summary>
        public static object GetChaptersObject()
        {
            TextAsset jsonContent = Resources.Load<TextAsset>("Json/Levels");
            return JsonReader.Deserialize(jsonContent.text);
        }

        /************************************************************
         * 
         *             OBJETIVES AND CHARACTERS
         * 
        *************************************************************/
        #region Objetives And Characters

        public static AbstractWinConditionSerializer GetWinCondition(KeyValuePair<string, object> obj)
        {
            // The key is resolved with Type.GetType, so it must be a name that call can find
            // (assembly-qualified, or a type in the calling assembly or mscorlib). An unresolved
            // name gives null and makes Activator.CreateInstance throw. A type that does not
            // derive from AbstractWinConditionSerializer makes the `as` cast null and the
            // Deserialize call throw. Needs the DordaTo singleton for its sprites.
            var type = Type.GetType(obj.Key);
            var myClass = Activator.CreateInstance(type);
            return (myClass as AbstractWinConditionSerializer).Deserialize(obj.Value, (Singleton<DordaTo>.Instance.atlasLoader.GameSprites));
        }


        /// <summary>
        /// The prefab name, which has a fixed default when absent, selects a CharacterInfo from the
        /// DordaTo configuration. That info's actionType then selects the serializer type, which is
        /// created by reflection and deserializes the board entry with the info and the sprite set.
        /// </summary>
        public static AbstractCharacterSerializer GetCharacter(Dictionary<string, object> ch)
        {
            String characterName = StarWarsUtils.TryGetValue<string>(ch, "prefab", "NightWatcherWorm");
            Type type = typeof(CharacterCollectSerializer);
            CharacterInfo characterInfo = null;

            characterInfo = Singleton<DordaTo>.Instance.configuration.characters.GetCharacterInfo(characterName);
            type = Singleton<DordaTo>.Instance.configuration.characters.GetCharacterType(characterInfo.actionType);

            // Instanciar una acción deserializada
            var myClass = Activator.CreateInstance(type);
            return (myClass as AbstractCharacterSerializer).Deserialize(ch, characterInfo, (Singleton<DordaTo>.Instance.atlasLoader.gameSprites));
        }
        #endregion

        /************************************************************
         * 
         *                     OBJETIVES
         * 
        *************************************************************/
        #region objetives
        private static Reward GetReward(Dictionary<string, object> rewardDict)
        {
            // Missing fields default to name "Gems", quantity 1 and family "Currency", so an empty
            // reward dictionary {} becomes one gem of family Currency.
            Reward reward= new Reward()
            {
                name = StarWarsUtils.TryGetValue<string>(rewardDict, "name", "Gems"),
                quantity = StarWarsUtils.TryGetValue<int>(rewardDict, "quantity", 1),
                family = StarWarsUtils.TryGetValue<string>(rewardDict, "family", "Currency")
            };
            return reward;
        }
        #endregion


        /************************************************************
         * 
         *             PLANETS DATA ACTIONS AND METHODS
         * 
        *************************************************************/
        #region Planets functions

        public static int GetCoreLevelsCount(object father, string chapter)
        {
            // Counts the chapter's raw "coreMemories" entries. The cast throws if that key holds
            // anything but an array of dictionaries, and the levelsSets are not counted.
            return ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length;
        }

        /// <summary>
        /// Goes through GetAbstractLevel, so it follows the chapter's active levels set, needs
        /// DordaTo ready, and fully deserializes the level, including characters and win
        /// conditions, just to read its tutorials. Prefabs are collected board by board in order,
        /// duplicates kept. The result is null when the level or its puzzle is missing, and an
        /// empty list when nothing matches.
        /// </summary>
        public static List<string> GetTutorialNamesInLevel(object father, string chapter, int index, int difficulty)
        {
            var abstractLevel = GetAbstractLevel(father, chapter, index);
            if (abstractLevel == null)
            {
                return null;
            }

            var boardList = abstractLevel.puzzle;
            if (boardList == null) return null;
            List<string> result=new List<string>();
            BoardData currentBoardData;
            List<LevelTutorialData> tutorialsIn;
            LevelTutorialData currentTutorialData;
            for (int i = 0; i < boardList.Count; i++)
            {
                currentBoardData = boardList[i];
                if (currentBoardData == null) continue;
                tutorialsIn = currentBoardData.tutorials;
                if (tutorialsIn == null) continue;
                for (int j = 0; j < tutorialsIn.Count; j++)
                {
                    currentTutorialData = tutorialsIn[j];
                    if (currentTutorialData == null) continue;
                    // The difficulty must match exactly; board tutorials default to difficulty 0
                    // when their JSON has none.
                    if (currentTutorialData.difficulty != difficulty) continue;
                    if (string.IsNullOrEmpty(currentTutorialData.prefab)) continue;
                    result.Add(currentTutorialData.prefab);
                }
            }
            return result;
        }



        /// <summary>
        /// Reads the raw tree directly, so it needs no DordaTo and sees only coreMemories, not
        /// levelsSets. For each level the before-level prefabs come ahead of the after-won ones,
        /// and duplicates are kept. It returns null when the chapter entry is not a dictionary or
        /// has no "coreMemories", while an unknown chapter name still throws inside GetChapter.
        /// </summary>
        public static List<string> GetMapTutorialNamesInChapter(object father, string chapter)
        {
            Dictionary<string, object> chapterDict = GetChapter(father, chapter);
            if (chapterDict == null || !chapterDict.ContainsKey("coreMemories")) return null;
            // The cast throws if "coreMemories" holds another type, so the null check below covers
            // only a null JSON value.
            Dictionary<string, object>[] allLevels = (Dictionary<string, object>[])chapterDict["coreMemories"];
            if (allLevels == null) return null;
            List<string> result = new List<string>();
            List<MapTutorialData> tutorialsIn;
            MapTutorialData currentTutorialData;
            for (int i = 0; i < allLevels.Length; i++)
            {
                if(allLevels[i].ContainsKey("beforeLevelMapTutorials"))
                {
                    tutorialsIn = GetMapTutorials(allLevels[i]["beforeLevelMapTutorials"]);
                    if (tutorialsIn != null)
                    {
                        for (int j = 0; j < tutorialsIn.Count; j++)
                        {
                            currentTutorialData = tutorialsIn[j];
                            if (string.IsNullOrEmpty(currentTutorialData.prefab)) continue;
                            result.Add(currentTutorialData.prefab);
                        }
                    }
                }
                if (allLevels[i].ContainsKey("afterLevelWonMapTutorials"))
                {
                    tutorialsIn = GetMapTutorials(allLevels[i]["afterLevelWonMapTutorials"]);
                    if (tutorialsIn != null)
                    {
                        for (int j = 0; j < tutorialsIn.Count; j++)
                        {
                            currentTutorialData = tutorialsIn[j];
                            if (string.IsNullOrEmpty(currentTutorialData.prefab)) continue;
                            result.Add(currentTutorialData.prefab);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the chapters DordaTo has already built rather than the raw tree. Each of the three
        /// guards (invalid singleton instance, singleton not ready, unknown name) logs an error and
        /// returns null, so callers must handle null.
        /// </summary>
        public static AbstractChapter GetAbstractChapter(string map)
        {
            if (!Singleton<DordaTo>.IsInstanceValid)
            {
                Debug.LogError("DordaTo instance not valid");
                return null;
            }
            if (!DordaTo.isReady)
            {
                Debug.LogError("DordaTo not ready");
                return null;
            }
            if (!Singleton<DordaTo>.Instance.gameChapters.ContainsKey(map))
            {
                Debug.LogError("Game chapters doesn't contains key: " + map);
                return null;
            }
            return Singleton<DordaTo>.Instance.gameChapters[map];
        }

        /// <summary>
        /// The level comes from the chapter's active level set. An active set that is null, or
        /// empty for a planet chapter, reads coreMemories, while any other value searches
        /// levelsSets only.
        /// </summary>
        public static AbstractLevel GetAbstractLevel(object father, string chapter, int index)
        {

            
            // If GetAbstractChapter returned null, neither type check matches, and the method only
            // logs and returns null. The level is deserialized anew from `father` on every call,
            // not taken from the prebuilt chapter's lists, so callers get a separate object each
            // time.
            AbstractLevel level = null;
            AbstractChapter abstractChapter = LevelDataController.GetAbstractChapter(chapter);
            if(abstractChapter is PlanetChapter)
            {
                level = GetPlanetLevel(father, chapter, index, string.IsNullOrEmpty(abstractChapter.activeLevelsSet) ? null : abstractChapter.activeLevelsSet);
            }
            if (abstractChapter is EventChapter)
            {
                level = GetEventLevel(father, chapter, index, abstractChapter.activeLevelsSet);
            }
            if(level == null)
            {
                Debug.LogError("Can't find abstract level for chapter " + chapter + " at index " + index);
            }
            return level;
        }

        /// <summary>
        /// Reads the raw "difficulty" field of a core level, 0 when absent. Only the upper bound is
        /// checked, so index must be 0 or more; an index at or past the end returns 0.
        /// </summary>
        public static int GetLevelDifficulty(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return StarWarsUtils.TryGetValue<int>(levelDict, "difficulty", 0);
            }

            return 0;
        }

        /// <summary>
        /// Builds every entry under the root as a PlanetChapter, with all core memories and levels
        /// sets fully deserialized. Each chapter therefore needs both "coreMemories" and
        /// "levelsSets" keys. Chapters are added under their JSON key, and the DordaTo singleton is
        /// needed whenever boards contain characters or goals.
        /// </summary>
        public static Dictionary<string, AbstractChapter> GetPlanetChapterList(object father)
        {
            var chaptersDict = new Dictionary<string, AbstractChapter>();
            Dictionary<string, object> chaptersBase = GetBase(father);
            foreach (KeyValuePair<string, object> chapter in chaptersBase)
            {
                PlanetChapter newChapter = GetPlanetChapter(chapter.Value as Dictionary<string, object>);
                FillPlanetLevels(chapter, newChapter);
                FillPlanetLevelsSets(chapter, newChapter);
                chaptersDict.Add(chapter.Key, newChapter);
            }

            return chaptersDict;
        }

        /// <summary>
        /// Missing keys give droid 0, maxTier MASTER and an empty activeLevelsSet; GetAbstractLevel
        /// treats an empty set as a request for core memories.
        /// </summary>
        private static PlanetChapter GetPlanetChapter(Dictionary<string, object> chapterDict)
        {
            var chapter = new PlanetChapter();
            chapter.droid = StarWarsUtils.TryGetValue<int>(chapterDict, "droid", 0);
            chapter.maxTier = StarWarsUtils.TryGetValue<ChapterMaxTierType>(chapterDict, "maxTier", ChapterMaxTierType.MASTER);
            chapter.activeLevelsSet = StarWarsUtils.TryGetValue<string>(chapterDict, "activeLevelsSet", string.Empty);
            return chapter;
        }

        /// <summary>
        /// Returns only the chapter header fields from the raw tree, with no levels filled in. An
        /// unknown chapter name throws from the indexer.
        /// </summary>
        public static PlanetChapter GetPlanetInfo(object father, string chapter)
        {
            var tmp = GetBase(father);
            var chapterDict = tmp[chapter] as Dictionary<string, object>;
            var chapterObject = GetPlanetChapter(chapterDict);
            return chapterObject;
        }

        /// <summary>
        /// Looks the chapter up among DordaTo's built chapters. The result is null both when
        /// GetAbstractChapter fails and when the chapter there is not a PlanetChapter.
        /// </summary>
        public static PlanetChapter GetPlanetInfo(string chapterName)
        {
            AbstractChapter abstractChapter = GetAbstractChapter(chapterName);
            return abstractChapter as PlanetChapter;
        }

        /// <summary>
        /// The "coreMemories" key must exist. Levels are appended in JSON order, so a position in
        /// chapter.coreMemories matches the index GetPlanetLevel uses on the raw array. A value of
        /// another type leaves the list empty.
        /// </summary>
        private static void FillPlanetLevels(KeyValuePair<string, object> chapterDict, PlanetChapter chapter)
        {
            if (((Dictionary<string, object>)chapterDict.Value)["coreMemories"].GetType() == typeof(Dictionary<string, object>[]))
            {
                foreach (Dictionary<string, object> level in (Dictionary<string, object>[])(((Dictionary<string, object>)chapterDict.Value)["coreMemories"]))
                {
                    chapter.coreMemories.Add(DeserializePlanetLevel(level));
                }
            }
        }
        /// <summary>
        /// "levelsSets" must exist. When it is a dictionary, each value must be an array of level
        /// dictionaries, because the inner cast throws otherwise. Each set is stored under its JSON
        /// key with its levels in order.
        /// </summary>
        private static void FillPlanetLevelsSets(KeyValuePair<string, object> chapterDict, PlanetChapter chapter)
        {
            if (((Dictionary<string, object>)chapterDict.Value)["levelsSets"].GetType() == typeof(Dictionary<string, object>))
            {
                foreach (KeyValuePair<string, object> levelSet in (Dictionary<string, object>)(((Dictionary<string, object>)chapterDict.Value)["levelsSets"]))
                {
                    var levelName = levelSet.Key;
                    var levelList = new List<AbstractLevel>();
                    foreach (Dictionary<string, object> level in (Dictionary<string, object>[])levelSet.Value)
                    {
                        levelList.Add(DeserializePlanetLevel(level));
                    }
                    chapter.levelsSets.Add(levelName, levelList);
                }
            }
        }

        /// <summary>
        /// A null levelsSet reads coreMemories; any other value scans levelsSets for that exact
        /// key, and since keys are unique at most one entry matches. For example, with a set "B" of
        /// three levels, index 3 gives null, as does an unknown set name. Each call returns a newly
        /// deserialized level.
        /// </summary>
        public static PlanetLevel GetPlanetLevel(object father, string chapter, int index, string levelsSet = null)
        {
            if (levelsSet == null)
            {
                if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
                {
                    var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                    return DeserializePlanetLevel(levelDict);
                }
            }
            else
            {
                var levelSetDict = (Dictionary<string, object>)GetChapter(father, chapter)["levelsSets"];
                foreach(KeyValuePair<string, object> kvp in levelSetDict)
                {
                    if (kvp.Key == levelsSet && index < ((Dictionary<string, object>[])kvp.Value).Length)
                    {
                        var levelDict = ((Dictionary<string, object>[])kvp.Value)[index];
                        return DeserializePlanetLevel(levelDict);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Shared fields come first, then the planet fields, where a missing canBuyWithHardCoins
        /// counts as true. The rest fills tier1, tier2 and tier3 rewards and, during play, replaces
        /// unset values with ones from the progression configuration.
        /// </summary>
        private static PlanetLevel DeserializePlanetLevel(Dictionary<string, object> dictionary)
        {
            var level = new PlanetLevel();
            DeserializeAbstractLevel(dictionary, level);

            level.isBlocked = StarWarsUtils.TryGetValue<bool>(dictionary, "isBlocked", false);
            level.quantityKey = StarWarsUtils.TryGetValue<int>(dictionary, "quantityKey", 0);
            level.heroicMemoryPrefabName = StarWarsUtils.TryGetValue<string>(dictionary, "heroicMemoryPrefabName", string.Empty);
            level.isOnlyOneTier = StarWarsUtils.TryGetValue<bool>(dictionary, "isOnlyOneTier", false);
            level.canBuyWithHardCoins = StarWarsUtils.TryGetValue<bool>(dictionary, "canBuyWithHardCoins", true);
            level.quantityHardCoins = StarWarsUtils.TryGetValue<int>(dictionary, "quantityHardCoins", 0);

            bool memoriesInserted = false;
            bool gemsInserted = false;
            // Only during play is each -999 move offset replaced from ProgressionData: easy with
            // normalMovesOffset, medium with expertTierMovesOffset, master with
            // masterTierMovesOffset. Outside play mode the -999 stays in the level.
            if(Application.isPlaying)
            {
                if(level.movesOffsetEasy == -999)
                {
                    level.movesOffsetEasy = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalMovesOffset;
                }
                if (level.movesOffsetMedium == -999)
                {
                    level.movesOffsetMedium = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertTierMovesOffset;
                }
                if (level.movesOffsetMaster == -999)
                {
                    level.movesOffsetMaster = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.masterTierMovesOffset;
                }
            }

            
            Reward newReward;
            // "tier1" is read with the indexer, so it must exist. During play, rewards with a
            // quantity of 0 or less are dropped, while outside play every reward is kept. The
            // flags are set from the name before the quantity check, so an explicit
            // {"name":"Gems","quantity":0} suppresses the default gems: the level ends up with no
            // gems in tier1.
            if (dictionary["tier1"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> ch in dictionary["tier1"] as Dictionary<string, object>[])
                {
                    newReward = GetReward(ch);
                    if (newReward.name == "MemoryDiscs")
                    {
                        memoriesInserted = true;
                    }
                    if (newReward.name == "Gems")
                    {
                        gemsInserted = true;
                    }
                    if (newReward.quantity > 0 || !Application.isPlaying)
                    {
                        level.tier1.Add(newReward);
                    }
                }
            }

            // Each currency the tier did not name is added with the normal-tier amount from
            // ProgressionData, and only when that amount is positive. For example, if tier1 names
            // only five MemoryDiscs and normalHardCoinsRewards is 2, tier1 gets an extra reward of
            // 2 Gems.
            if(Application.isPlaying)
            {
                if(!memoriesInserted)
                {
                    newReward = new Reward();
                    newReward.name = "MemoryDiscs";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalSoftCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier1.Add(newReward);
                    }
                }
                if(!gemsInserted)
                {
                    newReward = new Reward();
                    newReward.name = "Gems";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalHardCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier1.Add(newReward);
                    }
                }
            }

            // The flags are cleared so that tier2 is judged only on its own entries; the defaults
            // added for tier2 use the expert amounts.
            memoriesInserted = false;
            gemsInserted = false;
            if (dictionary["tier2"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> ch in dictionary["tier2"] as Dictionary<string, object>[])
                {
                    newReward = newReward = GetReward(ch);
                    if (newReward.name == "MemoryDiscs")
                    {
                        memoriesInserted = true;
                    }
                    if (newReward.name == "Gems")
                    {
                        gemsInserted = true;
                    }
                    if (newReward.quantity > 0 || !Application.isPlaying)
                    {
                        level.tier2.Add(newReward);
                    }
                }
            }

            if (Application.isPlaying)
            {
                if (!memoriesInserted)
                {
                    newReward = new Reward();
                    newReward.name = "MemoryDiscs";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertSoftCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier2.Add(newReward);
                    }
                }
                if (!gemsInserted)
                {
                    newReward = new Reward();
                    newReward.name = "Gems";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertHardCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier2.Add(newReward);
                    }
                }
            }
            memoriesInserted = false;
            gemsInserted = false;
            // Unlike tier1 and tier2, tier3 may be absent. During play a level without it still
            // receives the master-tier currency defaults below.
            if (dictionary.ContainsKey("tier3") && dictionary["tier3"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> ch in dictionary["tier3"] as Dictionary<string, object>[])
                {
                    newReward = newReward = GetReward(ch);
                    if (newReward.name == "MemoryDiscs")
                    {
                        memoriesInserted = true;
                    }
                    if (newReward.name == "Gems")
                    {
                        gemsInserted = true;
                    }
                    if (newReward.quantity > 0 || !Application.isPlaying)
                    {
                        level.tier3.Add(newReward);
                    }
                }
            }
            if (Application.isPlaying)
            {
                if (!memoriesInserted)
                {
                    newReward = new Reward();
                    newReward.name = "MemoryDiscs";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.masterSoftCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier3.Add(newReward);
                    }
                }
                if (!gemsInserted)
                {
                    newReward = new Reward();
                    newReward.name = "Gems";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.masterHardCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier3.Add(newReward);
                    }
                }
            }

            return level;
        }


        /// <summary>
        /// Returns the index of the first blocked core level. When no level is blocked it also
        /// returns 0, which cannot be told apart from level 0 being blocked. The level count is
        /// recomputed from the raw tree on each pass of the loop.
        /// </summary>
        public static int GetFirstHeroic(object father, string chapter)
        {
            for (int i = 0; i < LevelDataController.GetCoreLevelsCount(father, chapter); i++)
            {
                if (LevelDataController.IsPlanetLevelBlocked(father, chapter, i))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds up the MemoryDiscs of all three tiers for core levels 0 up to levelNumber - 1. For
        /// example, outside play, with levelNumber 2, level 0 tier1 holding 5 discs and level 1
        /// tier1 holding 3, the total is 8. During play, the defaults DeserializePlanetLevel adds
        /// are counted too. Indexes past the end give null and are skipped.
        /// </summary>
        public static int GetTotalKeysCount(object father, string chapter, int levelNumber)
        {
            var totalKeys = 0;
            PlanetLevel level;
            for (var i = 0; i < levelNumber; i++)
            {
                level = LevelDataController.GetPlanetLevel(father, chapter, i);
                if (level == null) continue;

                // GetPlanetReward returns only the first match, so a tier that lists MemoryDiscs
                // twice contributes only its first quantity.
                var memory = GetPlanetReward(level.tier1, "MemoryDiscs");
                if (memory != null) totalKeys += memory.quantity;
                memory = GetPlanetReward(level.tier2, "MemoryDiscs");
                if (memory != null) totalKeys += memory.quantity;
                memory = GetPlanetReward(level.tier3, "MemoryDiscs");
                if (memory != null) totalKeys += memory.quantity;
            }
            return totalKeys;
        }

        /// <summary>
        /// Matches names with ordinal, case-sensitive string equality and returns the first match,
        /// or null when none matches. The tier list itself must not be null.
        /// </summary>
        public static Reward GetPlanetReward(List<Reward> tier, string key)
        {
            for (var i = 0; i < tier.Count; i++)
            {
                if (tier[i].name == key)
                {
                    return tier[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads core memories only. The result is null when the index is past the end, and an
        /// empty string when the level has no "heroicMemoryPrefabName".
        /// </summary>
        public static string GetLevelHeroicMemoryPrefabName(object father, string chapter, int index)
        {
            PlanetLevel level = GetPlanetLevel(father, chapter, index);
            if (level == null) return null;
            return level.heroicMemoryPrefabName;
        }

        /// <summary>
        /// A lighter read of a core level that skips the puzzle, so no characters or win conditions
        /// are created. Past the end of the array it returns null.
        /// </summary>
        public static PlanetLevel GetMinimumPlanetLevelInfo(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return GetPlanetMinimumInfoLevel(levelDict);
            }

            return null;
        }

        /// <summary>
        /// Fills only isBlocked, quantityKey and the three reward tiers, using the same default and
        /// zero-quantity rules as DeserializePlanetLevel. Move offsets are not read at all. Unlike
        /// the full path, "tier3" is read with the indexer here, so it must exist.
        /// </summary>
        private static PlanetLevel GetPlanetMinimumInfoLevel(Dictionary<string, object> dictionary)
        {
            PlanetLevel level = new PlanetLevel();
            
            level.isBlocked = StarWarsUtils.TryGetValue<bool>(dictionary, "isBlocked", false);
            level.quantityKey = StarWarsUtils.TryGetValue<int>(dictionary, "quantityKey", 0);

            bool memoriesInserted = false;
            bool gemsInserted = false;

            Reward newReward;
            // Each entry is read field by field with the same defaults GetReward uses: name
            // "Gems", quantity 1, family "Currency".
            if (dictionary["tier1"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> ch in dictionary["tier1"] as Dictionary<string, object>[])
                {
                    newReward = new Reward();
            
                    newReward.name = StarWarsUtils.TryGetValue<string>(ch, "name", "Gems");
                    newReward.quantity = StarWarsUtils.TryGetValue<int>(ch, "quantity", 1);
                    newReward.family = StarWarsUtils.TryGetValue<string>(ch, "family", "Currency");


                    if (newReward.name == "MemoryDiscs")
                    {
                        memoriesInserted = true;
                    }
                    if (newReward.name == "Gems")
                    {
                        gemsInserted = true;
                    }
                    if (newReward.quantity > 0 || !Application.isPlaying)
                    {
                        level.tier1.Add(newReward);
                    }
                }
            }
            // During play, currencies the tier did not name get the normal-tier amounts, and only
            // positive amounts are added, as in the full deserializer.
            if (Application.isPlaying)
            {
                if (!memoriesInserted)
                {
                    newReward = new Reward();
                    newReward.name = "MemoryDiscs";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalSoftCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier1.Add(newReward);
                    }
                }
                if (!gemsInserted)
                {
                    newReward = new Reward();
                    newReward.name = "Gems";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalHardCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier1.Add(newReward);
                    }
                }
            }

            memoriesInserted = false;
            gemsInserted = false;
            if (dictionary["tier2"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> ch in dictionary["tier2"] as Dictionary<string, object>[])
                {
                    newReward = new Reward();

                    newReward.name = StarWarsUtils.TryGetValue<string>(ch, "name", "Gems");
                    newReward.quantity = StarWarsUtils.TryGetValue<int>(ch, "quantity", 1);
                    newReward.family = StarWarsUtils.TryGetValue<string>(ch, "family", "Currency");

                    if (newReward.name == "MemoryDiscs")
                    {
                        memoriesInserted = true;
                    }
                    if (newReward.name == "Gems")
                    {
                        gemsInserted = true;
                    }
                    if (newReward.quantity > 0 || !Application.isPlaying)
                    {
                        level.tier2.Add(newReward);
                    }
                }
            }
            // Missing tier2 currencies use the expert amounts from ProgressionData.
            if (Application.isPlaying)
            {
                if (!memoriesInserted)
                {
                    newReward = new Reward();
                    newReward.name = "MemoryDiscs";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertSoftCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier2.Add(newReward);
                    }
                }
                if (!gemsInserted)
                {
                    newReward = new Reward();
                    newReward.name = "Gems";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertHardCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier2.Add(newReward);
                    }
                }
            }
            memoriesInserted = false;
            gemsInserted = false;
            if (dictionary["tier3"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> ch in dictionary["tier3"] as Dictionary<string, object>[])
                {
                    newReward = new Reward();

                    newReward.name = StarWarsUtils.TryGetValue<string>(ch, "name", "Gems");
                    newReward.quantity = StarWarsUtils.TryGetValue<int>(ch, "quantity", 1);
                    newReward.family = StarWarsUtils.TryGetValue<string>(ch, "family", "Currency");

                    if (newReward.name == "MemoryDiscs")
                    {
                        memoriesInserted = true;
                    }
                    if (newReward.name == "Gems")
                    {
                        gemsInserted = true;
                    }
                    if (newReward.quantity > 0 || !Application.isPlaying)
                    {
                        level.tier3.Add(newReward);
                    }
                }
            }
            // Missing tier3 currencies use the master amounts from ProgressionData.
            if (Application.isPlaying)
            {
                if (!memoriesInserted)
                {
                    newReward = new Reward();
                    newReward.name = "MemoryDiscs";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.masterSoftCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier3.Add(newReward);
                    }
                }
                if (!gemsInserted)
                {
                    newReward = new Reward();
                    newReward.name = "Gems";
                    newReward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.masterHardCoinsRewards;
                    newReward.family = "Currency";
                    if (newReward.quantity > 0)
                    {
                        level.tier3.Add(newReward);
                    }
                }
            }

            return level;
        }

        /// <summary>
        /// Counts blocked core levels strictly before index. For example, with levels 2 and 5
        /// blocked, index 6 gives 2 and index 5 gives 1. Each step reads the raw tree through
        /// IsPlanetLevelBlocked.
        /// </summary>
        public static int GetAllGatesFromLevel(object father, string chapter, int index)
        {
            int totalCount = 0;
            for (int i = 0; i < index; i++)
            {
                if (LevelDataController.IsPlanetLevelBlocked(father, chapter, i))
                {
                    totalCount++;
                }
            }
            return totalCount;
        }

        /// <summary>
        /// Reads the raw flag of a core level; a missing key and an index past the end both give
        /// false.
        /// </summary>
        public static bool IsPlanetLevelBlocked(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return StarWarsUtils.TryGetValue<bool>(levelDict, "isBlocked", false);
            }

            return false;
        }

        /// <summary>
        /// Reads the raw isOnlyOneTier flag; a missing key and an index past the end both give
        /// false.
        /// </summary>
        public static bool IsPlanetLevelOneTier(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return StarWarsUtils.TryGetValue<bool>(levelDict, "isOnlyOneTier", false);
            }

            return false;
        }

        /// <summary>
        /// Reads the raw quantityKey of a core level; a missing key and an index past the end both
        /// give 0.
        /// </summary>
        public static int GetPlanetLevelQuantityKeys(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return StarWarsUtils.TryGetValue<int>(levelDict, "quantityKey", 0);
            }

            return 0;
        }

        /// <summary>
        /// cost is assigned on every path and is read even when buying is off. Here a missing
        /// "canBuyWithHardCoins" reads as false. Past the end, cost is 0 and the result false.
        /// </summary>
        public static bool IsPlanetLevelCanBuyWithHardCoins(object father, string chapter, int index, out int cost)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                cost = StarWarsUtils.TryGetValue<int>(levelDict, "quantityHardCoins", 0); 
                return StarWarsUtils.TryGetValue<bool>(levelDict, "canBuyWithHardCoins", false);
            }
            cost = 0;
            return false;
        }

        /// <summary>
        /// Returns the chapter's maxTier enum as its number. When GetAbstractChapter cannot supply
        /// the chapter (it logs the reason), the fallback is 1.
        /// </summary>
        public static int GetChapterMaxTierInt(string chapterName)
        {
            int retVal = 0;
            AbstractChapter chapter = GetAbstractChapter(chapterName);
            if (chapter != null)
            {
                return (int)chapter.maxTier;
            }
            return 1;
        }

        /// <summary>
        /// Maps each of two known chapter names to the next one by an exact, case-sensitive match.
        /// Any other name, including the last chapter in the chain, logs an error and returns null.
        /// </summary>
        public static string GetNextPlanet(string chapterName)
        {
            string retVal = null;
            switch (chapterName)
            {
                case "Jakku":
                    retVal = "Takodana";
                    break;
                case "Takodana":
                    retVal = "DeathStarI";
                    break;
                default:
                    UnityEngine.Debug.LogError("Planet name mistmach.");
                    break;
            }
            return retVal;
        }

        #endregion

        /************************************************************
         * 
         *             EVENT DATA ACTIONS AND METHODS
         * 
        *************************************************************/
        #region Event functions

        public static Dictionary<string, AbstractChapter> GetEventChapterList(object father)
        {
            // Mirrors GetPlanetChapterList but builds every entry under the root as an
            // EventChapter with event levels. Each chapter needs both "coreMemories" and
            // "levelsSets".
            var chaptersDict = new Dictionary<string, AbstractChapter>();
            Dictionary<string, object> chaptersBase = GetBase(father);
            foreach (KeyValuePair<string, object> chapter in chaptersBase)
            {
                EventChapter newChapter = GetEventChapter(chapter.Value as Dictionary<string, object>);
                FillEventLevels(chapter, newChapter);
                FillEventLevelsSets(chapter, newChapter);
                chaptersDict.Add(chapter.Key, newChapter);
            }

            return chaptersDict;
        }

        /// <summary>
        /// Same rules as FillPlanetLevels: the key must exist, JSON order is kept, and any other
        /// value type leaves the list empty.
        /// </summary>
        private static void FillEventLevels(KeyValuePair<string, object> chapterDict, EventChapter chapter)
        {
            if (((Dictionary<string, object>)chapterDict.Value)["coreMemories"].GetType() == typeof(Dictionary<string, object>[]))
            {
                foreach (Dictionary<string, object> level in (Dictionary<string, object>[])(((Dictionary<string, object>)chapterDict.Value)["coreMemories"]))
                {
                    chapter.coreMemories.Add(DeserializeEventLevel(level));
                }
            }
        }

        /// <summary>
        /// Same rules as FillPlanetLevelsSets, with each level built as an EventLevel.
        /// </summary>
        private static void FillEventLevelsSets(KeyValuePair<string, object> chapterDict, EventChapter chapter)
        {
            if (((Dictionary<string, object>)chapterDict.Value)["levelsSets"].GetType() == typeof(Dictionary<string, object>))
            {
                foreach (KeyValuePair<string, object> levelSet in (Dictionary<string, object>)(((Dictionary<string, object>)chapterDict.Value)["levelsSets"]))
                {
                    var levelName = levelSet.Key;
                    var levelList = new List<AbstractLevel>();
                    foreach (Dictionary<string, object> level in (Dictionary<string, object>[])levelSet.Value)
                    {
                        levelList.Add(DeserializeEventLevel(level));
                    }
                    chapter.levelsSets.Add(levelName, levelList);
                }
            }
        }

        /// <summary>
        /// Same lookup as GetPlanetLevel: null set means coreMemories, otherwise an exact key in
        /// levelsSets. The result is null when the set or index is not found.
        /// </summary>
        public static EventLevel GetEventLevel(object father, string chapter, int index, string levelsSet = null)
        {
            if (levelsSet == null)
            {
                if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
                {
                    var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                    return DeserializeEventLevel(levelDict);
                }
            }
            else
            {
                var levelSetDict = (Dictionary<string, object>)GetChapter(father, chapter)["levelsSets"];
                foreach (KeyValuePair<string, object> kvp in levelSetDict)
                {
                    if (kvp.Key == levelsSet && index < ((Dictionary<string, object>[])kvp.Value).Length)
                    {
                        var levelDict = ((Dictionary<string, object>[])kvp.Value)[index];
                        return DeserializeEventLevel(levelDict);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Merges the event tree's chapters into `father` in place. New names are added and
        /// same-named chapters are replaced by the event's dictionaries themselves, so both trees
        /// then share those objects. Later queries on `father` see the merged chapters. Both roots
        /// must have a "chapter" dictionary.
        /// </summary>
        public static void AddEventToFather(object father, object eventChapter)
        {
            Dictionary<string, object> chaptersBase = GetBase(father);
            Dictionary<string, object> chaptersBase2 = GetBase(eventChapter);
            foreach (KeyValuePair<string, object> chapter in chaptersBase2)
            {
                if (!chaptersBase.ContainsKey(chapter.Key))
                {
                    chaptersBase.Add(chapter.Key, chapter.Value);
                }
                else
                {
                    chaptersBase[chapter.Key] = chapter.Value;
                }
            }
        }

        /// <summary>
        /// Returns only the event chapter's header fields from the raw tree; no levels are filled.
        /// An unknown name throws from GetChapter.
        /// </summary>
        public static EventChapter GetEventInfo(object father, string chapter)
        {
            var chapterDict = GetChapter(father, chapter);
            var chapterObject = GetEventChapter(chapterDict);
            return chapterObject;
        }

        /// <summary>
        /// Missing keys give these defaults: variation 1, droid 1, maxTimesCompletable 1,
        /// hoursToNextShowInfo 24, zero-length teaser and pass times, zero costs and empty strings.
        /// </summary>
        private static EventChapter GetEventChapter(Dictionary<string, object> chapterDict)
        {
            var chapter = new EventChapter();

            chapter.activeLevelsSet = StarWarsUtils.TryGetValue<string>(chapterDict, "activeLevelsSet", string.Empty);

            chapter.variation = StarWarsUtils.TryGetValue<int>(chapterDict, "variation", 1);
            chapter.startTeaser = StarWarsUtils.TryGetValue<TimeSpan>(chapterDict, "startTeaser", new TimeSpan(0, 0, 0, 0));
            chapter.eventPass = StarWarsUtils.TryGetValue<bool>(chapterDict, "eventPass", false);
            chapter.passTime = StarWarsUtils.TryGetValue<TimeSpan>(chapterDict, "passTime", new TimeSpan(0, 0, 0, 0));
            chapter.passKeysCost = StarWarsUtils.TryGetValue<int>(chapterDict, "passKeysCost", 0);
            chapter.passGemsCost = StarWarsUtils.TryGetValue<int>(chapterDict, "passGemsCost", 0);
            chapter.maxTimesCompletable = StarWarsUtils.TryGetValue<int>(chapterDict, "maxTimesCompletable", 1);
            chapter.droid = StarWarsUtils.TryGetValue<int>(chapterDict, "droid", 1);
            chapter.musicKey = StarWarsUtils.TryGetValue<string>(chapterDict, "musicKey", string.Empty);
            chapter.bundles = new List<string>();
            // Only a string[] value is copied; an absent key or any other value type leaves an
            // empty list. The same rule holds for the two sound lists below.
            if (chapterDict.ContainsKey("bundles") && chapterDict["bundles"] is string[])
            {
                foreach (string bundle in chapterDict["bundles"] as string[])
                {
                    chapter.bundles.Add(bundle);
                }
            }

            // SFX MAP:
            chapter.sfxMap = new List<string>();
            if (chapterDict.ContainsKey("sfxMap") && chapterDict["sfxMap"] is string[])
            {
                foreach (string sfx in chapterDict["sfxMap"] as string[])
                {
                    chapter.sfxMap.Add(sfx);
                }
            }

            // SFX GAME:
            chapter.sfxGame = new List<string>();
            if (chapterDict.ContainsKey("sfxGame") && chapterDict["sfxGame"] is string[])
            {
                foreach (string sfx in chapterDict["sfxGame"] as string[])
                {
                    chapter.sfxGame.Add(sfx);
                }
            }

            // Each entry is one date window paired with a level range, a variation and a levels
            // set name. Without a "dateTimeInterval" key, the new DateTimeInterval is stored as
            // created. With the key but no date inside, that date becomes DateTime.UtcNow at parse
            // time, so a window missing both dates is nearly zero length.
            if (chapterDict.ContainsKey("dateAndLevels") && chapterDict["dateAndLevels"] is Dictionary<string, object>[])
            {
                DateTimeLevelInterval aux;
                DateTimeInterval auxDT;
                foreach (Dictionary<string, object> line in chapterDict["dateAndLevels"] as Dictionary<string, object>[])
                {
                    aux = new DateTimeLevelInterval();
                    auxDT = new DateTimeInterval();
                    aux.startLevel = StarWarsUtils.TryGetValue<int>(line, "startLevel", 0);
                    aux.endLevel = StarWarsUtils.TryGetValue<int>(line, "endLevel", 0);
                    aux.variation = StarWarsUtils.TryGetValue<int>(line, "variation", 0);
                    aux.levelsSet = StarWarsUtils.TryGetValue<string>(line, "levelsSet", string.Empty);
                    if (line.ContainsKey("dateTimeInterval"))
                    {
                        Dictionary<string, object> dateTimeIntervalDict = line["dateTimeInterval"] as Dictionary<string, object>;
                        auxDT.startDateTime = StarWarsUtils.TryGetValue<DateTime>(dateTimeIntervalDict, "startDateTime", DateTime.UtcNow);
                        auxDT.endDateTime = StarWarsUtils.TryGetValue<DateTime>(dateTimeIntervalDict, "endDateTime", DateTime.UtcNow);
                    }
                    aux.dateTimeInterval = auxDT;
        
                    chapter.dateAndLevels.Add(aux);
                }
            }
            
            chapter.minBootsToShowInfo = StarWarsUtils.TryGetValue<int>(chapterDict, "minBootsToShowInfo", 0);
            chapter.hoursToNextShowInfo = StarWarsUtils.TryGetValue<int>(chapterDict, "hoursToNextShowInfo", 24);

            // Each element list is filled only from an array of dictionaries. The teaser and full
            // lists are read from separate keys and built by GetElement, which parses the
            // "element" name into the matching enum.
            if (chapterDict.ContainsKey("droidBayTeaserElements") && chapterDict["droidBayTeaserElements"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> line in chapterDict["droidBayTeaserElements"] as Dictionary<string, object>[])
                {
                    chapter.droidBayTeaserElements.Add(GetElement<DroidBayElement>(line));
                }
            }
            if (chapterDict.ContainsKey("mapTeaserElements") && chapterDict["mapTeaserElements"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> line in chapterDict["mapTeaserElements"] as Dictionary<string, object>[])
                {
                    chapter.mapTeaserElements.Add(GetElement<MapElement>(line));
                }
            }
            if (chapterDict.ContainsKey("droidBayElements") && chapterDict["droidBayElements"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> line in chapterDict["droidBayElements"] as Dictionary<string, object>[])
                {
                    chapter.droidBayElements.Add(GetElement<DroidBayElement>(line));
                }
            }
            if (chapterDict.ContainsKey("mapElements") && chapterDict["mapElements"] is Dictionary<string, object>[])
            {
                foreach (Dictionary<string, object> line in chapterDict["mapElements"] as Dictionary<string, object>[])
                {
                    chapter.mapElements.Add(GetElement<MapElement>(line));
                }
            }

            // ALBUM MAP VISUALIZATION:
            chapter.albumPlayButtonPlanetName = StarWarsUtils.TryGetValue<string>(chapterDict, "albumPlayButtonPlanetName", string.Empty);
            // Missing keys give an empty planet name and a minimum level of 0.
            chapter.albumPlayButtonMinLevel = StarWarsUtils.TryGetValue<int>(chapterDict, "albumPlayButtonMinLevel", 0);

            // CORE MEMORIES TIER COMPLETION REWARDS:
            chapter.rewards = DeserializeRewards(chapterDict);
            // INFINITE REWARD:
            if (chapterDict.ContainsKey("infiniteReward") && chapterDict["infiniteReward"] is Dictionary<string, object>[])
            {
                // Every infinite reward entry goes through GetReward, so an empty entry becomes
                // one gem. A missing key leaves the list empty.
                foreach (Dictionary<string, object> reward in chapterDict["infiniteReward"] as Dictionary<string, object>[])
                {
                    chapter.infiniteReward.Add(GetReward(reward));
                }
            }

            return chapter;
        }

        /// <summary>
        /// T picks the subclass: DroidBayElement for that type, MapElement for any other T.
        /// Enum.Parse is case-sensitive and throws ArgumentException for an unknown name, including
        /// the empty default when "element" is missing. Convert.ChangeType returns the object only
        /// because its runtime type equals T exactly; any other T throws InvalidCastException.
        /// </summary>
        private static T GetElement<T>(Dictionary<string, object> elementDict)
        {
            AbstractPromotionElement element;
            string elementStr = StarWarsUtils.TryGetValue<string>(elementDict, "element", string.Empty);
            if(typeof(T) == typeof(DroidBayElement))
            {
                element = new DroidBayElement();
                ((DroidBayElement)element).element = (PromotionsController.DroidBayElementsType)Enum.Parse(typeof(PromotionsController.DroidBayElementsType), elementStr);
            }
            else
            {
                element = new MapElement();
                ((MapElement)element).element = (PromotionsController.MapElementsType)Enum.Parse(typeof(PromotionsController.MapElementsType), elementStr);

            }
            element.prefab = StarWarsUtils.TryGetValue<string>(elementDict, "prefab", string.Empty);
            element.hasLevelActivation = StarWarsUtils.TryGetValue<bool>(elementDict, "hasLevelActivation", false);
            element.map = StarWarsUtils.TryGetValue<string>(elementDict, "map", string.Empty);
            element.levelNumber = StarWarsUtils.TryGetValue<int>(elementDict, "levelNumber", 0);
            return (T)Convert.ChangeType(element, typeof(T));
        }

        /// <summary>
        /// Shared fields plus rewards and the checkpoint flag. Unlike planet levels, no move
        /// offsets are substituted, so unset offsets stay -999, and rewards get no currency
        /// defaults.
        /// </summary>
        private static EventLevel DeserializeEventLevel(Dictionary<string, object> dictionary)
        {
            var level = new EventLevel();
            DeserializeAbstractLevel(dictionary, level);
            level.rewards = DeserializeRewards(dictionary);
            level.isCheckpoint = StarWarsUtils.TryGetValue<bool>(dictionary, "isCheckpoint", false);
            return level;
        }

        /// <summary>
        /// Reads the raw isCheckpoint flag of a core level; a missing key and an index past the end
        /// both give false.
        /// </summary>
        public static bool IsEventLevelCheckPoint(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return StarWarsUtils.TryGetValue<bool>(levelDict, "isCheckpoint", false);
            }

            return false;
        }

        /// <summary>
        /// Returns null when the index is past the end, and an empty list when the level has no
        /// "rewards" key of the expected type.
        /// </summary>
        public static List<List<Reward>> GetEventLevelRewards(object father, string chapter, int index)
        {
            if (index < ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"]).Length)
            {
                var levelDict = ((Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])[index];
                return DeserializeRewards(levelDict);
            }
            return null;
        }

        /// <summary>
        /// Accepts only an exact Dictionary&lt;string, object&gt;[][] value: the outer array is one
        /// list per reward level, the inner arrays are the rewards. For example,
        /// [[{"name":"Gems","quantity":5}], []] gives two lists, the first holding 5 gems and the
        /// second empty. Any other value gives an empty outer list.
        /// </summary>
        private static List<List<Reward>> DeserializeRewards(Dictionary<string, object> chapterDict)
        {
            List<List<Reward>> rewards = new List<List<Reward>>();
            List<Reward> aux = null;
            if (chapterDict.ContainsKey("rewards") && chapterDict["rewards"] is Dictionary<string, object>[][])
            {
                foreach (Dictionary<string, object>[] rewardLevel in chapterDict["rewards"] as Dictionary<string, object>[][])
                {
                    aux = new List<Reward>();
                    // do the magic on the current reward level
                    foreach (Dictionary<string, object> reward in rewardLevel)
                    {
                        aux.Add(GetReward(reward));
                    }
                    rewards.Add(aux);
                }
            }

            return rewards;
        }

        #endregion
    }
}
