/*
 * Reads a hidden-symbol goal: how many symbols to find and the name of the sprite that represents
 * them. During play, Deserialize resolves that sprite either through Resources or from a sprite
 * array. GetData exposes the count and sprite in slot 0, and UpdateWinCondition copies them onto a
 * new WinFindSymbols component.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.WinConditionsSerializer;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

public class SWFindSymbolsSerializer : AbstractWinConditionSerializer
{
    public int quantity;
    public Sprite thumbnail;
    public string spriteName;

    public SWFindSymbolsSerializer() { }

    public override WinConditionData GetData()
    {
        WinConditionData data = new WinConditionData(1);
        data.title = "win_cond_hidden_tiles";
        data.showQuantity = true;
        // The count appears as the single shown quantity; no text or icon is set here.
        data.quantity[0] = quantity;
        data.thumbnails[0] = thumbnail;

        return data;
    }

    public override Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
    {
        // A missing key gives 0 or an empty name, and a present value of the wrong type throws on
        // the cast.
        quantity = (winConditionSerializer as Dictionary<string, object>).ContainsKey("quantity") ? (int)(winConditionSerializer as Dictionary<string, object>)["quantity"] : 0;
        spriteName = (winConditionSerializer as Dictionary<string, object>).ContainsKey("spriteName") ? (string)(winConditionSerializer as Dictionary<string, object>)["spriteName"] : string.Empty;
        // Outside play mode no lookup happens, and the thumbnail keeps its previous value, which
        // is null on a new instance.
        if (Application.isPlaying)
        {
            // Unlike the other serializers, the path string is not used as a prefix here;
            // spriteName alone is the Resources path. With a Sprite[], the last sprite with a
            // matching name wins.
            if (thumbnailsPath is string)
                thumbnail = Resources.Load<Sprite>(spriteName);
            else if (thumbnailsPath is Sprite[])
            {
                foreach (Sprite sprite in thumbnailsPath as Sprite[])
                    if (sprite.name == spriteName)
                        thumbnail = sprite;
            }
        }

        return this;
    }

    public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
    {
        GameObject newWin01 = new GameObject("SWFindSymbolWinCondition");
        newWin01.transform.SetParent(multipleWinCondition.transform);
        WinFindSymbols battleGoal = newWin01.AddComponent<WinFindSymbols>();
        // quantity becomes the number of targets to find, and the resolved sprite becomes the
        // goal's thumbnail.
        battleGoal.targetDroidsToFind = quantity;
        battleGoal.goalThumbnail = thumbnail;
        multipleWinCondition.winConditionsList.Add(battleGoal);
    }
}
