/*
 * Offers the auxiliary board piece of each cage panel that is the parent of an auxiliary tile, if
 * that piece passes IsValidTarget, in shuffled order.
 */
using System.Collections.Generic;
using UnityEngine;

public class AuxiliarPanelAISearch : AbstractAISearch
{
    public override AISearchController.AISearchResult GetCandidates()
    {
        var candidates = new List<AbstractBoardPiece>();

        // Each auxiliary tile's transform parent is checked for a CagePanel; tiles without one add
        // nothing.
        foreach (AuxiliarTile auxTile in AuxiliarTile.allAuxiliarTiles)
        {
            var cage = auxTile.gameObject.transform.parent.GetComponent<CagePanel>();
            if (cage != null && cage.auxiliarTile != null && this.IsValidTarget(cage.auxiliarBoardPiece))
            {
                candidates.Add(cage.auxiliarBoardPiece);
            }
        }

        if (candidates.Count > 0)
        {
            candidates.Shuffle();
        }

        return new AISearchController.AISearchResult(candidates);
    }
}
