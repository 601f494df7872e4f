using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Aims at the pieces below droppers so that clearing them lets the dropped item fall.
/// </summary>
public class DropTileAISearch : NormalTileAISearch {

    private int dropTileType = -1;

    public DropTileAISearch() : base() {
    }

    public override void Init(AbstractAction.AbstractActionData.TileSpawnInfo _tileInfo, AISearchController _controller) {
        base.Init(_tileInfo, _controller);
        // Read after base.Init so IsValidBottom can reject pieces whose tile is itself a drop.
        dropTileType = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("Drop");
    }

    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo() {
        // DropTileType 
        return new AbstractAction.AbstractActionData.TileSpawnInfo("Dropper", false, false, false);
    }

    /// <summary>
    /// Finds the droppers with the base search, then swaps each one for the first valid piece or
    /// coverer beneath it.
    /// </summary>
    public override AISearchController.AISearchResult GetCandidates() {
        AISearchController.AISearchResult defaultCandidates = base.GetCandidates();
        List<AISearchController.AISearchTarget> candidates = new List<AISearchController.AISearchTarget>();
        // If we found any candidates
        if (defaultCandidates != null && defaultCandidates.Count > 0) {

            // Mix candindates (Just to Pick randomlt)
            defaultCandidates.Tiles.Shuffle();

            // For each piece we will check their bottom if it's moveable
            foreach (AbstractTile tile in defaultCandidates.Tiles) {
                Match3BoardPiece dropperPiece = tile.BoardPiece as Match3BoardPiece;
                if (dropperPiece != null && dropperPiece.Bottom != null) {
                    AISearchController.AISearchTarget foundBottomPiece = FoundValidBottomPiece(dropperPiece);
                    if (foundBottomPiece != null) {
                        candidates.Add(foundBottomPiece);
                    }
                }
            }
        }

        if (candidates.Count > 0) {
            candidates.Shuffle();
        }
        return new AISearchController.AISearchResult(candidates);
    }

    /// <summary>
    /// Here only a tile that is settled and not being destroyed counts; the base rules are not
    /// applied.
    /// </summary>
    protected override bool IsValidTarget(AbstractBoardPiece piece) {
        if (piece == null || piece.Tile == null || piece.Tile.IsMoving || piece.Tile.isDestroying) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Walks down through invalid pieces until it finds a valid one. It returns null when the
    /// column runs out, or when the valid piece has a coverer that gives no target.
    /// </summary>
    private AISearchController.AISearchTarget FoundValidBottomPiece(Match3BoardPiece dropperPiece) {
        AISearchController.AISearchTarget bottomPiece = null;
        // Do we have a bottom on this piece
        if (dropperPiece.Bottom != null) {
            // Check if this pice it's has been destroyed or is not valid
            // If not valid it's likely to be a 'hole' holder
            if (!IsValidBottom(dropperPiece.Bottom)) {
                // Get recursive lower piece
                bottomPiece = FoundValidBottomPiece(dropperPiece.Bottom);

            } else {
                // If we have coverers we choose those because we can't collect tiles underlined coverers
                BoardCoverer coverer = dropperPiece.Bottom.coveredBy;

                // A covered piece is never returned directly; only its coverer's target is, since
                // the tile under a cover cannot be collected.
                if (coverer != null) {
                    AISearchController.AISearchTarget coveredPiece = coverer.GetAISearchTarget();
                    if (coveredPiece != null && !coveredPiece.IsNull) {
                        // Coverer valid then return
                        return coveredPiece;
                    }

                } else {
                    // If there are no covererer we can use it.. We will return next piece
                    bottomPiece = new AISearchController.AISearchTarget(dropperPiece.Bottom);
                }
            }
        }
        return bottomPiece;
    }

    /// <summary>
    /// A piece counts as valid if its coverer gives a target, or if its tile is destructible,
    /// targetable and not a drop tile.
    /// </summary>
    private bool IsValidBottom(AbstractBoardPiece bottomPiece) {
        // Confirm if we have any coverer
        BoardCoverer coverer = bottomPiece.coveredBy;
        if (coverer != null) {
            AISearchController.AISearchTarget coveredPiece = coverer.GetAISearchTarget();
            if (coveredPiece != null && !coveredPiece.IsNull) {
                return true;
            }
        }

        // The cast assumes every bottom piece is a Match3BoardPiece; any other type would throw
        // here.
        return bottomPiece != null && !(bottomPiece as Match3BoardPiece).cantBeTarget && bottomPiece.Tile != null && !bottomPiece.Tile.cantBeTarget
            && bottomPiece.Tile.isDestructible && !bottomPiece.Tile.tileType.Equals(dropTileType);
    }
}
