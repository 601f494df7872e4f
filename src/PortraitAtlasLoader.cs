using UnityEngine;

/// <summary>
/// The current map's character portraits, looked up by name (with or without ".png").
/// </summary>
public class PortraitAtlasLoader : MonoBehaviour
{
	public Sprite[] sprites = new Sprite[0];

	public Sprite GetPortraitSpriteFromAtlas(string spriteName)
	{
		return AtlasLoader.FindSprite(sprites, spriteName);
	}
}
