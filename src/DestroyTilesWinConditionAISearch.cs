using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Sends every destroy pair into one DestroyTilePairAISearch, so the earlier pairs take priority.
/// </summary>
public class DestroyTilesWinConditionAISearch : AbstractWinConditionAISearch {

    // In this case we dont have to follow DestroyPairs because there are not prioiryu so we can follow
    // them as a single group
    private DestroyTilePairAISearch destroyTileSearch = new DestroyTilePairAISearch();

    public DestroyTilesWinConditionAISearch() : base() {
    }

    public override void Init(AbstractWinCondition winCondition, AISearchController _controller) {
        base.Init(winCondition, _controller);

        // Get Win Condition
        object[] win_conditions = winCondition.GetCondition();
        foreach (object condition in win_conditions) {
            DestroyTilesPair[] pairs = (DestroyTilesPair[])condition;
            // Null or empty pair arrays are skipped; null entries are also dropped by Add.
            if (pairs != null && pairs.Length > 0) {
                foreach (DestroyTilesPair pair in pairs) {
                    destroyTileSearch.Add(pair);
                }
            }
        }
        // Runs after all pairs are added.
        destroyTileSearch.Init(_controller);

    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {
        return destroyTileSearch.GetCandidates();
    }

    public override string GetTypeName() {
        return destroyTileSearch.GetTypeName();
    }
}
