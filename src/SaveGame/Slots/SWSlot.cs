using System;
using System.Collections.Generic;
using System.Globalization;

namespace SaveGame.Slots
{
	/// <summary>
	/// The whole save game in its current form. It is written as JSON from its public fields; the
	/// areas (SaveGame.Areas) read it back section by section and edit it in place. The records
	/// that did not change since version 1.1 (items, analytics, tutorials) are still the 1.1 ones.
	/// </summary>
	[Serializable]
	public class SWSlot
	{
		/// <summary>
		/// Version of the save form. Saves without one are older than 1.1 (SWSlot_None), saves
		/// below 1.2.0 have the 1.1 form (SWSlot_V_1_1), saves below 3.17.0 still number their
		/// levels the old way (see ChapterConversion).
		/// </summary>
		public const string VERSION = "3.17.0";

		public string version;
		/// <summary>
		/// When it was saved, as round-trip text ("o" format).
		/// </summary>
		public string date;
		public string deviceId;
		public string saveGameCloudId;

		public UserSlot user;
		public CurrencySlot currencies;
		public HealthSlot health;
		public V_1_1.ItemsSlot items;
		/// <summary>
		/// Chapter (map) name to its progressions, "coreMemories" among them.
		/// </summary>
		public Dictionary<string, List<PlanetProgressionSlot>> progression;
		public Dictionary<string, List<EventProgressionSlot>> eventProgression;
		public V_1_1.AnalyticsSlot analytics;
		public List<InboxSlot> inbox;
		public MissionsSlot missions;
		public StoreSlot store;
		public V_1_1.TutorialsSlot tutorials;

		public SWSlot()
		{
			this.version = VERSION;
			this.date = DateTime.MinValue.ToString("o", CultureInfo.InvariantCulture);
			this.deviceId = string.Empty;
			this.saveGameCloudId = string.Empty;
			this.user = new UserSlot();
			this.currencies = new CurrencySlot();
			this.health = new HealthSlot();
			this.items = new V_1_1.ItemsSlot();
			this.progression = new Dictionary<string, List<PlanetProgressionSlot>>();
			this.eventProgression = new Dictionary<string, List<EventProgressionSlot>>();
			this.analytics = new V_1_1.AnalyticsSlot();
			this.inbox = new List<InboxSlot>();
			this.missions = new MissionsSlot();
			this.store = new StoreSlot();
			this.tutorials = new V_1_1.TutorialsSlot();
		}
	}
}
