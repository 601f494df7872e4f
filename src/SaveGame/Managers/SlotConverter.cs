using System;
using System.Collections.Generic;
using Core.Json.Missions;
using JsonFx.Json;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using SaveGame.Slots;
using Old = SaveGame.Slots.V_1_1;
using OldAreas = SaveGame.Areas.V_1_1;
using Oldest = SaveGame.Slots.None;
using OldestAreas = SaveGame.Areas.None;

namespace SaveGame.Managers
{
	/// <summary>
	/// Brings a save written by an older version to the current SWSlot. The version is the saved
	/// "version" text: none before 1.1, below 1.2.0 the 1.1 form, below 3.17.0 the old level
	/// numbering (see ChapterConversion).
	/// </summary>
	public static class SlotConverter
	{
		static readonly Version FIRST_CURRENT_FORM = new Version(1, 2, 0);
		static readonly Version FIRST_NEW_LEVEL_NUMBERS = new Version(SWSlot.VERSION);

		/// <summary>
		/// The saved version, 0.0.0 when there is none or it can not be read.
		/// </summary>
		public static Version GetVersion(Dictionary<string, object> json)
		{
			Version version;
			return Version.TryParse(json.TryGetValue<string>("version", string.Empty), out version) ? version : new Version(0, 0, 0);
		}

		public static bool HasCurrentForm(Dictionary<string, object> json)
		{
			return GetVersion(json) >= FIRST_CURRENT_FORM;
		}

		public static bool HasOldLevelNumbers(Dictionary<string, object> json)
		{
			return GetVersion(json) < FIRST_NEW_LEVEL_NUMBERS;
		}

		/// <summary>
		/// A save without a version (SWSlot_None) or of version 1.1 (SWSlot_V_1_1), read by the
		/// areas of its version and moved to a new SWSlot.
		/// </summary>
		public static SWSlot FromOldForm(Dictionary<string, object> json)
		{
			return json.ContainsKey("version") ? FromV_1_1(json) : FromNone(json);
		}

		static SWSlot FromV_1_1(Dictionary<string, object> json)
		{
			Old.SWSlot_V_1_1 old = new Old.SWSlot_V_1_1();
			new OldAreas.User(old, json);
			new OldAreas.Currency(old, json);
			new OldAreas.Health(old, json);
			new OldAreas.Items(old, json);
			new OldAreas.Progression(old, json);
			new OldAreas.Analytics(old, json);
			new OldAreas.Inbox(old, json);
			new OldAreas.Missions(old, json);
			new OldAreas.Store(old, json);
			new OldAreas.Tutorials(old, json);

			SWSlot slot = new SWSlot();
			slot.user.age = old.user.age;
			slot.user.isAdult = old.user.isAdult;
			slot.user.currentMap = old.user.currentMap;
			slot.user.timesBoot = old.user.timesBoot;
			slot.user.totalWins = old.user.totalWins;
			slot.currencies.softCoins = old.currencies.softCoins;
			slot.currencies.hardCoins = old.currencies.hardCoins;
			// Health, items, analytics and tutorials kept their records.
			slot.health = old.health;
			slot.items = old.items;
			slot.analytics = old.analytics;
			slot.tutorials = old.tutorials;

			// Gates with skip are gone: only the levels carry over.
			foreach (KeyValuePair<string, List<Old.ProgressionSlot>> chapter in old.progression)
			{
				List<PlanetProgressionSlot> progressions = new List<PlanetProgressionSlot>();
				foreach (Old.ProgressionSlot oldProgression in chapter.Value)
				{
					PlanetProgressionSlot progression = new PlanetProgressionSlot(oldProgression.name);
					progression.isLocked = oldProgression.isLocked;
					foreach (Old.LevelSlot oldLevel in oldProgression.levels)
						progression.levels.Add(new LevelSlot() { stars = oldLevel.stars, score = oldLevel.score });
					progressions.Add(progression);
				}
				slot.progression.Add(chapter.Key, progressions);
			}

			foreach (Old.InboxSlot oldInbox in old.inbox)
				slot.inbox.Add(new InboxSlot(oldInbox.location) { rewards = oldInbox.rewards });

			// Character missions counted experience per chapter; now each character holds its total.
			foreach (Old.CharacterMissionSlot oldCharacter in old.missions.charactersMissions)
			{
				CharacterMissionSaveGame character = new CharacterMissionSaveGame(oldCharacter.characterName);
				character.isActive = oldCharacter.activeChapters.Count > 0;
				foreach (Old.CharacterChapterMissionSlot chapter in oldCharacter.chapters)
				{
					if (chapter.levelsAchievedXP != null)
					{
						foreach (int xp in chapter.levelsAchievedXP)
							character.accumulatedXp += xp;
					}
					character.showedLockedInAlbum |= chapter.wasLockedInAlbum;
					character.showedUnlockedInAlbum |= chapter.wasUnlockedInAlbum;
				}
				slot.missions.characters.Add(character);
			}

			slot.store.bundlesProductIdsPurchased = old.store.bundlesProductIdsPurchased;
			slot.store.productIdsActives = old.store.productIdsActives;
			foreach (Old.ShownPromotionInfo shown in old.store.showedPromotionsInfo)
				slot.store.showedPromotionsInfo.Add(new ShownPromotionInfo(shown.uid, shown.lastTimeShowed));

			return slot;
		}

		/// <summary>
		/// The first saves had no currencies, health nor items: the player gets the configured
		/// default soft coins, full lives and the initial power-ups.
		/// </summary>
		static SWSlot FromNone(Dictionary<string, object> json)
		{
			Oldest.SWSlot_None old = new Oldest.SWSlot_None();
			new OldestAreas.User(old, json.ContainsKey("user") ? json : null);
			new OldestAreas.Store(old, json);
			new OldestAreas.Tutorials(old, json.ContainsKey("tutorials") ? json : null);
			old.progression = Read<Dictionary<string, List<Oldest.ProgressionSlot>>>(json, "progression") ?? old.progression;
			old.inbox = Read<List<Oldest.InboxSlot>>(json, "inbox") ?? old.inbox;
			old.analytics = Read<Oldest.AnalyticsSlot>(json, "analytics") ?? old.analytics;

			SWSlot slot = new SWSlot();
			slot.user.age = old.user.age;
			slot.user.isAdult = old.user.isAdult;
			slot.store = old.store;
			slot.tutorials.executedTutorialItems = old.tutorials.executedTutorialItems;
			slot.tutorials.executedTutorialGroups = old.tutorials.executedTutorialGroups;

			foreach (KeyValuePair<string, List<Oldest.ProgressionSlot>> chapter in old.progression)
			{
				List<PlanetProgressionSlot> progressions = new List<PlanetProgressionSlot>();
				foreach (Oldest.ProgressionSlot oldProgression in chapter.Value)
				{
					PlanetProgressionSlot progression = new PlanetProgressionSlot(oldProgression.name);
					progression.isLocked = oldProgression.isLocked;
					progression.levels = oldProgression.levels ?? progression.levels;
					progressions.Add(progression);
				}
				slot.progression.Add(chapter.Key, progressions);
			}

			foreach (Oldest.InboxSlot oldInbox in old.inbox)
				slot.inbox.Add(new InboxSlot(oldInbox.location) { rewards = oldInbox.rewards ?? new List<ObnoNex.RewardsSystem.Reward>() });

			slot.analytics.lastLevelPlaying = old.analytics.lastLevelPlaying;
			slot.analytics.maxLevelPlaying = old.analytics.maxLevelPlaying;
			slot.analytics.overallTierTally = old.analytics.overallTierTally;
			slot.analytics.consecutiveFailCount = old.analytics.consecutiveFailCount;
			slot.analytics.levelPlayingTierSlots = old.analytics.levelPlayingTierSlots;
			slot.analytics.levelWinTierSlots = old.analytics.levelWinTierSlots;
			slot.analytics.levelsStepTiming = old.analytics.levelsStepTiming;
			slot.analytics.ftueFinished = old.analytics.ftueFinished;
			slot.analytics.ftueLevelButtonsTimes = old.analytics.ftueLevelButtonsTimes;
			slot.analytics.ftuePlayButtonsTimes = old.analytics.ftuePlayButtonsTimes;
			slot.analytics.ftueNextStep = old.analytics.ftueNextStep;

			DordaTo dordaTo = DordaTo.Instance;
			slot.currencies.softCoins = dordaTo.configuration.settings.OldSavedGameDefaultSoftCoins;
			slot.health.lives = dordaTo.configuration.settings.MaxLives;
			slot.health.timeToRefill = UnbiasedTime.Instance.Now();
			// Power-ups that share a saved name (the droids) get the first amount, as NewPowerUp does.
			foreach (Core.Json.InitialPowerUp powerUp in dordaTo.configuration.initial.GetPowerUps())
			{
				string name = dordaTo.itemController.GetPowerUpSaveGameName(powerUp.name);
				if (!slot.items.powerUps.Exists(item => item.name == name))
					slot.items.powerUps.Add(new PowerUpsSlot(name, powerUp.initialAmmount));
			}

			return slot;
		}

		/// <summary>
		/// Renumbers the levels of the chapters that changed in 3.17.0. Level numbers count from 1;
		/// a number missing from the table kept its number. The converted levels stop at the first
		/// new level whose old level was not played. A chapter whose mapId differs from its name
		/// moves to that map.
		/// </summary>
		public static void ConvertChapters(SWSlot slot, IList<ChapterConversion> conversions)
		{
			if (conversions == null)
				return;

			foreach (ChapterConversion conversion in conversions)
			{
				List<PlanetProgressionSlot> progressions;
				if (conversion == null || !slot.progression.TryGetValue(conversion.chapterName, out progressions))
					continue;

				foreach (PlanetProgressionSlot progression in progressions)
				{
					List<LevelSlot> levels = new List<LevelSlot>();
					for (int levelNumber = 1; ; levelNumber++)
					{
						int oldLevelNumber = conversion.GetLevelConversion(levelNumber);
						if (oldLevelNumber == -1)
							oldLevelNumber = levelNumber;
						if (oldLevelNumber < 1 || oldLevelNumber > progression.levels.Count)
							break;
						levels.Add(progression.levels[oldLevelNumber - 1]);
					}
					progression.levels = levels;
				}

				if (!string.IsNullOrEmpty(conversion.mapId) && conversion.mapId != conversion.chapterName)
				{
					slot.progression.Remove(conversion.chapterName);
					slot.progression[conversion.mapId] = progressions;
					if (slot.user.currentMap == conversion.chapterName)
						slot.user.currentMap = conversion.mapId;
				}
			}
		}

		/// <summary>
		/// One section of the parsed save read as the record type T (JsonFx maps it by field
		/// names); null when the section is missing.
		/// </summary>
		static T Read<T>(Dictionary<string, object> json, string key) where T : class
		{
			object value;
			if (!json.TryGetValue(key, out value) || value == null)
				return null;
			return JsonReader.Deserialize<T>(JsonWriter.Serialize(value));
		}
	}
}
