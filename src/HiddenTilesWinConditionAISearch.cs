/*
 * Targets illuminable layered pieces only while buried symbols still have pieces left to uncover.
 * Init finds the scene's BurriedSymbolCreatorController and subscribes to its creation event, so
 * only symbols created after Init are recorded, and the finalizer unsubscribes.
 * GetWinConditionCandidates checks the recorded symbols and delegates to IlluminableAISearch when
 * any has PendingPiecesCount above zero, otherwise it returns an empty result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public class HiddenTilesWinConditionAISearch : AbstractWinConditionAISearch {

    private BurriedSymbolCreatorController burriedCreator;
    private IlluminableAISearch illuminableAISearch = new IlluminableAISearch();
    private List<BurriedSymbol> hiddenTiles = new List<BurriedSymbol>();

    public HiddenTilesWinConditionAISearch() : base() {
    }

    public override void Init(AbstractWinCondition _winCondition, AISearchController _controller) {
        base.Init(_winCondition, _controller);

        // Get curried Controller and wait for BurriedSymbols creattion
        burriedCreator = UnityEngine.Object.FindObjectOfType<BurriedSymbolCreatorController>();
        burriedCreator.OnBurriedSymbolCreated += HandleAction;
    }

    ~HiddenTilesWinConditionAISearch() {
        burriedCreator.OnBurriedSymbolCreated -= HandleAction;
    }


    private void HandleAction(BurriedSymbol burriedSymbol) {
        if (burriedSymbol != null) {
            hiddenTiles.Add(burriedSymbol);
        }
    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {

        bool hasPendingBurried = false;
        foreach (BurriedSymbol hidden in hiddenTiles) {
            // One pending symbol is enough; counts of 0, 0 and 2 make the search return
            // layered-piece candidates.
            if (hidden.PendingPiecesCount > 0) {
                hasPendingBurried = true;
                break;
            }
        }

        if (hasPendingBurried) {
            return illuminableAISearch.GetCandidates();
        } else {
            return new AISearchController.AISearchResult();
        }
    }
}
