/*
 * Board tutorial step that, after the base setup, darkens either all currently highlighted tiles
 * or only the layers listed in tiles, and finishes at once.
 */
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.Tiles;

public class DarkenTilesTutorialItem : AbstractBoardTutorialItem
{
    public List<TutorialTileLayerInfo> tiles;
    public bool darkenAllCurrentHiglightedTiles = true;

    public override void PlayTutorial()
    {
        base.PlayTutorial();

        if (darkenAllCurrentHiglightedTiles)
        {
            TutorialBoardController.Instance.DarkenHighlightedTiles();
        }
        else
        {
            TutorialBoardController.Instance.DarkenTiles(tiles);
        }
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
