/*
 * Plain data for the character progress popup: mission, character and chapter identifiers, level
 * and XP values, level-up and last-level flags, the model's bundle and prefab name, and mission
 * rewards.
 */
namespace ObnoNex.UI.PopUps
{
	using System.Collections.Generic;
    using Core.Json.Missions;
    using UnityEngine;

    public class CharacterProgressPopupInfo
    {
        public string missionId;
        public int characterLevel;
        public string characterBio;
        public int currentXP;
        public int rewardXP;
        public int targetXP;
        public int nextTargetXP;
        public bool isLastLevel;
        public string characterName;
        public string characterKey;
        public string chapterName;
        public bool levelUp;
        public string characterPrefabBundle;
        public string characterPrefabName;
        public List<MissionReward> rewards;

   }
}
