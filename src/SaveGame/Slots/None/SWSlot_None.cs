using System;
using System.Collections.Generic;

namespace SaveGame.Slots.None
{
	/// <summary>
	/// The save game before it had a version (older than 1.1): user, progression, inbox,
	/// analytics, store and tutorials only. It is only read now, and converted to SWSlot.
	/// </summary>
	[Serializable]
	public class SWSlot_None
	{
		public UserSlot user;
		public Dictionary<string, List<ProgressionSlot>> progression;
		public List<InboxSlot> inbox;
		public AnalyticsSlot analytics;
		/// <summary>
		/// Only the two product lists were saved then; the current store record holds them.
		/// </summary>
		public StoreSlot store;
		public TutorialsSlot tutorials;

		public SWSlot_None()
		{
			this.user = new UserSlot();
			this.progression = new Dictionary<string, List<ProgressionSlot>>();
			this.inbox = new List<InboxSlot>();
			this.analytics = new AnalyticsSlot();
			this.store = new StoreSlot();
			this.tutorials = new TutorialsSlot();
		}
	}
}
