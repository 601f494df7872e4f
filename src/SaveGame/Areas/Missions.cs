/*
 * Wraps the missions section of a save slot. The constructor parses character and mission records
 * from dictionaries into the slot, and the get/add methods then read and extend those same lists.
 * All state lives on the shared SWSlot, so every holder of that slot sees changes. Adds skip any
 * record whose id is already stored.
 */
using Core.Json.Missions;
using SaveGame.Slots;
using System.Collections.Generic;
using System.Linq;

namespace SaveGame.Areas {
    public class Missions {

        private SaveGame.Slots.SWSlot slot;

        /// <summary>
        /// A null jsonDict leaves the slot untouched. Otherwise the "missions" key must exist,
        /// because the indexer throws on a missing key; a non-dictionary value becomes null and is
        /// ignored.
        /// </summary>
        public Missions(SWSlot slot, Dictionary<string, object> jsonDict) {
            this.slot = slot;
            if (jsonDict == null)
                return;
            Deserialize(jsonDict["missions"] as Dictionary<string, object>);
        }

        private void Deserialize(Dictionary<string, object> missions) {
            if (missions == null)
                return;
            // A section is replaced only when its key holds a dictionary array; otherwise the slot
            // keeps its current list.
            if (missions.ContainsKey("characters") && missions["characters"] is Dictionary<string, object>[]) {
                var charactersArray = missions["characters"] as Dictionary<string, object>[];
                if (charactersArray != null) {
                    this.slot.missions.characters = this.DeserializeCharactersList(charactersArray);
                }
            }
            if (missions.ContainsKey("missions") && missions["missions"] is Dictionary<string, object>[]) {
                var missionsDictArray = missions["missions"] as Dictionary<string, object>[];
                if (missionsDictArray != null) {
                    this.slot.missions.missions = this.DeserializeMissionsList(missionsDictArray);
                }
            }
        }

        /// <summary>
        /// Returns null for a null array, otherwise one record per element in input order, without
        /// filtering duplicate ids.
        /// </summary>
        private List<CharacterMissionSaveGame> DeserializeCharactersList(Dictionary<string, object>[] charactersDictArray) {
            List<CharacterMissionSaveGame> charactersList = null;
            if (charactersDictArray != null) {
                charactersList = new List<CharacterMissionSaveGame>();
                foreach (Dictionary<string, object> charaterDict in charactersDictArray) {
                    var character = new CharacterMissionSaveGame(charaterDict);
                    charactersList.Add(character);
                }
            }
            return charactersList;
        }

        private List<AbstractMissionSaveGame> DeserializeMissionsList(Dictionary<string, object>[] missionsDictArray) {
            List<AbstractMissionSaveGame> missionsList = null;
            if (missionsDictArray != null) {
                missionsList = new List<AbstractMissionSaveGame>();
                AbstractMissionSaveGame mission = null;
                Dictionary<string, object> missionDict;
                for (int x = 0; x < missionsDictArray.Length; x++) {
                    missionDict = missionsDictArray[x];
                    // Entries for which CreateInstance returns null are skipped, so three
                    // dictionaries with one null result give two missions.
                    mission = AbstractMissionSaveGame.CreateInstance(missionDict);
                    if (mission == null)
                        continue;
                    missionsList.Add(mission);
                }
            }
            return missionsList;
        }

        public CharacterMissionSaveGame GetCharacter(string characterId) {
            if (slot == null || slot.missions == null || slot.missions.characters == null)
                return null;
            // With duplicate ids the first in list order wins; an unknown id gives null.
            var character = this.slot.missions.characters.Where((data) => data.id == characterId).FirstOrDefault();
            return character;
        }

        /// <summary>
        /// Needs slot and slot.missions to be non-null: GetCharacter tolerates them being null, but
        /// the lines after it dereference slot.missions.
        /// </summary>
        public void AddCharacter(CharacterMissionSaveGame character) {
            var found = GetCharacter(character.id);
            if (found != null)
                return;
            if (this.slot.missions.characters == null) {
                this.slot.missions.characters = new List<CharacterMissionSaveGame>();
            }
            this.slot.missions.characters.Add(character);
        }

        public AbstractMissionSaveGame GetMission(string missionId) {
            if (slot == null || slot.missions == null || slot.missions.missions == null)
                return null;
            var mission = this.slot.missions.missions.Where((data) => data.id == missionId).FirstOrDefault();
            return mission;
        }

        /// <summary>
        /// A mission whose id is already present is dropped without replacing the stored one; the
        /// list is created on first add.
        /// </summary>
        public void AddMission(AbstractMissionSaveGame mission) {
            var found = GetMission(mission.id);
            if (found != null)
                return;
            if (this.slot.missions.missions == null) {
                this.slot.missions.missions = new List<AbstractMissionSaveGame>();
            }
            this.slot.missions.missions.Add(mission);
        }

    }

}
