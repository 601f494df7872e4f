/*
 * Fills a collecting character from its level data once the base Deserialize has read the common
 * keys; each tile entry goes through DestroyTilesPairDeserializer with the thumbnails passed
 * along.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;

namespace Core.Json.Levels.CharactersSerializer
{
	/// <summary>
	/// A character that collects tiles: the tiles it wants ("destroyTiles") and how many more it
	/// wants at the harder tiers ("mediumOffset", "hardOffset").
	/// </summary>
	[Serializable]
	public class CharacterCollectSerializer : AbstractCharacterSerializer
	{
		public List<DestroyTilesPair> destroyTiles;
		public CharactersRecipesOffset recipeOffset;

		public CharacterCollectSerializer() : base()
		{
			destroyTiles = new List<DestroyTilesPair>();
			recipeOffset = new CharactersRecipesOffset();
		}

		protected override void DeserializeContent(Dictionary<string, object> characterData, object thumbnails)
		{
			// A fresh list, so deserializing the same object again replaces its tiles instead of
			// appending to them.
			destroyTiles = new List<DestroyTilesPair>();
			object tiles;
			// Only an array of dictionaries is read; any other shape leaves no tiles, and null
			// entries are skipped.
			if (characterData.TryGetValue("destroyTiles", out tiles) && tiles is Dictionary<string, object>[])
			{
				foreach (Dictionary<string, object> tile in tiles as Dictionary<string, object>[])
				{
					if (tile != null)
					{
						destroyTiles.Add(DestroyTilesPairDeserializer.Execute(tile, thumbnails));
					}
				}
			}

			recipeOffset = new CharactersRecipesOffset();
			// A missing key keeps -1, which GetOffset turns into 0 extra tiles.
			recipeOffset.mediumOffset = StarWarsUtils.TryGetValue<int>(characterData, "mediumOffset", -1);
			recipeOffset.hardOffset = StarWarsUtils.TryGetValue<int>(characterData, "hardOffset", -1);
		}
	}
}
