/*
 * GetCandidates always returns a new, empty result, so this search offers no targets; Init only
 * passes the controller to the base class.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class HiddenTileAISearch : AbstractAISearch {

    private List<BurriedSymbol> hiddenTiles;

    public HiddenTileAISearch() : base() {
    }

    public override void Init(AISearchController _controller) {
        base.Init(_controller);
    }

    public override AISearchController.AISearchResult GetCandidates() {
        return new AISearchController.AISearchResult();
    }
}
