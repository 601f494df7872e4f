/*
 * Describes characters and missions as [Serializable] data and resolves a character's actionType
 * string to a serializer Type. Constructing CharactersJson scans the assembly of
 * AbstractCharacterSerializer for its subclasses. It fills the static charactersAssembly map,
 * shared by all instances, from simple class name to assembly-qualified name. GetCharacterType
 * finds a CharacterInfo by name and loads the Type for its actionType through that map, which the
 * constructor has already filled. Mission and chapter getters turn stored localization keys into
 * text through the shared singleton's localization.Get, and return null when the key is null or
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Json.Levels.CharactersSerializer;
using System.Reflection;


namespace Core.Json{
	[Serializable]
    public class CharactersJson
    {
        public List<CharacterInfo> charactersInLevels;
		[UnityEngine.Space(5)] public List<CharactersInMap> charactersInMap;

		/// <summary>
		/// Static, so one map serves every instance and is rebuilt by whichever constructor finds
		/// it missing or out of step; values are assembly-qualified names that Type.GetType can
		/// load.
		/// </summary>
		public static Dictionary<string, string> charactersAssembly;
        
        private Type type = typeof(AbstractCharacterSerializer);

        /// <summary>
        /// Every new instance re-runs the reflection scan below, but the shared map is replaced
        /// only when the size check fails.
        /// </summary>
        public CharactersJson()
        {            
            // IsSubclassOf matches direct and indirect subclasses but not
            // AbstractCharacterSerializer itself; GetTypes is called on every construction even
            // when the map is kept.
            Type[] typeList = Assembly.GetAssembly(type).GetTypes().Where(t => t.IsSubclassOf(type)).ToArray();

            // Rebuilds when the map is null, empty or a different size from the subclass list; if
            // there are no subclasses at all, Count stays 0 and an empty map is rebuilt on every
            // construction.
            if (charactersAssembly == null || charactersAssembly.Count == 0 || charactersAssembly.Count != typeList.Length)
            {                
                charactersAssembly = new Dictionary<string, string>();
                for (int i = 0; i < typeList.Length; i++)
                {
                    // Only the simple Name is the key, so two subclasses with the same name in
                    // different namespaces make Dictionary.Add throw ArgumentException.
                    charactersAssembly.Add(typeList[i].Name, typeList[i].AssemblyQualifiedName);
                }
            }
        }
        /// <summary>
        /// Returns names in list order, duplicates included; a null charactersInLevels makes the
        /// foreach throw NullReferenceException.
        /// </summary>
        public string[] GetCharactersName()
        {
            List<string> temp = new List<string>();
            foreach (CharacterInfo item in this.charactersInLevels)
            {
                temp.Add(item.name);
            }
            return temp.ToArray();
        }

        /// <summary>
        /// The first entry whose name matches decides the result. Its actionType must be a key in
        /// charactersAssembly or the indexer throws KeyNotFoundException. Type.GetType returns null
        /// if the stored name cannot be loaded. Example: an actionType equal to a subclass's simple
        /// name maps to that class's assembly-qualified name, which GetType loads.
        /// </summary>
        public Type GetCharacterType(string name)
        {
			for (int i = 0; i < this.charactersInLevels.Count; i++)
			{				
				if (this.charactersInLevels[i].name == name)
                {
                    return Type.GetType(charactersAssembly[this.charactersInLevels[i].actionType]);                    
                }
            }

			// With no matching name, including an empty list, the result is this fallback type
			// rather than null.
			return typeof(CharacterCollectSerializer);
        }

        public CharacterInfo GetCharacterInfo(string name)
        {
			for (int i = 0; i < this.charactersInLevels.Count; i++)
			{				
				if (this.charactersInLevels[i].name == name)
                {                    
					return this.charactersInLevels[i];                    
                }
            }

            // Null means no entry has that name, so callers must check before using the result.
            return null;
        }

    }

	[Serializable]
	public class CharacterInfo
	{
		public string name;
		[CharacterSerializer] public string actionType;
		[UnityEngine.Space(5)] public bool isInmortal;
		public bool needSelectTarget;
		public bool needMoveAroundCharacters;
		public bool needExpandBoard;
		public bool needThrowGraphicAtCharacter;
	}	

	[Serializable]
	public class CharactersInMap
	{
		public string name;
		public string description;
		public string planet;
		public string icon;
		public List<CharactersInMapLevel> levels;
		[UnityEngine.HideInInspector]
		public FamilyRewards family = FamilyRewards.Character;
	}

	[Serializable]
	public class CharactersInMapLevel
	{
		public int totalXP;
		public List<int> missions;
		[PossibleRewards] public List<string> rewards;
	}

	[Serializable]
	public class CharactersMissions
	{
		public int totalXP;
		public List<int> missions;
		[PossibleRewards] public List<string> rewards;
	}

	[Serializable]
	public class ChapterMissions
	{
		public string chapterName;
		public List<LevelMissions> levelMissions;
		public string textForActivate;
		public int levelNumberToActivate = -1;

		/// <summary>
		/// A null or empty key returns null without calling localization; otherwise the localized
		/// text for textForActivate is returned.
		/// </summary>
		public string GetTextForActivate()
		{
			if (String.IsNullOrEmpty(this.textForActivate))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(
				this.textForActivate);
		}
	}

	[Serializable]
	public class LevelMissions
	{
		public List<ProgressMission> progressMissions;
		public List<ExpertMission> expertMissions;
		public List<CollectTileMission> collectTileMissions;
		public int targetXP;
		public List<MissionReward> rewards;
	}

	[Serializable]
	public class Mission
	{
		public string id;
		public string description;
		public int activationLevelNumber;
		public string activationText;
		public string c3poActivationText;
		public string activationAudioVO;
		public string c3poActivationAudioVO;
		public int rewardXp;
		public List<MissionReward> rewards;

		public string GetDescription()
		{
			return String.IsNullOrEmpty(this.description) ? null : ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.description);
		}

		/// <summary>
		/// Splits the key list on ';', localizes each piece in order and appends "\n" after every
		/// piece, the last one included. Example: "a;b" gives Get("a") + "\n" + Get("b") + "\n". A
		/// trailing ';' yields an empty piece that is still passed to Get and still adds a newline.
		/// </summary>
		public string GetActivationText()
		{
			if (String.IsNullOrEmpty(this.activationText))
			{
				return null;
			}

			string res = string.Empty;
			string[] keys = this.activationText.Split(';');

			for (int i = 0; i < keys.Length; i++)
			{
				res += ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(keys[i]) + "\n";
			}

			return res;
		}

		public string GetC3POActivationText()
		{
			if (String.IsNullOrEmpty(this.c3poActivationText))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.c3poActivationText);
		}
	}

	[Serializable]
	public class ProgressMission : Mission
	{
		public int targetLevelNumber;
	}

	[Serializable]
	public class ExpertMission : Mission
	{
		/// <summary>
		/// A list of level numbers, where ProgressMission holds a single targetLevelNumber.
		/// </summary>
		public List<int> targetLevelNumbers;
	}

	[Serializable]
	public class CollectTileMission : Mission
	{
		public List<int> targetLevelNumbers;
		public List<CollectTileConfig> tileTypesToCollect;
	}

	[Serializable]
	public class MissionReward
	{
		[PossibleRewards] public string name;
		public int quantity;
		public FamilyRewards family;
	}

	[Serializable]
	public class CollectTileConfig
	{
		[TileType] public int tileType;
		[Colors] public int color;
		public int count;
		public string icon;
	}
}
