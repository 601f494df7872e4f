/*
 * Reads one score threshold from "scoreTier", shows it in the UI summary as "Get N points" with
 * quantity N, and builds an SWWinScore component whose three star targets all equal that
 * threshold. UpdateWinCondition also writes the same value into the parent's three tier fields.
 */
using Core.Json.Levels.WinConditionsSerializer;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System;
using UnityEngine;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

namespace Core.Json.Levels.WinConditionsSerializer
{
    [Serializable]
    public class WinScoreSerializer : AbstractWinConditionSerializer, ICloneable
    {
        public int scoreTier;

        public WinScoreSerializer()
        {
            scoreTier = 0;
        }

        public override WinConditionData GetData()
        {
            WinConditionData data = new WinConditionData(1);
            data.title = "win_cond_title_score";
            // A scoreTier of 5000 gives the text "Get 5000 points" and quantity 5000.
            data.text = "Get " + scoreTier + " points";
            data.icon = "Score";
            data.showQuantity = true;
            data.quantity[0] = scoreTier;
            // Uses the atlas sprite named "Empty" as the thumbnail; if there is none, the slot
            // stays unset. This needs the DordaTo instance even outside play.
            for (int i = 0; i < Singleton<DordaTo>.Instance.atlasLoader.gameSprites.Length; i++)
                if (Singleton<DordaTo>.Instance.atlasLoader.gameSprites[i].name == "Empty")
                {
                    data.thumbnails[0] = Singleton<DordaTo>.Instance.atlasLoader.gameSprites[i];
                    break;
                }

            return data;
        }

        public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
        {
            // The value is unboxed directly, so a missing key or a non-int value throws.
            scoreTier = (int)(winConditionSerializer as System.Collections.Generic.Dictionary<string, object>)["scoreTier"];

            return this;
        }

        public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
        {
            GameObject winScoreGo = new GameObject("SWWinScore");
            winScoreGo.transform.SetParent(multipleWinCondition.transform);
            SWWinScore winScore = winScoreGo.AddComponent<SWWinScore>();
            // The chained assignment sets all six fields to scoreTier. With 5000, tier1, tier2 and
            // tier3 and the one-, two- and three-star targets all become 5000.
            multipleWinCondition.tier1 = multipleWinCondition.tier2 = multipleWinCondition.tier3 = winScore.targetScore1Stars = winScore.targetScore2Stars = winScore.targetScore3Stars = scoreTier;
            multipleWinCondition.winConditionsList.Add(winScore);
        }

        public override object Clone()
        {
            return new WinScoreSerializer { scoreTier = this.scoreTier };
        }
    }
}
