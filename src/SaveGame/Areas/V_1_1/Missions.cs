/*
 * Reads and updates mission progress stored in slot.missions. This covers per-character records
 * (per-chapter XP, shown dialogues, album and droid-bay flags), lists of collected and processed
 * mission ids, per-mission button animation progress and per-mission collected tile counts. The
 * constructor replaces slot.missions wholesale from the "missions" JSON section. Writers go
 * through get-or-create helpers that look records up and append new ones when absent, while
 * readers return null, 0 or false for missing records. Most getters hand back the stored lists
 * themselves, so callers that edit them change the save directly.
 */
namespace SaveGame.Areas.V_1_1 {
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using JsonFx.Json;

  using SaveGame.Slots.V_1_1;

  using ObnoNex.Utils;

  public class Missions {
    private SWSlot_V_1_1 slot;

    public Missions(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict) {
      this.slot = slot;

      if (jsonDict == null) {
        return;
      }

      // A null or non-dictionary "missions" value leaves slot.missions as it was.
      Deserialize(jsonDict["missions"] as Dictionary<string, object>);
    }

    void Deserialize(Dictionary<string, object> missions) {
      if (missions == null) {
        return;
      }
      // The dictionary is turned back into JSON text and read as a typed MissionsSlot, letting
      // JsonFx map fields by name. The result replaces the whole missions object rather than
      // merging into it.
      var json = JsonWriter.Serialize(missions);
      slot.missions = JsonReader.Deserialize<MissionsSlot>(json);
    }

    // MODIFY CHAPTER MISSIONS
    public void SaveFinishedMissionLevel(string chapterName, string characterName, int rewardXP) {
      // Each call appends one XP entry, even for a level already saved, so two calls with 100
      // count as two finished missions and 200 XP in the getters below. The character and chapter
      // records are created if missing.
      var characterCharacter = GetOrCreateCharacterChapterMission(chapterName, characterName);
      if (characterCharacter == null) {
        return;
      }

      characterCharacter.levelsAchievedXP.Add(rewardXP);
    }

    /// <summary>
    /// Appends the id without a duplicate check, creating the character and chapter records if
    /// needed.
    /// </summary>
    public void SaveDialogueShown(string chapterName, string characterName, string missionId) {
      var characterCharacter = GetOrCreateCharacterChapterMission(chapterName, characterName);
      if (characterCharacter == null) {
        return;
      }

      characterCharacter.dialoguesShownId.Add(missionId);
    }

    // READ CHAPTER MISSIONS
    public List<int> GetCharacterLevelsAchievedXP(string chapterName, string characterName) {
      // Returns the stored list itself, or null when the slot, missions, character or chapter is
      // missing.
      if (this.slot == null || this.slot.missions == null) {
        return null;
      }

      CharacterChapterMissionSlot characterCharacter = this.GetCharacterChapterMission(chapterName, characterName);
      if (characterCharacter == null) {
        return null;
      }

      return characterCharacter.levelsAchievedXP; // todos los que lleva
    }

    /// <summary>
    /// Sums the saved entries: [100, 250, 50] gives 400, and no record gives 0.
    /// </summary>
    public int GetCharacterCurrentAchievedXP(string chapterName, string characterName) {
      List<int> levelsAchievedXP = this.GetCharacterLevelsAchievedXP(chapterName, characterName);

      if (levelsAchievedXP == null) {
        return 0;
      }

      int sumXPAchieved = 0;
      for (int i = 0; i < levelsAchievedXP.Count; i++) {
        sumXPAchieved += levelsAchievedXP[i];
      }

      return sumXPAchieved;
    }

    public List<string> GetCharacterDialoguesShownIds(string chapterName, string characterName) {
      if (slot == null || slot.missions == null) {
        return null;
      }

      var characterCharacter = GetCharacterChapterMission(chapterName, characterName);
      if (characterCharacter == null) {
        return null;
      }

      return characterCharacter.dialoguesShownId; // todos los que lleva
    }

    /// <summary>
    /// Equals the number of SaveFinishedMissionLevel calls for this character and chapter.
    /// </summary>
    public int GetCharacterFinishedMissionsCount(string chapterName, string characterName) {
      List<int> achievedLevels = this.GetCharacterLevelsAchievedXP(chapterName, characterName);
      if (achievedLevels == null) {
        return 0;
      } else {
        return achievedLevels.Count;
      }
    }

    /// <summary>
    /// The character is found case-insensitively, but the chapter name is checked with
    /// List.Contains, which is case-sensitive: after activating "Jakku", asking for "jakku" returns
    /// false.
    /// </summary>
    public bool IsActiveCharacterMissions(string chapterName, string characterName) {
      var characterMission = GetCharacterMission(characterName);
      if (characterMission == null) {
        return false;
      }

      List<string> activeChapters = characterMission.activeChapters;
      if (activeChapters == null) {
        return false;
      } else {
        return activeChapters.Contains(chapterName);
      }
    }

    /// <summary>
    /// Creates the character record if needed and appends the chapter without checking for
    /// duplicates.
    /// </summary>
    public void ActivateCharacterMissions(string chapterName, string characterName) {
      var characterMission = GetOrCreateCharacterMission(characterName);
      if (characterMission == null) {
        return;
      }

      characterMission.activeChapters.Add(chapterName);
    }

    /// <summary>
    /// This and the next two getters return the stored id lists, or null without a slot or missions
    /// object. The Save methods below create a list on first use and add each id at most once.
    /// </summary>
    public List<string> GetCollectedMissionIds() {
      if (slot == null || slot.missions == null) {
        return null;
      }

      return slot.missions.collectedMissionIds;
    }

    public List<string> GetProcessedActiveMissionIds() {
      if (slot == null || slot.missions == null) {
        return null;
      }

      return slot.missions.processedActiveMissionIds;
    }

    public List<string> GetProcessedCompletedMissionIds() {
      if (slot == null || slot.missions == null) {
        return null;
      }

      return slot.missions.processedCompletedMissionIds;
    }

    public bool IsMissionCollected(string missionId) {
      List<string> collectedMissionIds = this.GetCollectedMissionIds();

      if (collectedMissionIds == null) {
        return false;
      }

      return collectedMissionIds.Contains(missionId);
    }

    public bool IsProcessedActiveMission(string missionId) {
      List<string> processedActiveMissionIds = this.GetProcessedActiveMissionIds();

      if (processedActiveMissionIds == null) {
        return false;
      }

      return processedActiveMissionIds.Contains(missionId);
    }

    public bool IsProcessedCompletedMission(string missionId) {
      List<string> processedCompletedMissionIds = this.GetProcessedCompletedMissionIds();

      if (processedCompletedMissionIds == null) {
        return false;
      }

      return processedCompletedMissionIds.Contains(missionId);
    }

    public void SaveCollectedMissionId(string missionId) {
      if (slot == null || slot.missions == null) {
        return;
      }

      if (!this.IsMissionCollected(missionId)) {
        if (slot.missions.collectedMissionIds == null) {
          slot.missions.collectedMissionIds = new List<string>();
        }

        slot.missions.collectedMissionIds.Add(missionId);
      }
    }

    public void SaveProcessedActiveMissionId(String missionId) {
      if (slot == null || slot.missions == null) {
        return;
      }

      if (!this.IsProcessedActiveMission(missionId)) {
        if (slot.missions.processedActiveMissionIds == null) {
          slot.missions.processedActiveMissionIds = new List<string>();
        }

        slot.missions.processedActiveMissionIds.Add(missionId);
      }
    }

    public void SaveProcessedCompletedMissionId(String missionId) {
      if (slot == null || slot.missions == null) {
        return;
      }

      if (!this.IsProcessedCompletedMission(missionId)) {
        if (slot.missions.processedCompletedMissionIds == null) {
          slot.missions.processedCompletedMissionIds = new List<string>();
        }

        slot.missions.processedCompletedMissionIds.Add(missionId);
      }
    }

    public List<CharacterMissionAnimationProgress> GetAnimatedButtonMissionProgress() {
      if (this.slot == null || this.slot.missions == null) {
        return null;
      }

      return this.slot.missions.characterMissionsAnimationProgress;
    }

    /// <summary>
    /// True only once a record for the id (matched ordinally) has progress of at least 1.0: 0.99
    /// gives false and 1.0 gives true.
    /// </summary>
    public bool IsMissionButtonCompletlyAnimated(String missionId) {
      List<CharacterMissionAnimationProgress> animatedButtonsProgress = this.GetAnimatedButtonMissionProgress();
      if (animatedButtonsProgress == null) {
        return false;
      }
      foreach (CharacterMissionAnimationProgress animatedButtonProgress in animatedButtonsProgress) {
        if (String.Equals(animatedButtonProgress.animatedButtonMissionId, missionId) &&
            animatedButtonProgress.actualPercentageProgress >= 1.0f) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// GetOrCreate returns either the stored record or a new one not yet in the list. The progress
    /// is set on whichever it is, and the Exist check appends only the new one, so repeated calls
    /// update a single record.
    /// </summary>
    public void SaveAnimatedButtonMissionId(string missionId, float progress) {
      if (slot == null || slot.missions == null) {
        return;
      }
      // The progress list is created before the lookup below, which needs it.
      if (slot.missions.characterMissionsAnimationProgress == null) {
        slot.missions.characterMissionsAnimationProgress = new List<CharacterMissionAnimationProgress>();
      }
      CharacterMissionAnimationProgress characterMissionAnimation = this.GetOrCreateCharacterMissionAnimationProgress(missionId);
      characterMissionAnimation.actualPercentageProgress = progress;
      if (!this.ExistCharacterMissionAnimationProgress(missionId)) {
        slot.missions.characterMissionsAnimationProgress.Add(characterMissionAnimation);
      }
    }

    /// <summary>
    /// Same pattern as above; a record created here starts at progress 0.0 with the appear flag
    /// set.
    /// </summary>
    public void SavePlayerAppearAnimatioForMissionId(string missionId) {
      if (slot == null || slot.missions == null) {
        return;
      }
      if (slot.missions.characterMissionsAnimationProgress == null) {
        slot.missions.characterMissionsAnimationProgress = new List<CharacterMissionAnimationProgress>();
      }
      CharacterMissionAnimationProgress characterMissionAnimation = this.GetOrCreateCharacterMissionAnimationProgress(missionId);
      characterMissionAnimation.hasShownInitialAppear = true;
      if (!this.ExistCharacterMissionAnimationProgress(missionId)) {
        slot.missions.characterMissionsAnimationProgress.Add(characterMissionAnimation);
      }
    }

    /// <summary>
    /// Matches ids ordinally and case-sensitively, unlike the ToLower comparisons used for
    /// characters, chapters and tile records.
    /// </summary>
    public bool ExistCharacterMissionAnimationProgress(string id) {
      var animatedButtonsProgress = this.GetAnimatedButtonMissionProgress();
      foreach (CharacterMissionAnimationProgress animatedButtonProgress in animatedButtonsProgress) {
        if (String.Equals(animatedButtonProgress.animatedButtonMissionId, id)) {
          return true;
        }
      }
      return false;
    }

    public CharacterMissionAnimationProgress GetOrCreateCharacterMissionAnimationProgress(string id) {
      var animatedButtonsProgress = this.GetAnimatedButtonMissionProgress();
      foreach (CharacterMissionAnimationProgress animatedButtonProgress in animatedButtonsProgress) {
        if (String.Equals(animatedButtonProgress.animatedButtonMissionId, id)) {
          return animatedButtonProgress;
        }
      }
      // The new record is not stored here; callers add it themselves.
      return new CharacterMissionAnimationProgress(id, 0.0f);
    }

    // CHAPTER MISSIONS

    public bool IsCharacterUnlockedInDroidBay(string character, string chapterName) {
      // Both names are compared exactly and case-sensitively. The first matching chapter's flag is
      // returned, and false when none matches.
      for (int i = 0; i < this.slot.missions.charactersMissions.Count; i++) {
        if (this.slot.missions.charactersMissions[i].characterName == character) {
          for (int j = 0; j < this.slot.missions.charactersMissions[i].chapters.Count; j++) {
            if (this.slot.missions.charactersMissions[i].chapters[j].chapterName == chapterName) {
              return this.slot.missions.charactersMissions[i].chapters[j].wasUnlockedInDroidBay;
            }
          }
        }
      }

      return false;
    }

    // CHAPTER MISSION
    // DETAILED MISSIONS

    public List<CollectTileSlot> GetTilesCollectedForMission(string missionId) {
      // Returns the stored running totals for the mission, or null when no record exists.
      MissionCollectTile missionTileCollected = this.GetMissionTileCollected(missionId);
      if (missionTileCollected == null) {
        return null;
      }

      return missionTileCollected.tilesCollected;
    }

    public List<CollectTileSlot> GetPreviousTilesCollectedForMission(string missionId) {
      // Returns the snapshot taken at the start of the last AddTilesCollectedToMission call.
      MissionCollectTile missionTileCollected = this.GetMissionTileCollected(missionId);
      if (missionTileCollected == null) {
        return null;
      }

      return missionTileCollected.previousTilesCollected;
    }

    /// <summary>
    /// Creates the mission record if needed, copies the current totals into previousTilesCollected,
    /// then merges each incoming tile into the totals. Incoming tiles whose type and colour match
    /// no existing entry are not appended.
    /// </summary>
    public void AddTilesCollectedToMission(string missionId, List<CollectTileSlot> tilesCollectedToAdd) {
      MissionCollectTile missionTileCollected = this.GetOrCreateMissionTileCollected(missionId);
      if (missionTileCollected == null) {
        return;
      }
      List<CollectTileSlot> tilesCollected = missionTileCollected.tilesCollected;

      // first time
      if (tilesCollected == null || tilesCollected.Count == 0) {
        missionTileCollected.tilesCollected = tilesCollectedToAdd;
      }

      // save previous collected tiles
      List<CollectTileSlot> cloneTilesCollected = new List<CollectTileSlot>();
      foreach (CollectTileSlot tileCollected in tilesCollected) {
        if (tileCollected == null) {
          continue;
        }
        CollectTileSlot cloneTileCollected = new CollectTileSlot();
        cloneTileCollected.tileType = tileCollected.tileType;
        cloneTileCollected.color = tileCollected.color;
        cloneTileCollected.count = tileCollected.count;

        cloneTilesCollected.Add(cloneTileCollected);
      }

      missionTileCollected.previousTilesCollected = cloneTilesCollected;

      // save the new tiles
      for (int i = 0; i < tilesCollectedToAdd.Count; i++) {
        CollectTileSlot tileCollectedToAdd = tilesCollectedToAdd[i];
        if (tileCollectedToAdd == null) {
          continue;
        }
        this.AddTilesCollectedToTilesCollection(
          tilesCollected,
          tileCollectedToAdd.tileType,
          tileCollectedToAdd.color,
          tileCollectedToAdd.count
        );
      }
    }

    // CHAPTER MISSION

    public CharacterChapterMissionSlot GetCharacterChapterMission(string chapterName, string characterName) {
      // Null or empty names give null. Both the character and the chapter are matched
      // case-insensitively, so "Jakku" finds a record saved as "JAKKU"; null entries and unnamed
      // chapters are skipped.
      if (this.slot == null || String.IsNullOrEmpty(chapterName) || String.IsNullOrEmpty(characterName)) {
        return null;
      }

      CharacterMissionSlot characterMission = this.GetCharacterMission(characterName);
      if (characterMission == null) {
        return null;
      }

      List<CharacterChapterMissionSlot> characterChapters = characterMission.chapters; // lista de los que ha llevado de cada uno
      if (characterChapters == null) {
        return null;
      }

      // busqueda capitulo
      for (int i = 0; i < characterChapters.Count; i++) {
        CharacterChapterMissionSlot characterChapter = characterChapters[i];
        if (characterChapter == null || String.IsNullOrEmpty(characterChapter.chapterName)) {
          continue;
        }

        if (characterChapter.chapterName.ToLower() == chapterName.ToLower()) {
          return characterChapter;
        }
      }

      return null;
    }

    /// <summary>
    /// Only ever sets the flag to true. Nothing in this class clears wasUnlockedInAlbum or
    /// wasLockedInAlbum, so both can be true at once.
    /// </summary>
    public void SaveCharacterUnlockedInAlbum(string chapterName, string characterName) {
      var characterChapter = GetOrCreateCharacterChapterMission(chapterName, characterName);
      if (characterChapter == null) {
        return;
      }
      characterChapter.wasUnlockedInAlbum = true;
    }

    public void SaveCharacterLockedInAlbum(string chapterName, string characterName) {
      var characterChapter = GetOrCreateCharacterChapterMission(chapterName, characterName);
      if (characterChapter == null) {
        return;
      }
      characterChapter.wasLockedInAlbum = true;
    }

    /// <summary>
    /// Returns the first entry whose name matches ignoring case, skipping null or unnamed entries.
    /// </summary>
    private CharacterMissionSlot GetCharacterMission(string characterName) {
      if (this.slot == null || String.IsNullOrEmpty(characterName)) {
        return null;
      }

      List<CharacterMissionSlot> charactersMissions = this.slot.missions.charactersMissions;
      if (charactersMissions == null) {
        return null;
      }

      for (int i = 0; i < charactersMissions.Count; i++) {
        CharacterMissionSlot characterMission = charactersMissions[i];
        if (characterMission == null || String.IsNullOrEmpty(characterMission.characterName)) {
          continue;
        }

        if (characterMission.characterName.ToLower() == characterName.ToLower()) {
          return characterMission;
        }
      }

      return null;
    }

    /// <summary>
    /// Appends without checking for an existing name; GetOrCreateCharacterMission does that check
    /// first.
    /// </summary>
    private CharacterMissionSlot AddCharacterMission(string characterName) {
      CharacterMissionSlot characterMissionSlot = new CharacterMissionSlot();
      characterMissionSlot.characterName = characterName;
      this.slot.missions.charactersMissions.Add(characterMissionSlot);
      return characterMissionSlot;
    }

    private CharacterChapterMissionSlot AddCharacterChapterMission(string characterName, string chapterName) {
      CharacterMissionSlot characterMission = this.GetOrCreateCharacterMission(characterName);
      if (characterMission == null) {
        return null;
      }

      CharacterChapterMissionSlot characterChapterMission = new CharacterChapterMissionSlot();
      characterChapterMission.chapterName = chapterName;
      characterMission.chapters.Add(characterChapterMission);
      return characterChapterMission;
    }

    private CharacterMissionSlot GetOrCreateCharacterMission(string characterName) {
      CharacterMissionSlot characterMission = this.GetCharacterMission(characterName);
      if (characterMission == null) {
        characterMission = this.AddCharacterMission(characterName);
      }
      return characterMission;
    }

    private CharacterChapterMissionSlot GetOrCreateCharacterChapterMission(string chapterName, string characterName) {
      CharacterChapterMissionSlot characterChapterMission = this.GetCharacterChapterMission(chapterName, characterName);
      if (characterChapterMission == null) {
        // The argument order is swapped here: AddCharacterChapterMission takes the character
        // first, unlike the public methods.
        characterChapterMission = this.AddCharacterChapterMission(characterName, chapterName);
      }
      return characterChapterMission;
    }

    // COLLECTALL MISSION
    // PRIVATE FUNCTIONS

    private MissionCollectTile GetOrCreateMissionTileCollected(string missionId) {
      MissionCollectTile missionTile = GetMissionTileCollected(missionId);
      if (missionTile == null) {
        missionTile = this.AddMissionTileCollected(missionId);
      }
      return missionTile;
    }

    /// <summary>
    /// Matches missionId case-insensitively. While scanning, it replaces a null tilesCollected with
    /// an empty list on every named record it passes, including the one it returns.
    /// </summary>
    private MissionCollectTile GetMissionTileCollected(string missionId) {
      if (this.slot == null || String.IsNullOrEmpty(missionId)) {
        return null;
      }

      List<MissionCollectTile> missionsTilesCollected = this.slot.missions.missionsTilesCollected;
      if (missionsTilesCollected == null) {
        return null;
      }

      for (int i = 0; i < missionsTilesCollected.Count; i++) {
        MissionCollectTile missionTile = missionsTilesCollected[i];
        if (missionTile == null || String.IsNullOrEmpty(missionTile.missionId)) {
          continue;
        }

        if (missionTile.tilesCollected == null) {
          missionTile.tilesCollected = new List<CollectTileSlot>();
        }

        if (missionTile.missionId.ToLower() == missionId.ToLower()) {
          return missionTile;
        }
      }

      return null;
    }

    /// <summary>
    /// Appends without a duplicate check; GetOrCreateMissionTileCollected looks the id up first.
    /// </summary>
    private MissionCollectTile AddMissionTileCollected(string missionId) {
      MissionCollectTile missionCollectTile = new MissionCollectTile();
      missionCollectTile.missionId = missionId;
      this.slot.missions.missionsTilesCollected.Add(missionCollectTile);
      return missionCollectTile;
    }

    /// <summary>
    /// Adds count to the first entry with the same tile type whose colour matches, where a
    /// tileColor of 0 matches any colour. Example: with [{type 2, color 3, count 4}, {type 2, color
    /// 5, count 1}], adding (2, 5, 2) makes the second entry 3, while adding (2, 0, 2) makes the
    /// first entry 6; no match adds nothing.
    /// </summary>
    private void AddTilesCollectedToTilesCollection(
      List<CollectTileSlot> tilesCollected,
      int tileType,
      int tileColor,
      int count) {
      if (tilesCollected == null) {
        return;
      }

      for (int i = 0; i < tilesCollected.Count; i++) {
        CollectTileSlot tile = tilesCollected[i];
        if (tile == null) {
          continue;
        }
        if (tile.tileType == tileType) {
          if (tileColor == 0 || tile.color == tileColor) {
            tile.count += count;
            break;
          }
        }
      }
    }
  }
}
