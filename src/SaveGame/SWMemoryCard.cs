using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using JsonFx.Json;
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using SaveGame.Areas;
using SaveGame.Managers;
using SaveGame.Saver;
using SaveGame.Slots;

namespace SaveGame
{
	/// <summary>
	/// The player's save game (an SWSlot) and the areas that read and change it. It is loaded once
	/// at boot from the copy the cloud manager settled on, or else from the local file; a save
	/// of an older version is converted on the way (SlotConverter). SaveGame writes the local file;
	/// DordaTo sends GetSerializedString to the cloud.
	/// </summary>
	public class SWMemoryCard : MonoBehaviour
	{
		#region Inspector
		/// <summary>
		/// Chapters whose levels were renumbered in 3.17.0, applied to saves older than that.
		/// </summary>
		[Header("Conversions")]
		public List<ChapterConversion> chaptersConversion = new List<ChapterConversion>();
		#endregion

		#region Areas
		public User user { get; private set; }
		public Currency currency { get; private set; }
		public Health health { get; private set; }
		public Items items { get; private set; }
		public PlanetProgression planetProgression { get; private set; }
		public EventProgression eventProgression { get; private set; }
		public Analytics analytics { get; private set; }
		public Inbox inbox { get; private set; }
		public Missions missions { get; private set; }
		public Store store { get; private set; }
		public Tutorials tutorials { get; private set; }
		#endregion

		private SWSlot slot;
		/// <summary>
		/// True from InitComponent until LoadInitialData when no save could be read.
		/// </summary>
		private bool isNewGame;

		/// <summary>
		/// The progression of the map being played: the event one when the user's current map is
		/// an event chapter, the planet one otherwise. Null before InitComponent.
		/// </summary>
		public AbstractProgression GetProgression
		{
			get
			{
				if (planetProgression == null)
					return null;
				return IsCurrentMapEvent() ? (AbstractProgression)eventProgression : planetProgression;
			}
		}

		#region Public methods
		/// <summary>
		/// cloudCopy is the save the cloud manager settled on (null when the cloud gave none): it
		/// wins over the local file. When neither can be read the game starts anew, and
		/// LoadInitialData fills it from the configuration.
		/// </summary>
		public void InitComponent(string cloudCopy)
		{
			SWSlot loaded = null;
			if (!string.IsNullOrEmpty(cloudCopy))
			{
				loaded = GetDeserializedSlotFromFileContent(cloudCopy);
			}
			if (loaded == null)
			{
				string localContent = GetLocalFileContent();
				if (!string.IsNullOrEmpty(localContent))
				{
					loaded = GetDeserializedSlotFromFileContent(localContent);
				}
			}

			isNewGame = loaded == null;
			Bind(isNewGame ? new SWSlot() : loaded);
		}

		/// <summary>
		/// A new game gets its initial lives, coins, power-ups and first chapters here (the
		/// configuration is loaded by then); a loaded game is left as it is.
		/// </summary>
		public void LoadInitialData()
		{
			if (!isNewGame)
				return;

			isNewGame = false;
			InitialDataLoader.ReadInitialData();
		}

		/// <summary>
		/// Stamps the save (version, device, date and, when given, the cloud id) and writes the
		/// local file.
		/// </summary>
		public void SaveGame(string saveGameCloudId = null)
		{
			slot.version = SWSlot.VERSION;
			if (saveGameCloudId != null)
				slot.saveGameCloudId = saveGameCloudId;
			slot.deviceId = SystemInfo.deviceUniqueIdentifier;
			slot.date = UnbiasedTime.Instance.Now().ToString("o", CultureInfo.InvariantCulture);
			SaveGameFile.Save(GetSerializedString());
		}

		/// <summary>
		/// The save as JSON text, the form of the local file and of the cloud copy.
		/// </summary>
		public string GetSerializedString()
		{
			return JsonWriter.Serialize(slot);
		}

		/// <summary>
		/// The local save as text (decrypted), null when there is none.
		/// </summary>
		public string GetLocalFileContent()
		{
			return SaveGameFile.Load();
		}

		/// <summary>
		/// Reads a save's text into a new slot, converted to the current form; null when the text
		/// is not a save. The memory card itself is not changed.
		/// </summary>
		public SWSlot GetDeserializedSlotFromFileContent(string fileContent)
		{
			if (string.IsNullOrEmpty(fileContent))
				return null;

			try
			{
				// Every save has a version, or a user from before versions existed.
				Dictionary<string, object> json = JsonReader.Deserialize(fileContent) as Dictionary<string, object>;
				if (json == null || (!json.ContainsKey("version") && !json.ContainsKey("user")))
					return null;

				SWSlot read = null;
				if (!SlotConverter.HasCurrentForm(json))
				{
					try
					{
						read = SlotConverter.FromOldForm(json);
					}
					catch (Exception exception)
					{
						// An incomplete old save is read section by section as far as it goes.
						Debug.LogWarning("[SWMemoryCard] Old save game not converted: " + exception.Message);
					}
				}
				if (read == null)
				{
					read = new SWSlot();
					Fill(read, json);
				}

				if (SlotConverter.HasOldLevelNumbers(json))
				{
					SlotConverter.ConvertChapters(read, chaptersConversion);
				}

				read.date = json.TryGetValue<string>("date", read.date);
				read.deviceId = json.TryGetValue<string>("deviceId", read.deviceId);
				read.saveGameCloudId = json.TryGetValue<string>("saveGameCloudId", read.saveGameCloudId);
				return read;
			}
			catch (Exception exception)
			{
				Debug.LogError("[SWMemoryCard] Save game not readable: " + exception.Message);
				return null;
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// The areas read their sections of the save into the slot; the areas built for that are
		/// dropped. Sections missing from the save keep the new slot's values.
		/// </summary>
		static void Fill(SWSlot target, Dictionary<string, object> json)
		{
			new User(target, Section(json, "user"));
			new Currency(target, Section(json, "currencies"));
			new Health(target, json);
			new Items(target, json);
			new PlanetProgression(target, Section(json, "progression"));
			new EventProgression(target, json);
			new Analytics(target, Section(json, "analytics"));
			new Inbox(target, Section(json, "inbox"));
			new Missions(target, Section(json, "missions"));
			new Store(target, json);
			new Tutorials(target, json);
		}

		/// <summary>
		/// The save when it has the section, null (nothing to read) when it has not.
		/// </summary>
		static Dictionary<string, object> Section(Dictionary<string, object> json, string key)
		{
			return json.ContainsKey(key) && json[key] != null ? json : null;
		}

		void Bind(SWSlot newSlot)
		{
			slot = newSlot;
			user = new User(slot, null);
			currency = new Currency(slot, null);
			health = new Health(slot, null);
			items = new Items(slot, null);
			planetProgression = new PlanetProgression(slot, null);
			eventProgression = new EventProgression(slot, null);
			analytics = new Analytics(slot, null);
			inbox = new Inbox(slot, null);
			missions = new Missions(slot, null);
			store = new Store(slot, null);
			tutorials = new Tutorials(slot, null);
		}

		bool IsCurrentMapEvent()
		{
			if (!Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.gameChapters == null)
				return false;

			AbstractChapter chapter;
			return Singleton<DordaTo>.Instance.gameChapters.TryGetValue(user.GetCurrentMap(), out chapter) && chapter is EventChapter;
		}
		#endregion
	}
}
