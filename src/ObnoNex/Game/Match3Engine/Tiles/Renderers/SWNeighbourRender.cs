using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
	/// <summary>
	/// Joins the look of touching tiles of the same type (blockers that grow into each other): the
	/// sprite is picked by which sides hold the same type, sideSprites[mask] with top 1, right 2,
	/// bottom 4, left 8. It refreshes when the board settles.
	/// </summary>
	public class SWNeighbourRender : MonoBehaviour
	{
		public SpriteRenderer target;
		[Tooltip("16 sprites, indexed by the neighbour mask")]
		public Sprite[] sideSprites = new Sprite[16];

		private AbstractTile ownerTile;
		private int mask = -1;

		private void Start()
		{
			ownerTile = GetComponentInParent<AbstractTile>();
			if (target == null)
			{
				target = GetComponent<SpriteRenderer>();
			}
			Match3Logic.OnStableBoard += Refresh;
			Refresh();
		}

		private void OnDestroy()
		{
			Match3Logic.OnStableBoard -= Refresh;
		}

		public void Refresh()
		{
			if (ownerTile == null)
			{
				return;
			}
			Match3BoardPiece piece = ownerTile.BoardPiece as Match3BoardPiece;
			if (piece == null)
			{
				return;
			}

			int newMask = 0;
			Match3BoardPiece[] sides = { piece.Top, piece.Right, piece.Bottom, piece.Left };
			for (int i = 0; i < sides.Length; i++)
			{
				if (sides[i] != null && sides[i].Tile != null && sides[i].Tile.tileType == ownerTile.tileType)
				{
					newMask |= 1 << i;
				}
			}

			mask = newMask;
			if (target != null && sideSprites != null && mask < sideSprites.Length && sideSprites[mask] != null)
			{
				target.sprite = sideSprites[mask];
			}
		}
	}
}
