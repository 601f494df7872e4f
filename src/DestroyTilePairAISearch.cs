/*
 * Picks AI target tiles for a set of tile-destruction goals, one goal at a time. Goals enter
 * through the Add overloads, which drop nulls and keep insertion order, and Clear empties them.
 * GetCandidates walks the goals in that order and returns the shuffled valid tiles of the first
 * goal that is still pending and has any, so earlier goals take priority. GetTypeName only builds
 * a readable label listing the goals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

public class DestroyTilePairAISearch : AbstractAISearch {

    /// <summary>
    /// Order matters: GetCandidates tries goals front to back and stops at the first one that
    /// yields tiles.
    /// </summary>
    private List<DestroyTilesPair> destroyTilePairs = new List<DestroyTilesPair> ();

    public DestroyTilePairAISearch() : base() {
    }

    public override void Init(AISearchController _controller) {
        base.Init(_controller);
    }

    public virtual void Add(DestroyTilesPair destroyTilePair) {
        if (destroyTilePair != null) {
            destroyTilePairs.Add(destroyTilePair);
        }
    }

    public virtual void Add(List<DestroyTilesPair> _destroyTilePairs) {
        foreach (DestroyTilesPair pair in _destroyTilePairs) {
            if (pair != null) {
                destroyTilePairs.Add(pair);
            }
        }
    }

    public virtual void Clear() {
        destroyTilePairs.Clear();
    }

    /// <summary>
    /// Each goal becomes "family (name)", with " [color]" appended only when its tileColor is above
    /// zero, and entries are comma-joined after the base name; for two goals the result reads "base
    /// --&gt; family (name) [color],family (name)".
    /// </summary>
    public override string GetTypeName() {
        string extraInfo = string.Empty;
        for (int i = 0; i < destroyTilePairs.Count; i++) {
            int pairTileType = destroyTilePairs[i].tileType;
            string tileFamily = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(pairTileType);
            string tileName = Singleton<Match3Manager>.Instance.tileTypeAsset.GetNameByIndex(pairTileType);
            extraInfo += string.Format("{0} ({1})", tileFamily, tileName);

            if (destroyTilePairs[i].tileColor > 0) {
                string tileColor = Singleton<DordaTo>.Instance.colorTypes.GetName(destroyTilePairs[i].tileColor);
                extraInfo = string.Format("{0} [{1}]", extraInfo, tileColor);
            }

            if (i + 1 != destroyTilePairs.Count) {
                extraInfo += ",";
            }
        }
        return string.Format("{0} --> {1}", base.GetTypeName(), extraInfo);
    }

    /// <summary>
    /// Never returns null: with no goals, no pending goals or no valid tiles the result wraps an
    /// empty list.
    /// </summary>
    public override AISearchController.AISearchResult GetCandidates() {
        List<AbstractTile> candidates = new List<AbstractTile>();
        // If Destroy Pairs none, we don't need to do anything
        if (destroyTilePairs != null && destroyTilePairs.Count > 0) {
            List<AbstractTile> validCandidates = new List<AbstractTile>();
            foreach (DestroyTilesPair pair in destroyTilePairs) {

                // Goals whose Pending count is zero or below are already met and are skipped.
                if (pair.Pending > 0) {

                    // Search for specific Pair Ai
                    AbstractAction.AbstractActionData.TileSpawnInfo tileInfo = new AbstractAction.AbstractActionData.TileSpawnInfo(
                                                                                                                                  pair.tileType,
                                                                                                                                  pair.isByColor,
                                                                                                                                  pair.tileColor,
                                                                                                                                  false,
                                                                                                                                  false,
                                                                                                                                  false,
                                                                                                                                  true);
                    List<AbstractTile> tiles = Singleton<StarWarsUtils>.Instance.GetTilesOnBoard(tileInfo);

                    foreach (AbstractTile tile in tiles) {
                        // Tiles without a board piece, or whose piece fails IsValidTarget, are not
                        // offered.
                        if (tile != null && tile.BoardPiece != null && IsValidTarget(tile.BoardPiece)) {
                            validCandidates.Add(tile);
                        }
                    }
                }

                // Stopping here keeps only the first goal's tiles; for goals A (pending, no valid
                // tiles) and B (pending, four valid tiles), A adds nothing and the result is B's
                // four tiles shuffled.
                if (validCandidates.Count > 0) {
                    // Mix Obstacles and found at the same possition
                    validCandidates.Shuffle();
                    // Lets return NormalTiles
                    candidates.AddRange(validCandidates);
                    break;
                }
            }
        }
        return new AISearchController.AISearchResult(candidates);
    }
}
