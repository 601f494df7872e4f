using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Builds one tile search per pending collect pair, cloned from the default search of that tile's
/// family.
/// </summary>
public class CollectTilesWinConditionAISearch : AbstractWinConditionAISearch {

    private List<CollectTilesPair> collectPairs = new List<CollectTilesPair> ();

    public CollectTilesWinConditionAISearch() : base() {
    }

    public override void Init(AbstractWinCondition winCondition, AISearchController _controller) {
        base.Init(winCondition, _controller);

        // Get Win Condition
        object[] win_conditions = winCondition.GetCondition();
        foreach (object condition in win_conditions) {
            // The cast runs before the null check, so a condition of any other type throws here
            // and never reaches the warning.
            DestroyTilesPair[] pairs = (DestroyTilesPair[])condition;
            if (condition != null) {

                // Pending counters need to be ext from 0, if not
                // then we counter will never end and we will have undesidered behaviors
                foreach (DestroyTilesPair pair in pairs) {
                    // Pairs already done are skipped so their searches are never built.
                    if (pair.Pending > 0) {

                        // The family is taken from the pair when it matches by family, and
                        // otherwise looked up from its tile type.
                        string tileFamily = pair.isByFamily ? pair.familyType : Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(pair.tileType);

                        // Once we have created pairs we need to creare their ai. Default creation search by family type
                        // and for CollectTilesWinCondition we use NormalTileAI so we can find specific tiles like TOYS_1
                        AISearchController.AISearchPriority defSearch = controller.GetDefaultAISearch(tileFamily);
                        // Families whose default search is missing or not a NormalTileAISearch get
                        // no entry and are never aimed at.
                        if (defSearch != null && defSearch.aiSearch != null && defSearch.aiSearch is NormalTileAISearch) {
                            NormalTileAISearch normalSearch = defSearch.aiSearch as NormalTileAISearch;
                            // This is Full - Clone search and can explore other triggers linked
                            AbstractAction.AbstractActionData.TileSpawnInfo tileInfo = normalSearch.GetTileInfo();
                            tileInfo.tileType = pair.tileType;
                            tileInfo.isByColor = pair.isByColor;
                            tileInfo.tileColor = pair.tileColor;
                            tileInfo.isByFamily = pair.isByFamily;
                            tileInfo.familyType = pair.familyType;

                            // Enable exploring linked triggers which will only be allowed if tile is by color
                            tileInfo.findTriggersIfColor = true;

                            // Create the value to ai search and add it to collectionAISearchPairs
                            normalSearch.Init(tileInfo, _controller);
                            // Pairs are matched with their searches so each search stops once its
                            // own pair has no pending count left.
                            CollectTilesPair collectPair = new CollectTilesPair(normalSearch, pair);
                            collectPairs.Add(collectPair);
                        }
                    }
                }

            } else {
                Debug.LogWarning("[CollectTilesWinConditionAISearch] Win Condition is null");
            }
        }
    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {
        return GetCandidates();
    }

    /// <summary>
    /// Merges the results of all pairs; a finished pair gives null to Add.
    /// </summary>
    public override AISearchController.AISearchResult GetCandidates() {

        AISearchController.AISearchResult allCandidates = new AISearchController.AISearchResult();
        foreach (CollectTilesPair pair in collectPairs) {
            allCandidates.Add(pair.GetCandidates());
        }

        // We return plain list
        return allCandidates;
    }

    /// <summary>
    /// Debug label listing each pair's family, with its color name when tileColor is above zero.
    /// </summary>
    public override string GetTypeName() {
        string extraInfo = string.Empty;
        for (int i = 0; i < collectPairs.Count; i++) {
            DestroyTilesPair pair = collectPairs[i].destroyPair;
            string tileFamily = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(pair.tileType);
            if (pair.tileColor > 0) {
                string tileColor = Singleton<ObnoNex.AppManager.DordaTo>.Instance.colorTypes.GetName(pair.tileColor);
                extraInfo += string.Format("{0} ({1})", tileFamily, tileColor);
            } else {
                extraInfo += tileFamily;
            }
            if (i + 1 != collectPairs.Count) {
                extraInfo += ",";
            }
        }

        return string.Format("{0} --> {1}", base.GetTypeName(), extraInfo);
    }

    public class CollectTilesPair {

        public AbstractAISearch aiSearch;
        public DestroyTilesPair destroyPair;

        public CollectTilesPair(AbstractAISearch _aiSearch, DestroyTilesPair _destroyPair) {
            aiSearch = _aiSearch;
            destroyPair = _destroyPair;
        }

        /// <summary>
        /// Returns null rather than an empty result once Pending reaches zero.
        /// </summary>
        public AISearchController.AISearchResult GetCandidates() {
            AISearchController.AISearchResult result = null;
            if (destroyPair.Pending > 0) {
                result = aiSearch.GetCandidates();
            }
            return result;
        }
    }
}
