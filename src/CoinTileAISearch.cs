/*
 * Finds coin tiles through the normal tile search using the Coins spawn info. For each coin's
 * piece, it offers the Bottom neighbour when IsPossibleConnect accepts it. Both the coin tiles and
 * the final candidates are shuffled.
 */
using System.Collections.Generic;

public class CoinTileAISearch : NormalTileAISearch
{
    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo()
    {
        return new AbstractAction.AbstractActionData.TileSpawnInfo("Coins", false, false, true);
    }

    public override AISearchController.AISearchResult GetCandidates()
    {
        AISearchController.AISearchResult result = base.GetCandidates();
        var candidates = new List<AbstractBoardPiece>();
        if (result != null && result.Count > 0)
        {
            // Shuffles the base result's tile list in place before walking it.
            result.Tiles.Shuffle();
            foreach (var tile in result.Tiles)
            {
                var match3BoardPiece = tile.BoardPiece as Match3BoardPiece;
                if (match3BoardPiece != null && this.IsPossibleConnect(match3BoardPiece))
                {
                    candidates.Add(match3BoardPiece.Bottom);
                }
            }
        }

        if (candidates.Count > 0)
        {
            candidates.Shuffle();
        }

        return new AISearchController.AISearchResult(candidates);
    }

    /// <summary>
    /// True when the piece's Bottom neighbour holds a valid non-coin tile, and that neighbour's own
    /// Bottom, Left or Right neighbour holds a coin. Example: a coin, an ordinary tile below it and
    /// another coin below that gives true; if the tile below the first coin is itself a coin, the
    /// result is false.
    /// </summary>
    private bool IsPossibleConnect(Match3BoardPiece piece)
    {
        bool isPossible = false;

        if (piece.Bottom != null && piece.Bottom.Tile != null && !(piece.Bottom.Tile is ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Tiles.CoinTile) && this.IsValidTarget(piece.Bottom))
        {
            if (piece.Bottom.Bottom != null && piece.Bottom.Bottom.Tile != null && piece.Bottom.Bottom.Tile is ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Tiles.CoinTile)
            {
                isPossible = true;
            }
            else if (piece.Bottom.Left != null && piece.Bottom.Left.Tile != null && piece.Bottom.Left.Tile is ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Tiles.CoinTile)
            {
                isPossible = true;
            }
            else if (piece.Bottom.Right != null && piece.Bottom.Right.Tile != null && piece.Bottom.Right.Tile is ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Tiles.CoinTile)
            {
                isPossible = true;
            }
        }

        return isPossible;
    }
}
