/*
 * Reads a list of tile targets for a collect goal, where each target is matched either by tile
 * type or by colour. While the game is playing, Deserialize also replaces each non-"Trigger"
 * target's thumbnail with an atlas sprite taken from the DordaTo singleton, looked up by type or
 * by colour. GetData builds the UI summary, and its text depends on whether the first target is a
 * colour target. UpdateWinCondition copies clones of the pairs onto a new WinCollectTiles
 * component and registers it with MultipleWinConditions.
 */
using Core.Json.Levels.WinConditionsSerializer;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

namespace Core.Json.Levels.WinConditionsSerializer
{
    [Serializable]
    public class WinCollectSerializer : AbstractWinConditionSerializer, ICloneable
    {
        public List<DestroyTilesPair> destroyTiles;

        public WinCollectSerializer()
        {
            destroyTiles = new List<DestroyTilesPair>();
        }

        public override WinConditionData GetData()
        {
            WinConditionData data = new WinConditionData(destroyTiles.Count);
            data.title = "win_cond_title_collect";
            data.showQuantity = true;
            for (int i = 0; i < destroyTiles.Count; i++)
            {
                // Colour is written only for colour targets. Other slots keep whatever hasColor
                // and color values the WinConditionData constructor gave them.
                if (destroyTiles[i].isByColor)
                {
                    data.hasColor[i] = true;
                    data.color[i] = destroyTiles[i].tileColor;
                }
                
                data.quantity[i] = destroyTiles[i].number;
                data.thumbnails[i] = destroyTiles[i].specificTileThumbnail;
            }

            // Only target 0 and the hasColor array length choose the text. For a single colour
            // target whose colour is 3, the text names colour 3 through colorTypes.GetName. With
            // two or more slots it uses the generic phrase, whatever the later targets are.
            if (data.hasColor[0])
            {
                if (data.hasColor.Length > 1)
                    data.text = "Collect all circuits";
                else
                    data.text = "Collect all " + Singleton<DordaTo>.Instance.colorTypes.GetName(data.color[0]) + " circuits";
            }
            else
                data.text = "Collect All";

            data.icon = "Collect";

            return data;
        }

        public override object Clone()
        {
            WinCollectSerializer clone = new WinCollectSerializer();
            clone.destroyTiles = new List<DestroyTilesPair>();
            foreach (DestroyTilesPair pair in destroyTiles)
                clone.destroyTiles.Add(pair.Clone() as DestroyTilesPair);

            return clone;
        }

        public override AbstractWinConditionSerializer Deserialize(object winCollectSerializer, object thumbnailsPath)
        {
            // A missing "destroyTiles" key throws. A value of any other type becomes null, and the
            // existing list is left unchanged.
            Dictionary<string, object>[] deserDestroyTiles = (winCollectSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[];
            if (deserDestroyTiles != null)
            {
                // The list is replaced, not extended, so repeated calls do not pile up targets.
                destroyTiles = new List<DestroyTilesPair>();
                foreach (Dictionary<string, object> deserTile in deserDestroyTiles)
                {
                    DestroyTilesPair dTile = DestroyTilesPairDeserializer.Execute(deserTile, thumbnailsPath);
                    destroyTiles.Add(dTile);
                    // Outside play mode the singleton is never touched, so thumbnails keep what
                    // DestroyTilesPairDeserializer set. Targets whose family is "Trigger" keep
                    // theirs in every mode.
                    if (Application.isPlaying && !dTile.familyType.Equals("Trigger"))
                    {
                        string spriteName;
                        if (!dTile.isByColor)
                        {
                            // Type targets look up the sprite name by tileType, and colour targets
                            // by tileColor. Both names then go through the same atlas lookup
                            // below.
                            spriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(dTile.tileType);
                        }
                        else
                        {
                            spriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromColor(dTile.tileColor);
                        }

                        // This overwrites any thumbnail the deserializer set from thumbnailsPath.
                        dTile.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName);
                    }
                }
            }

            return this;
        }

        public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
        {
            GameObject newWin01 = new GameObject("WinCollectTiles");
            newWin01.transform.SetParent(multipleWinCondition.transform);
            WinCollectTiles winCollectorTiles = newWin01.AddComponent<WinCollectTiles>();
            // Each pair is cloned into the component's array in list order.
            winCollectorTiles.destroyTiles = new DestroyTilesPair[destroyTiles.Count];
            for (int i = 0; i < destroyTiles.Count; i++)
                winCollectorTiles.destroyTiles[i] = destroyTiles[i].Clone() as DestroyTilesPair;

            multipleWinCondition.winConditionsList.Add(winCollectorTiles);
        }
    }
}
