/*
 * Collects every layered board piece that can still be targeted and returns them in random order.
 * GetCandidates fetches pieces by type from StarWarsUtils and filters each through IsValidTarget,
 * which adds to the base checks that the piece is not marked cantBeTarget and still has at least
 * one layer.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class IlluminableAISearch : AbstractAISearch {

    public IlluminableAISearch() : base() {
    }

    public override AISearchController.AISearchResult GetCandidates() {

        List<AbstractBoardPiece> candidates = new List<AbstractBoardPiece>();

        List<AbstractBoardPiece> pieces = Singleton<StarWarsUtils>.Instance.GetBoardPieces<LayeredBoardPiece>();
        if (pieces != null && pieces.Count > 0) {
            foreach (AbstractBoardPiece piece in pieces) {
                LayeredBoardPiece layeredBoardPiece = (LayeredBoardPiece)piece;
                if (IsValidTarget(layeredBoardPiece)) {
                    candidates.Add(layeredBoardPiece);
                }
            }
        }

        if (candidates.Count > 0) {
            candidates.Shuffle();
        }
        return new AISearchController.AISearchResult(candidates);
    }

    protected override bool IsValidTarget(AbstractBoardPiece piece) {
        // A piece whose NumLayers has reached zero is excluded from the candidates.
        return base.IsValidTarget(piece) && !(piece as LayeredBoardPiece).cantBeTarget && (piece as LayeredBoardPiece).NumLayers > 0;
    }
}
