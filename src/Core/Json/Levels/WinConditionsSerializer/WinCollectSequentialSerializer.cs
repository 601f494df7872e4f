/*
 * Holds an ordered list of tile targets for a sequential collect goal. Deserialize fills the list
 * from a parsed level dictionary, GetData turns it into a UI summary, and UpdateWinCondition
 * copies it onto a new WinCollectTilesSequential component under the MultipleWinConditions object.
 * Until Deserialize runs, the list is the empty one made by the constructor. Clone and
 * UpdateWinCondition both store the result of each pair's own Clone rather than the same pair
 * reference.
 */
using Core.Json.Levels.WinConditionsSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

namespace Core.Json.Levels.WinConditionsSerializer
{
    [Serializable]
    public class WinCollectSequentialSerializer : AbstractWinConditionSerializer, ICloneable
    {
        public List<DestroyTilesPair> destroyTiles;

        public WinCollectSequentialSerializer()
        {
            destroyTiles = new List<DestroyTilesPair>();
        }

        public override WinConditionData GetData()
        {
            // Slot i of quantity and thumbnails mirrors pair i, so the arrays built from the count
            // must be at least that long. With an empty list the loop writes nothing.
            WinConditionData data = new WinConditionData(destroyTiles.Count);
            data.text = "Match the droid circuits";
            for (int i = 0; i < destroyTiles.Count; i++)
            {
                data.quantity[i] = destroyTiles[i].number;
                data.thumbnails[i] = destroyTiles[i].specificTileThumbnail;
            }

            return data;
        }

        public override object Clone()
        {
            WinCollectSequentialSerializer clone = new WinCollectSequentialSerializer();
            clone.destroyTiles = new List<DestroyTilesPair>();
            foreach (DestroyTilesPair pair in destroyTiles)
                clone.destroyTiles.Add(pair.Clone() as DestroyTilesPair);

            return clone;
        }

        public override AbstractWinConditionSerializer Deserialize(object winCollectSerializer, object thumbnailsPath)
        {
            // A missing "destroyTiles" key makes the indexer throw. A value that is not a
            // dictionary array becomes null through the as-cast, and the current list is then
            // kept.
            Dictionary<string, object>[] deserDestroyTiles = (winCollectSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[];
            if (deserDestroyTiles != null)
            {
                // A fresh list replaces the old one, so a second call replaces the targets instead
                // of appending to them.
                destroyTiles = new List<DestroyTilesPair>();
                for (int i = 0; i < deserDestroyTiles.Length; i++)
                    destroyTiles.Add(DestroyTilesPairDeserializer.Execute(deserDestroyTiles[i], thumbnailsPath));
            }

            return this;
        }

        public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
        {
            GameObject newWin01 = new GameObject("WinCollectTilesSequential");
            newWin01.transform.SetParent(multipleWinCondition.transform);
            WinCollectTilesSequential winCollectorTiles = newWin01.AddComponent<WinCollectTilesSequential>();
            // The component gets an array of the same length as the list, filled with per-pair
            // clones in the same order.
            winCollectorTiles.destroyTiles = new DestroyTilesPair[destroyTiles.Count];
            for (int i = 0; i < destroyTiles.Count; i++)
                winCollectorTiles.destroyTiles[i] = destroyTiles[i].Clone() as DestroyTilesPair;

            // Registering the component in winConditionsList is what connects it to the parent's
            // set of goals.
            multipleWinCondition.winConditionsList.Add(winCollectorTiles);
        }
    }
}
