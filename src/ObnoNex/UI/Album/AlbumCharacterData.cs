using System.Collections.Generic;
using Core.Json.Missions;
using ObnoNex.RewardsSystem;

namespace ObnoNex.UI.Album
{
	/// <summary>
	/// Animation state of an album card (selects the matching view of AlbumCharacterItem).
	/// </summary>
	public enum IconAnimationState
	{
		UNKNOWN,
		LOCKED,
		UNLOCKED,
		MAX_LEVEL
	}

	/// <summary>
	/// What an album card and the character detail popup show about one character: its art name,
	/// chapter, icon state, level and the XP inside that level, and the rewards of every level.
	/// </summary>
	public class AlbumCharacterData
	{
		public enum IconState
		{
			unknown,
			locked,
			unlocked
		}

		/// <summary>
		/// Album key: names the card art, coin and localization entries.
		/// </summary>
		public string name;
		/// <summary>
		/// Character name as the missions know it.
		/// </summary>
		public string nameToShow;
		public string chapter;
		public IconState iconState;
		public bool isMaxLevel;
		public int level;
		public int currentXP;
		public int totalXP;
		/// <summary>
		/// Localization key shown on a locked card.
		/// </summary>
		public string textForActivate;
		public List<List<Reward>> rewardsPerLevel;
		/// <summary>
		/// The album card built for this character, set by the album popup.
		/// </summary>
		public AlbumCharacterItem albumCharacterItem;

		/// <summary>
		/// Builds the card data of a configured character from its saved progress. A DISABLED
		/// character gives null (it is not shown in the album).
		/// </summary>
		public static AlbumCharacterData Create(CharacterMission character, string chapterName)
		{
			if (character == null)
			{
				return null;
			}

			CharacterAlbumState albumState = character.GetAlbumState();
			if (albumState == CharacterAlbumState.DISABLED)
			{
				return null;
			}

			AlbumCharacterData data = new AlbumCharacterData();
			data.name = character.albumCharacterKey;
			data.nameToShow = character.characterName;
			data.chapter = chapterName;
			data.textForActivate = character.activationText;

			switch (albumState)
			{
				case CharacterAlbumState.UNLOCKED:
					data.iconState = IconState.unlocked;
					break;
				case CharacterAlbumState.LOCKED:
					data.iconState = IconState.locked;
					break;
				default:
					data.iconState = IconState.unknown;
					break;
			}

			data.isMaxLevel = character.GetIsInMaxLevel();
			data.level = character.GetLevel();
			if (data.isMaxLevel)
			{
				// At max level the bar shows the last level full.
				data.totalXP = character.GetLevelTargetXP(character.GetMaxLevel() - 1);
				data.currentXP = data.totalXP;
			}
			else
			{
				data.currentXP = character.GetCurrentLevelXP();
				data.totalXP = character.GetCurrentLevelTargetXP();
			}

			if (ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.IsInstanceValid)
			{
				data.rewardsPerLevel = ObnoNex.AppManager.DordaTo.Instance.missionsManager.GetRewardsPerLevelForCharacter(character.characterName, chapterName);
			}
			if (data.rewardsPerLevel == null)
			{
				data.rewardsPerLevel = new List<List<Reward>>();
			}

			return data;
		}
	}
}
