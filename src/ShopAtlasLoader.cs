using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's sprites: the shop atlas, the custom shop atlas (Resources "CustomShopAtlas") and
/// the sprites promotions bring from their bundles, looked up in that order by name.
/// </summary>
public class ShopAtlasLoader : MonoBehaviour
{
	public const string CUSTOM_SHOP_ATLAS = "CustomShopAtlas";

	public Sprite[] shopSprites = new Sprite[0];
	[HideInInspector]
	public Sprite[] customSprites = new Sprite[0];

	private List<Sprite> bundlesSprites = new List<Sprite>();

	public List<Sprite> BundlesSprites
	{
		get { return bundlesSprites; }
	}

	private void Awake()
	{
		GameObject customAtlas = Resources.Load(CUSTOM_SHOP_ATLAS) as GameObject;
		CustomAtlasShopLoader customLoader = customAtlas != null ? customAtlas.GetComponent<CustomAtlasShopLoader>() : null;
		if (customLoader != null && customLoader.sprite != null)
		{
			customSprites = customLoader.sprite;
		}
	}

	public Sprite GetShopSpriteFromAtlas(string spriteName)
	{
		return AtlasLoader.FindSprite(shopSprites, spriteName)
			?? AtlasLoader.FindSprite(customSprites, spriteName)
			?? AtlasLoader.FindSprite(bundlesSprites, spriteName);
	}
}
