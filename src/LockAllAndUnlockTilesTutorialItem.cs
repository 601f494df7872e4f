using System.Collections.Generic;

using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// One shot LockAll item.
/// Cannot be preserved.
/// </summary>
public class LockAllAndUnlockTilesTutorialItem : AbstractTutorialItem
{
	// Properties //
	
	/// <summary>
	/// The tiles that are to be available with highlight.
	/// </summary>
	public List<TutorialTileLayerInfo> tiles;

	
	// Methods //

	public override void PlayTutorial()
	{		
		// Lock all tiles first
		Singleton<TutorialBoardController>.Instance.LockTilesLayer( false, false, true );
		
		// Unlock tiles
		Singleton<TutorialBoardController>.Instance.UnlockTiles( tiles );
	}

	/// <summary>
	/// Finishes immediately; the lock and unlock both happen synchronously in PlayTutorial.
	/// </summary>
	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
