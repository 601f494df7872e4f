/*
 * Describes a versus goal: how many battle pieces must be owned, the keys of the two players, and
 * an optional thumbnail. Deserialize reads each value only when its key is present and otherwise
 * falls back to a fixed default. The thumbnail is resolved from a nested dictionary's "name",
 * either as a Resources path suffix or by matching a sprite array. GetData and UpdateWinCondition
 * pass these values on unchanged to the UI summary and to a new SWBattleModeWinCondition
 * component.
 */
using Core.Json.Levels.WinConditionsSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

public class SWBattleModeWinSerializer : AbstractWinConditionSerializer, ICloneable
{
    /// <summary>
    /// 50 applies only to an instance that is never deserialized; Deserialize sets 0 when
    /// "quantity" is absent.
    /// </summary>
    public int quantity = 50;
    public string player01Key;
    public string player02Key;
    public Sprite thumbnail = null;

    public SWBattleModeWinSerializer()
    {
    }

    public override WinConditionData GetData()
    {
        WinConditionData data = new WinConditionData();
        data.title = "win_cond_title_versus";
        // Before Deserialize, player02Key is null, and the text is just "Defeat ".
        data.text = "Defeat " + player02Key;
        data.icon = "Versus";
        data.quantity[0] = quantity;
        data.thumbnails[0] = thumbnail;
        data.showQuantity = true;

        return data;
    }

    public override Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
    {
        // Each key is optional, but a present value is cast directly, so a value of the wrong type
        // throws.
        quantity = (winConditionSerializer as Dictionary<string, object>).ContainsKey("quantity") ? (int)(winConditionSerializer as Dictionary<string, object>)["quantity"] : 0;
        player01Key = (winConditionSerializer as Dictionary<string, object>).ContainsKey("player01Key") ? (string)(winConditionSerializer as Dictionary<string, object>)["player01Key"] : "Rey";
        player02Key = (winConditionSerializer as Dictionary<string, object>).ContainsKey("player02Key") ? (string)(winConditionSerializer as Dictionary<string, object>)["player02Key"] : "Teedo";
        // A dictionary without a "thumbnail" key skips the thumbnail.
        if ((winConditionSerializer as Dictionary<string, object>).ContainsKey("thumbnail") && (winConditionSerializer as Dictionary<string, object>)["thumbnail"] != null)
        {
            // The "thumbnail" value must be a dictionary that holds "name". With a string path,
            // the path plus the name is loaded from Resources. With a Sprite[], the last sprite
            // whose name matches is used.
            if (thumbnailsPath is string)
                thumbnail = Resources.Load<Sprite>((thumbnailsPath as string) + ((winConditionSerializer as Dictionary<string, object>)["thumbnail"] as Dictionary<string, object>)["name"]);
            else if (thumbnailsPath is Sprite[])
            {
                foreach (Sprite sprite in thumbnailsPath as Sprite[])
                    if (sprite.name == ((winConditionSerializer as Dictionary<string, object>)["thumbnail"] as Dictionary<string, object>)["name"] as string)
                        thumbnail = sprite;
            }
        }

        return this;
    }

    public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
    {
        GameObject newWin01 = new GameObject("SWBattleModeWinCondition");
        newWin01.transform.SetParent(multipleWinCondition.transform);
        SWBattleModeWinCondition battleGoal = newWin01.AddComponent<SWBattleModeWinCondition>();
        // quantity becomes the number of battle pieces the component requires.
        battleGoal.battlePiecesToOwn = quantity;
        battleGoal.goalThumbnail = thumbnail;
        battleGoal.player01Key = player01Key;
        battleGoal.player02Key = player02Key;
        multipleWinCondition.winConditionsList.Add(battleGoal);
    }

    public override object Clone()
    {
        // The clone shares the same sprite reference rather than loading it again.
        return new SWBattleModeWinSerializer
        {
            player01Key = player01Key,
            player02Key = player02Key,
            quantity = quantity,
            thumbnail = thumbnail
        };
    }
}
