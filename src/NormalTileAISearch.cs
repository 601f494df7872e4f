/*
 * Collects the board tiles that match a tile spawn filter, keeps only those that can still be
 * targeted, and returns them in random order as an AI search result. GetCandidates asks
 * GetCandidatesByTileInfo for the tiles, which reads the filter through GetTileInfo, and then
 * checks each tile's board piece with IsValidTarget. The filter comes from the two-argument Init;
 * without it a default filter for normal tiles is used.
 */
using ObnoNex.Utils;
using System.Collections.Generic;

public class NormalTileAISearch : AbstractAISearch
{
    /// <summary>
    /// Stays null unless the two-argument Init is called, and GetTileInfo then substitutes the
    /// default filter.
    /// </summary>
    protected AbstractAction.AbstractActionData.TileSpawnInfo tileInfo;

    public NormalTileAISearch()
    {
        
    }
    
    public virtual void Init(AbstractAction.AbstractActionData.TileSpawnInfo _tileInfo, AISearchController _controller)
    {
        base.Init(_controller);
    
        tileInfo = _tileInfo;
    }

    /// <summary>
    /// Sealed so subclasses can't override it; calling it alone leaves tileInfo unset, so searches
    /// use the default filter.
    /// </summary>
    public sealed override void Init(AISearchController _controller)
    {
        base.Init(_controller);
    }

    public AbstractAction.AbstractActionData.TileSpawnInfo GetTileInfo()
    {
        // The default is built anew on each call and never stored in tileInfo.
        return tileInfo ?? GetDefaultTileInfo();
    }
    
    protected virtual AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo()
    {
        return new AbstractAction.AbstractActionData.TileSpawnInfo(TileType.Normal, false, 0, true, true, false, true);
    }
    
    public override AISearchController.AISearchResult GetCandidates()
    {
        // Get the tiles from the board
        List<AbstractTile> allTilesOnBoard = GetCandidatesByTileInfo();
        
        // Filter out the tiles that are not valid targets
        List<AbstractTile> validTargets = new List<AbstractTile>();
        foreach(AbstractTile tile in allTilesOnBoard)
        {
            AbstractBoardPiece piece = tile.BoardPiece;
            if(IsValidTarget(piece))
            {
                validTargets.Add(piece.Tile);
            }
        }
        
        // Shuffle the tiles so we don't have any patterns forming
        if(validTargets.Count > 0)
        {
            validTargets.Shuffle();
        }
        
        // Return the valid targets
        return new AISearchController.AISearchResult(validTargets);
    }

    protected virtual List<AbstractTile> GetCandidatesByTileInfo()
    {
        // Get the tile info
        AbstractAction.AbstractActionData.TileSpawnInfo _tileInfo = GetTileInfo();
        
        // Return the tiles on the board based on the tile info
        return StarWarsUtils.Instance.GetTilesOnBoard(_tileInfo, (List<BoardZone>)null);
    }

    protected override bool IsValidTarget(AbstractBoardPiece piece)
    {
        // The null checks come first so that short-circuiting stops before any member of a missing
        // piece or tile is read.
        if(piece == null || piece.Tile == null || piece.Tile.IsMoving || piece.Tile.isDestroying || (piece as Match3BoardPiece).cantBeTarget || piece.Tile.cantBeTarget)
        {
            return false;
        }

        return true;
    }
}
