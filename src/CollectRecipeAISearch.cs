/*
 * Builds its candidates from tile pairs gathered at Init: one from each collect-tiles controller
 * and one from each CollectTileAction in the scene. The pairs are added to an inner pair-destroy
 * search, which is then initialised with the same controller and answers every GetCandidates call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectRecipeAISearch : AbstractAISearch
{
    DestroyTilePairAISearch destroyTileSearch = new DestroyTilePairAISearch();

    public override void Init(AISearchController _controller)
    {
        base.Init(_controller);

        var tilePairs = new List<DestroyTilesPair>();

        foreach (var collecTilesActionController in CollectTilesActionController.allCollectTilesActionController)
        {
            tilePairs.Add(collecTilesActionController.tilePair);
        }

        var actions = GameObject.FindObjectsOfType<CollectTileAction>().ToList();

        foreach (var action in actions)
        {
            tilePairs.Add(action.editorData.destroyData);
        }
      
        this.destroyTileSearch.Add(tilePairs);
        this.destroyTileSearch.Init(_controller);
    }

    public override AISearchController.AISearchResult GetCandidates()
    {
        return destroyTileSearch.GetCandidates();
    }
}
