using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Two special tiles switched together act as one combined effect: both are paired and held in
/// place, then the first one is destroyed and its effect takes the other along.
/// </summary>
public class TriggersCombinedController : MonoBehaviour
{
	/// <summary>
	/// Pairs the tiles (each knows the other), marks them as combined and stops their gravity.
	/// </summary>
	public void PrepareCombinedTriggerTiles(AbstractTile firstTile, AbstractTile otherTile)
	{
		if (firstTile == null || otherTile == null)
		{
			return;
		}
		firstTile.wasTappedFirst = true;
		otherTile.wasTappedFirst = false;
		firstTile.theOtherTileSwitched = otherTile;
		otherTile.theOtherTileSwitched = firstTile;
		firstTile.isTileSwitching = false;
		otherTile.isTileSwitching = false;

		MarkCombined(firstTile);
		MarkCombined(otherTile);

		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.IsBoardStable = false;
		}
	}

	/// <summary>
	/// Destroys the first tile: its effect runs the combination with its partner.
	/// </summary>
	public void StartDestroyForTriggerTiles(AbstractTile firstTile, AbstractTile otherTile)
	{
		if (firstTile == null)
		{
			return;
		}
		if (!firstTile.isDestroying)
		{
			firstTile.Destroy();
		}
	}

	private static void MarkCombined(AbstractTile tile)
	{
		TriggerTile trigger = tile as TriggerTile;
		if (trigger != null)
		{
			trigger.isTriggerCombined = true;
		}
		if (tile.gravity != null)
		{
			tile.gravity.AffectsGravity = false;
		}
	}
}
