/*
 * Offers its owner tile to crystal bombs as a manual target. It subscribes to three static events
 * in Awake and drops them in OnDestroy. The owner tile is found lazily, when the board is shown or
 * a bomb first seeks targets. A bomb seeking targets gets the tile added to its list. When a bomb
 * picks this tile, the cached tile is cleared unless it still has extra blocker layers or cage
 * lives. The next seek or board show then reloads it from the components.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class ManualTargetForMagnet : MonoBehaviour
{
	/// <summary>
	///     Marca si interesa a los cristales-bombas que este tile sea un target manual en función
	/// de la configuración de la tabla.
	///     En caso afirmativo habrá que comprobarlo a través del layer en lugar de los cljes (ver la función
	/// HandleOnCrystalBombChooseManualTarget()).
	/// </summary>
	public bool UseTileLayer;

    /// <summary>
    /// The tile this component is on, or the tile of its board piece; it stays null until
    /// LoadOwnerTile finds one.
    /// </summary>
    AbstractTile ownerTile;

	void Awake ()
	{
		Match3Logic.OnShowBoard += HandleOnShowBoard;
		CrystalBombTile.OnCrystalBombSeeksManualTargets += HandleOnCrystalBombSeeksManualTargets;
		CrystalBombTile.OnCrystalBombChooseManualTarget += HandleOnCrystalBombChooseManualTarget;
	}

	void OnDestroy ()
	{
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
		CrystalBombTile.OnCrystalBombSeeksManualTargets -= HandleOnCrystalBombSeeksManualTargets;
		CrystalBombTile.OnCrystalBombChooseManualTarget -= HandleOnCrystalBombChooseManualTarget;
	}

	void HandleOnCrystalBombSeeksManualTargets (CrystalBombTile tile)
	{		
		if (ownerTile == null)
		{
			LoadOwnerTile ();
		}

		if (ownerTile != null)
		{
			// The tile qualifies if it is of the AuxiliarPanelTile type or sits on the same board
			// as the bomb, and it is skipped while cantBeTarget is set.
			if (ownerTile.tileType == Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName ("AuxiliarPanelTile") || tile.BoardPiece.Board == ownerTile.BoardPiece.Board)
			{
                if (!ownerTile.cantBeTarget)
                {
				    tile.manualTargetsForCryB.Add (ownerTile);
                }
			}
		}
	}

	void HandleOnShowBoard (float arg1, float arg2)
	{
		LoadOwnerTile ();
	}
	
	void HandleOnCrystalBombChooseManualTarget (CrystalBombTile arg1, AbstractTile arg2)
	{
		// Only a bomb choosing this component's own tile matters; other choices are ignored.
		if (arg2 == ownerTile)
		{
			if (UseTileLayer)
			{
				BlockerTile blockTile = ownerTile as BlockerTile;

				if (blockTile != null && blockTile.NumLayers > 1)
				{
					return;
				}
			} else
			{
				AuxiliarTile auxTile = ownerTile as AuxiliarTile;

				if (auxTile != null && auxTile.panel != null)
				{					
					CagePanel panel = auxTile.panel;

					if (panel != null && panel.Lives > 1)
					{
						return;
					}
				}
			}

			// Reached when the tile has one layer or one life left, or is not the expected
			// subtype.
			ownerTile = null;
		}
	}
	
	public void LoadOwnerTile ()
	{
		// The tile's own AbstractTile is tried first, then the Tile held by an AbstractBoardPiece
		// on the same object.
		if (ownerTile == null)
		{
			ownerTile = GetComponent<AbstractTile> ();
			
			if (ownerTile == null)
			{
				AbstractBoardPiece piece = GetComponent<AbstractBoardPiece> ();
				
				if (piece != null)
				{
					ownerTile = piece.Tile;
				}
			}
		}
	}
}
