using System;
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;

namespace Core.Json.Levels.CharactersSerializer
{
	/// <summary>
	/// A character of a board as the level data holds it ("characters" of a puzzle entry). The
	/// serializer type comes from the character's actionType in the characters configuration.
	/// </summary>
	[Serializable]
	public abstract class AbstractCharacterSerializer
	{
		/// <summary>
		/// Name of the character (its prefab) in the characters configuration.
		/// </summary>
		public string prefab;
		/// <summary>
		/// Slot of the character in the board's layout.
		/// </summary>
		public int position;

		public AbstractCharacterSerializer()
		{
			prefab = string.Empty;
		}

		/// <summary>
		/// Reads the common keys, then the subclass's own (DeserializeContent).
		/// </summary>
		public AbstractCharacterSerializer Deserialize(Dictionary<string, object> characterData, CharacterInfo info, object thumbnails)
		{
			if (characterData != null)
			{
				prefab = StarWarsUtils.TryGetValue<string>(characterData, "prefab", info != null ? info.name : string.Empty);
				position = StarWarsUtils.TryGetValue<int>(characterData, "position", 0);
			}
			DeserializeContent(characterData ?? new Dictionary<string, object>(), thumbnails);
			return this;
		}

		protected abstract void DeserializeContent(Dictionary<string, object> characterData, object thumbnails);
	}
}
