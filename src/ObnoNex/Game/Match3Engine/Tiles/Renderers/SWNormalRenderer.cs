using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
	/// <summary>
	/// Sprite renderer of an ordinary tile: Init takes the owner tile as first parameter; the sprite
	/// may follow the tile's colour (colorSprites indexed by tileColor).
	/// </summary>
	public class SWNormalRenderer : TileSpriteRenderer
	{
		[Tooltip("Sprite per colour index; empty keeps the prefab's sprite")]
		public Sprite[] colorSprites;

		public override void Init(params object[] initParameters)
		{
			if (initParameters != null && initParameters.Length > 0 && initParameters[0] is AbstractTile)
			{
				ownerTile = initParameters[0] as AbstractTile;
			}
			UpdateColorSprite();
		}

		protected override void Start()
		{
			base.Start();
			UpdateColorSprite();
		}

		/// <summary>
		/// Shows the sprite of the owner tile's colour, when there is one for it.
		/// </summary>
		public void UpdateColorSprite()
		{
			if (ownerTile == null || spriteRenderer == null || colorSprites == null)
			{
				return;
			}
			int color = ownerTile.tileColor;
			if (color >= 0 && color < colorSprites.Length && colorSprites[color] != null)
			{
				spriteRenderer.sprite = colorSprites[color];
			}
		}
	}
}
