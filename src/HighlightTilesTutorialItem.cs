using System.Collections.Generic;

using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// Highlights the specified tiles
/// </summary>
public class HighlightTilesTutorialItem : AbstractBoardTutorialItem
{
	// Properties //

	/// <summary>
	/// The list of the tiles to highlight if any.
	/// </summary>
	public List<TutorialTileLayerInfo> tiles;

	/// <summary>
	/// Calls the base first, then highlights; a null tiles list is passed through unchecked.
	/// </summary>
	public override void PlayTutorial()
	{
		base.PlayTutorial();

		// Finishes at once; the highlight is left on after the item ends.
		Singleton<TutorialBoardController>.Instance.HighlightTiles(tiles);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
