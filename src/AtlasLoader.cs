using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sprite atlases: game sprites (tiles and thumbnails), UI sprites and the current
/// map's custom sprites, looked up by sprite name. A name matches with or without its ".png"
/// ending; the map's custom sprites win over the general game sprites of the same name.
/// </summary>
public class AtlasLoader : MonoBehaviour
{
	public Sprite[] gameSprites = new Sprite[0];
	public Sprite[] uiSprites = new Sprite[0];
	[HideInInspector]
	public Sprite[] customSprites = new Sprite[0];

	public Sprite[] GameSprites
	{
		get
		{
			if (customSprites == null || customSprites.Length == 0)
			{
				return gameSprites;
			}
			List<Sprite> all = new List<Sprite>(customSprites);
			all.AddRange(gameSprites);
			return all.ToArray();
		}
	}

	public Sprite GetGameSpriteFromAtlas(string spriteName)
	{
		return FindSprite(customSprites, spriteName) ?? FindSprite(gameSprites, spriteName);
	}

	public Sprite GetUISpriteFromAtlas(string spriteName)
	{
		return FindSprite(uiSprites, spriteName);
	}

	/// <summary>
	/// Looks in the UI sprites, then in the game ones.
	/// </summary>
	public Sprite GetSpriteFromAtlas(string spriteName)
	{
		return GetUISpriteFromAtlas(spriteName) ?? GetGameSpriteFromAtlas(spriteName);
	}

	public static Sprite FindSprite(IEnumerable<Sprite> sprites, string spriteName)
	{
		if (sprites == null || string.IsNullOrEmpty(spriteName))
		{
			return null;
		}
		string bareName = StripExtension(spriteName);
		Sprite loose = null;
		foreach (Sprite sprite in sprites)
		{
			if (sprite == null)
			{
				continue;
			}
			if (sprite.name == spriteName)
			{
				return sprite;
			}
			if (loose == null && StripExtension(sprite.name) == bareName)
			{
				loose = sprite;
			}
		}
		return loose;
	}

	private static string StripExtension(string spriteName)
	{
		return spriteName.EndsWith(".png", System.StringComparison.OrdinalIgnoreCase) ? spriteName.Substring(0, spriteName.Length - 4) : spriteName;
	}
}
