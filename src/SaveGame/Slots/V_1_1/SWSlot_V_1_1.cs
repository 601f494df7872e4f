using System;
using System.Collections.Generic;

namespace SaveGame.Slots.V_1_1
{
	/// <summary>
	/// The save game as version 1.1 wrote it. It is only read now: the 1.1 areas
	/// (SaveGame.Areas.V_1_1) fill it from the saved JSON and the memory card converts it to the
	/// current SWSlot.
	/// </summary>
	[Serializable]
	public class SWSlot_V_1_1
	{
		public UserSlot user;
		public CurrencySlot currencies;
		public HealthSlot health;
		public ItemsSlot items;
		public Dictionary<string, List<ProgressionSlot>> progression;
		public AnalyticsSlot analytics;
		public List<InboxSlot> inbox;
		public MissionsSlot missions;
		public StoreSlot store;
		public TutorialsSlot tutorials;

		public SWSlot_V_1_1()
		{
			this.user = new UserSlot();
			this.currencies = new CurrencySlot();
			this.health = new HealthSlot();
			this.items = new ItemsSlot();
			this.progression = new Dictionary<string, List<ProgressionSlot>>();
			this.analytics = new AnalyticsSlot();
			this.inbox = new List<InboxSlot>();
			this.missions = new MissionsSlot();
			this.store = new StoreSlot();
			this.tutorials = new TutorialsSlot();
		}
	}

	[Serializable]
	public class LevelSlot
	{
		public int score;
		public int stars;
	}

	/// <summary>
	/// A gate that the player may skip once its time has passed (or by paying).
	/// </summary>
	[Serializable]
	public class GateWithSkipSlot
	{
		public int levelIndex;
		public DateTime time;
	}

	[Serializable]
	public class ProgressionSlot
	{
		public string name;
		public bool isLocked;
		public List<LevelSlot> levels;
		public List<GateWithSkipSlot> gatesWithSkip;

		public ProgressionSlot()
		{
			this.levels = new List<LevelSlot>();
			this.gatesWithSkip = new List<GateWithSkipSlot>();
		}

		public ProgressionSlot(string name) : this()
		{
			this.name = name;
		}

		/// <summary>
		/// One entry a finished level, in order: the last index, or -1 when none.
		/// </summary>
		public int farthestLevelFinished
		{
			get { return levels.Count - 1; }
		}
	}

	[Serializable]
	public class StoreSlot
	{
		public List<string> bundlesProductIdsPurchased;
		public List<string> productIdsActives;
		public List<ShownPromotionInfo> showedPromotionsInfo;

		public StoreSlot()
		{
			this.bundlesProductIdsPurchased = new List<string>();
			this.productIdsActives = new List<string>();
			this.showedPromotionsInfo = new List<ShownPromotionInfo>();
		}
	}

	/// <summary>
	/// How far a mission button's progress animation has got, so it resumes from there.
	/// </summary>
	[Serializable]
	public class CharacterMissionAnimationProgress
	{
		public string animatedButtonMissionId;
		public float actualPercentageProgress;
		public bool hasShownInitialAppear;

		public CharacterMissionAnimationProgress()
		{
		}

		public CharacterMissionAnimationProgress(string animatedButtonMissionId, float actualPercentageProgress)
		{
			this.animatedButtonMissionId = animatedButtonMissionId;
			this.actualPercentageProgress = actualPercentageProgress;
		}
	}

	/// <summary>
	/// Tiles of one type (and colour, 0 for any) collected for a mission.
	/// </summary>
	[Serializable]
	public class CollectTileSlot
	{
		public int tileType;
		public int color;
		public int count;
	}

	[Serializable]
	public class MissionsSlot
	{
		public List<string> collectedMissionIds;
		public List<string> processedActiveMissionIds;
		public List<string> processedCompletedMissionIds;
		public List<CharacterMissionAnimationProgress> characterMissionsAnimationProgress;
		public List<CharacterMissionSlot> charactersMissions;
		public List<MissionCollectTile> missionsTilesCollected;

		public MissionsSlot()
		{
			this.collectedMissionIds = new List<string>();
			this.processedActiveMissionIds = new List<string>();
			this.processedCompletedMissionIds = new List<string>();
			this.characterMissionsAnimationProgress = new List<CharacterMissionAnimationProgress>();
			this.charactersMissions = new List<CharacterMissionSlot>();
			this.missionsTilesCollected = new List<MissionCollectTile>();
		}
	}
}
