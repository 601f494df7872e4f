/*
 * Reads destroy targets together with a parallel list of flags, one per target, named
 * tilesWillFlyToUI. Deserialize pairs the flags with the targets by position. During play it also
 * sets each target's thumbnail from the DordaTo atlas, looked up by tile type or by colour.
 * GetData reports the targets with a zero quantity. UpdateWinCondition copies both lists as arrays
 * onto a new WinDestroyTiles component and registers it with MultipleWinConditions.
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
    public class WinDestroyTilesSerializer : AbstractWinConditionSerializer, ICloneable
    {
        private static TileTypeAsset typeAsset;

        public List<DestroyTilesPair> destroyTiles;
        /// <summary>
        /// Entry i belongs to destroyTiles[i]; Deserialize, UpdateWinCondition and Clone keep the
        /// two lists the same length and order.
        /// </summary>
        public List<bool> tilesWillFlyToUI;

        public WinDestroyTilesSerializer()
        {
            destroyTiles = new List<DestroyTilesPair>();
            tilesWillFlyToUI = new List<bool>();
        }

        public override WinConditionData GetData()
        {
            WinConditionData data = new WinConditionData(destroyTiles.Count);
            data.showQuantity = true;
            data.title = "win_cond_title_destroy";
            data.text = "Destroy";
            data.icon = "Destroy";
            for (int i = 0; i < destroyTiles.Count; i++)
            {
                // Quantity is always 0 here. color carries tileColor for colour targets and
                // tileType otherwise, so hasColor[i] tells which of the two a reader is looking
                // at.
                data.quantity[i] = 0;
                data.hasColor[i] = destroyTiles[i].isByColor;
                if (data.hasColor[i])
                    data.color[i] = destroyTiles[i].tileColor;
                else
                    data.color[i] = destroyTiles[i].tileType;

                data.thumbnails[i] = destroyTiles[i].specificTileThumbnail;
            }

            return data;
        }

        public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
        {
            string spriteName = string.Empty;
            // A null input returns the object unchanged. The "destroyTiles" value must be exactly
            // a Dictionary<string, object>[]; any other runtime type skips the loop, and a missing
            // key throws. Neither list is cleared, so each call appends to what is already there.
            if (winConditionSerializer != null && (winConditionSerializer as Dictionary<string, object>)["destroyTiles"].GetType() == typeof(Dictionary<string, object>[]))
            {
                // index counts only non-null entries. For entries [a, null, b] and flags [true,
                // false, true], a gets true and b gets false.
                int index = 0;
                DestroyTilesPair dTile;
                foreach (Dictionary<string, object> dict in (winConditionSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[])
                {
                    if (dict != null)
                    {
                        dTile = DestroyTilesPairDeserializer.Execute(dict, thumbnailsPath);
                        // Unlike the collect serializer, every target is re-thumbnailed during
                        // play, with no exception for any family type.
                        if(Application.isPlaying)
                        {
                            if (dTile.isByColor == false)
                            {
                                spriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(dTile.tileType);
                            }
                            else
                            {
                                spriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromColor(dTile.tileColor);
                            }
                            dTile.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName);
                        }
                        destroyTiles.Add(dTile);
                        // The flags array is re-read on every pass. It must be a bool[] with at
                        // least as many entries as there are non-null targets, or the cast or the
                        // index throws.
                        tilesWillFlyToUI.Add(((bool[])(winConditionSerializer as Dictionary<string, object>)["tilesWillFlyToUI"])[index]);
                        index++;
                    }
                }
            }

            return this;
        }

        public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
        {
            GameObject winDestroyTilesGo = new GameObject("WinDestroyTiles");
            winDestroyTilesGo.transform.SetParent(multipleWinCondition.transform);
            WinDestroyTiles winDestroyTiles = winDestroyTilesGo.AddComponent<WinDestroyTiles>();
            // The pairs are copied through ListExtensions.CloneList and then turned into an array,
            // so the component does not hold the serializer's own List.
            winDestroyTiles.destroyTiles = ListExtensions.CloneList<DestroyTilesPair>(destroyTiles).ToArray();
            // The flags are copied element by element into a new array of the same length.
            winDestroyTiles.tilesWillFlyToUI = new bool[tilesWillFlyToUI.Count];
            for (int i = 0; i < tilesWillFlyToUI.Count; i++)
                winDestroyTiles.tilesWillFlyToUI[i] = tilesWillFlyToUI[i];
            multipleWinCondition.winConditionsList.Add(winDestroyTiles);
        }

        public override object Clone()
        {
            // The constructor already creates empty lists, so Clone appends to them in the
            // original order.
            WinDestroyTilesSerializer clone = new WinDestroyTilesSerializer();
            foreach (bool bFlyValue in tilesWillFlyToUI)
                clone.tilesWillFlyToUI.Add(bFlyValue);
            foreach (DestroyTilesPair pair in destroyTiles)
                clone.destroyTiles.Add(pair.Clone() as DestroyTilesPair);

            return clone;
        }
    }
}
