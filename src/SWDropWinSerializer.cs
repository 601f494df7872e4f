/*
 * Reads a list of drop targets, each with a required number, for a goal that counts items. During
 * play it replaces thumbnails with atlas sprites, but only for type-based targets. GetData reports
 * each target's number and thumbnail. UpdateWinCondition copies clones of the pairs onto a new
 * SWDropWinCondition component and registers it with MultipleWinConditions.
 */
using Core.Json.Levels.WinConditionsSerializer;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

[Serializable]
public class SWDropWinSerializer : AbstractWinConditionSerializer, ICloneable
{
    /// <summary>
    /// Target order is kept through GetData, Clone and UpdateWinCondition, so index i means the
    /// same target in all three.
    /// </summary>
    public List<DestroyTilesPair> destroyTiles;

    public SWDropWinSerializer()
    {
        destroyTiles = new List<DestroyTilesPair>();
    }

    public override WinConditionData GetData()
    {
        // Slot i receives pair i's number and thumbnail; an empty list leaves every slot as the
        // constructor made it.
        WinConditionData data = new WinConditionData(destroyTiles.Count);
        data.title = "win_cond_title_drop";
        data.text = "Help Rey and BB-8 collect scrap metal";
        data.icon = "Dropper";
        data.showQuantity = true;

        for (int i = 0; i < destroyTiles.Count; i++)
        {
            data.quantity[i] = destroyTiles[i].number;
            data.thumbnails[i] = destroyTiles[i].specificTileThumbnail;
        }

        return data;
    }

    public override object Clone()
    {
        SWDropWinSerializer clone = new SWDropWinSerializer();
        // Clone replaces the constructor's list with a new one, then adds one cloned pair per
        // original.
        clone.destroyTiles = new List<DestroyTilesPair>();
        foreach (DestroyTilesPair pair in destroyTiles)
            clone.destroyTiles.Add(pair.Clone() as DestroyTilesPair);

        return clone;
    }

    public override Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer Deserialize(object winDropSerializer, object thumbnailsPath)
    {
        // A missing "destroyTiles" key throws, while a value that is not a dictionary array
        // becomes null and keeps the current list.
        Dictionary<string, object>[] deserDestroyTiles = (winDropSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[];
        string spriteName = string.Empty;

        if (deserDestroyTiles != null)
        {
            // The list is rebuilt, so a second Deserialize replaces the targets rather than adding
            // to them.
            destroyTiles = new List<DestroyTilesPair>();
            foreach (Dictionary<string, object> deserTile in deserDestroyTiles)
            {
                DestroyTilesPair dTile = DestroyTilesPairDeserializer.Execute(deserTile, thumbnailsPath);
                // Only type-based targets get an atlas thumbnail, and only while playing, because
                // the DordaTo singleton is used; colour targets keep whatever the deserializer
                // set.
                if(dTile.isByColor == false && Application.isPlaying == true)
                {
                    spriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(dTile.tileType);
                    dTile.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName);
                }
                destroyTiles.Add(dTile);
            }
        }

        return this;
    }

    public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
    {
        GameObject newWin01 = new GameObject("SWDropWinCondition");
        newWin01.transform.SetParent(multipleWinCondition.transform);
        SWDropWinCondition winCollectorTiles = newWin01.AddComponent<SWDropWinCondition>();
        // Each pair is cloned into an array of the same length, in list order.
        winCollectorTiles.destroyTiles = new DestroyTilesPair[destroyTiles.Count];
        for (int i = 0; i < destroyTiles.Count; i++)
            winCollectorTiles.destroyTiles[i] = destroyTiles[i].Clone() as DestroyTilesPair;

        multipleWinCondition.winConditionsList.Add(winCollectorTiles);
    }
}
