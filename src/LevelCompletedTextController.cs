/*
 * Builds the localized goal sentence for a completed level from the level's win conditions.
 * Inspector tables map win-condition kinds, tile types and player keys to localization keys.
 * GetText uses a generic phrase when there are several conditions and a special phrase for
 * illuminable goals; other conditions get a per-kind phrase. If that phrase has a format
 * placeholder, it is filled with an item name looked up through the tables. Whenever a lookup
 * comes back empty, the generic phrase is used instead. Each key is lowercased and resolved
 * through the localization service of the shared singleton.
 */
using System.Collections.Generic;
using ObnoNex.AppManager;
using ObnoNex.Game;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;
using UnityEngine;

[System.Serializable]
public class LevelCompletedPhraseByWinCondConfig
{
    public LevelCompletedWinCondType winCondType;
    public string phrase;
}

[System.Serializable]
public class LevelCompletedNameByWinCondConfig
{
    public LevelCompletedWinCondType winCondType;
    public string name;
}

[System.Serializable]
public class LevelCompletedNameByTileTypeConfig
{
    [TileType]
    public int tileType;
    public string name;
}

[System.Serializable]
public class LevelCompletedNameByPlayerKeyConfig
{
    public string playerKey;
    public string name;
}

public class LevelCompletedTextController : MonoBehaviour
{
    /// <summary>
    /// Lookups in this table do not stop at the first hit, so if a kind is listed twice, the last
    /// entry wins.
    /// </summary>
    public LevelCompletedPhraseByWinCondConfig[] singleWinConditionPhraseConfig;

    [Header("Names")]
    [Space(10f)]
    public LevelCompletedNameByWinCondConfig[] setNameForWinConditionGoalConfig;
    /// <summary>
    /// The first entry with a matching tile type wins. For drop goals, a map, tile and variant
    /// suffix is added to the key afterwards.
    /// </summary>
    public LevelCompletedNameByTileTypeConfig[] tilesNamesConfig;
    public LevelCompletedNameByPlayerKeyConfig[] playerKeysNamesConfig;
    
    [Space(10f)]
    [Header("Phrases")]
    public string genericWinCondPhrase = "levelcompleted_wincond_phrase_generic";

    public void InitComponent()
    {

		
    }

    public string GetText(List<AbstractWinCondition> winConditions)
    {
        if(winConditions == null)
        {
            return null;
        }
			
        string goalPhrase = null;
        // With two or more conditions, no single item can be named, so the generic phrase is used
        // directly.
        if (winConditions.Count > 1) {
            goalPhrase =  Singleton<DordaTo>.Instance.localization.Get(genericWinCondPhrase.ToLowerInvariant());
        } else {
            AbstractWinCondition winCond = winConditions[0];
            //show illuminable enabled level completed when the level end
            if (winCond is WinIlluminablesOn) {
                // The phrase is customized only when the current map name, compared in lowercase,
                // is "40_anniversary_new_hope". That map gets the destroy phrase filled with the
                // localized name for the key
                // "levelcompleted_tilename_40_anniversary_new_hope_holo-layer_1"; every other map
                // gets the plain illuminable phrase.
                string tileTypeName = "default";

                if (Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower() == "40_anniversary_new_hope") {
                    tileTypeName = "40_anniversary_new_hope";
                }

                if (tileTypeName == "default") {
                    goalPhrase = Singleton<DordaTo>.Instance.localization.Get("levelcompleted_wincond_phrase_illuminable");
                }
                else {
                    string phrase = "levelcompleted_wincond_phrase_destroy";
                    phrase = Singleton<DordaTo>.Instance.localization.Get(phrase);

                    string tileIdentifier = string.Format("levelcompleted_tilename_{0}_holo-layer_1", tileTypeName);
                    tileIdentifier = Singleton<DordaTo>.Instance.localization.Get(tileIdentifier);

                    goalPhrase = string.Format(phrase, tileIdentifier);
                }
            } else {
                // There are three outcomes: no phrase configured gives the generic phrase; a
                // phrase with a placeholder is filled with an item name, or replaced by the
                // generic phrase if no name is found; any other phrase is used as it is.
                string singlePhrase = GetSinglePhraseForWinCond(winCond);

                if(string.IsNullOrEmpty(singlePhrase)) {
                    goalPhrase =  Singleton<DordaTo>.Instance.localization.Get(genericWinCondPhrase.ToLowerInvariant());
                } else if(HasParamsToFormat(singlePhrase)) {
                    string itemName = GetItemName(winCond);

                    if(string.IsNullOrEmpty(itemName)) {
                        goalPhrase =  Singleton<DordaTo>.Instance.localization.Get(genericWinCondPhrase.ToLowerInvariant());
                    } else {
                        goalPhrase = string.Format(singlePhrase, itemName);
                    }
                } else {
                    goalPhrase = singlePhrase;
                }
            }
        }

        return goalPhrase;
    }

    private bool HasParamsToFormat(string text)
    {
        // Any "{" counts as a placeholder, so the localized phrase is expected to use {0} for the
        // item name.
        return text.Contains("{");
    }

    /// <summary>
    /// Maps the condition's runtime type to its kind and localizes the configured key for that
    /// kind. Returns null when the type is not one of the six kinds or no key is configured, which
    /// sends GetText to the generic phrase.
    /// </summary>
    private string GetSinglePhraseForWinCond(AbstractWinCondition winCond)
    {
        string keyPhrase = null;

        //GENERIC WIN CONDITIONS:
        //score win condition
        if (winCond is SWWinScore)
        {
            keyPhrase = GetPhraseForWinCondType(LevelCompletedWinCondType.SCORE);
        }
        else if (winCond is SWBattleModeWinCondition)
        {
            keyPhrase = GetPhraseForWinCondType(LevelCompletedWinCondType.VERSUS);
        }
        else if (winCond is SWDropWinCondition)
        {
            keyPhrase = GetPhraseForWinCondType(LevelCompletedWinCondType.DROP);
        }
        else if (winCond is WinCollectTiles)
        {
            keyPhrase = GetPhraseForWinCondType(LevelCompletedWinCondType.COLLECT);
        }
        else if (winCond is WinDestroyTiles)
        {
            keyPhrase = GetPhraseForWinCondType(LevelCompletedWinCondType.DESTROY);
        }
        else if (winCond is SequenceWinCondition)
        {
            keyPhrase = GetPhraseForWinCondType(LevelCompletedWinCondType.SEQUENCE);
        }

        if (string.IsNullOrEmpty(keyPhrase))
        {
            return null;
        }

        string goalPhrase = Singleton<DordaTo>.Instance.localization.Get(keyPhrase.ToLowerInvariant());

        return goalPhrase;
    }

    private string GetPhraseForWinCondType(LevelCompletedWinCondType winCondType)
    {
        string keyPhrase = null;

        // Entries that are null in the inspector array are skipped instead of stopping the search.
        for (int i = 0; i < singleWinConditionPhraseConfig.Length; i++)
        {
            LevelCompletedPhraseByWinCondConfig config = singleWinConditionPhraseConfig[i];
            if (config == null)
            {
                continue;
            }

            if (config.winCondType == winCondType)
            {
                keyPhrase = config.phrase;
            }
        }


        return keyPhrase;
    }

    /// <summary>
    /// Example: a collect goal with three tile entries has a count of 3, so it takes the group
    /// name. A goal with one entry, or any kind counted as 1, takes a single item name.
    /// </summary>
    private string GetItemName(AbstractWinCondition winCond)
    {
        string itemName = null;

        int goalNum = GetGoalNumForWinCond(winCond);
        if (goalNum > 1)
        {
            itemName = GetSetNameForWinCond(winCond);
        }
        else
        {
            itemName = GetSingleItemNameForWinCond(winCond);
        }

        return itemName;
    }

    /// <summary>
    /// Only collect and destroy goals are counted by their tile entries; every other kind counts as
    /// one goal.
    /// </summary>
    private int GetGoalNumForWinCond(AbstractWinCondition winCond)
    {
        int goalNum = 0;

        if (winCond is WinCollectTiles)
        {
            goalNum = (winCond as WinCollectTiles).destroyTiles.Length;
        }
        else if (winCond is WinDestroyTiles)
        {
            goalNum = (winCond as WinDestroyTiles).destroyTiles.Length;
        }
        else
        {
            goalNum = 1;
        }

        return goalNum;
    }

    /// <summary>
    /// Uses the same kind order as GetSinglePhraseForWinCond but reads the set-name table. Like
    /// that method, it returns the localized text, or null when no key is found.
    /// </summary>
    private string GetSetNameForWinCond(AbstractWinCondition winCond)
    {
        string keyPhrase = null;

        if(winCond is SWWinScore)
        {
            keyPhrase = GetSetNameForWinCondType(LevelCompletedWinCondType.SCORE);
        }
        else if (winCond is SWBattleModeWinCondition)
        {
            keyPhrase = GetSetNameForWinCondType(LevelCompletedWinCondType.VERSUS);
        }
        else if (winCond is SWDropWinCondition)
        {
            keyPhrase = GetSetNameForWinCondType(LevelCompletedWinCondType.DROP);
        }
        else if (winCond is WinCollectTiles)
        {
            keyPhrase = GetSetNameForWinCondType(LevelCompletedWinCondType.COLLECT);
        }
        else if (winCond is WinDestroyTiles)
        {
            keyPhrase = GetSetNameForWinCondType(LevelCompletedWinCondType.DESTROY);
        }
        else if (winCond is SequenceWinCondition)
        {
            keyPhrase = GetSetNameForWinCondType(LevelCompletedWinCondType.SEQUENCE);
        }

        if(string.IsNullOrEmpty(keyPhrase))
        {
            return null;
        }

        string goalPhrase = Singleton<DordaTo>.Instance.localization.Get(keyPhrase.ToLowerInvariant());

        return goalPhrase;
    }

    private string GetSingleItemNameForWinCond(AbstractWinCondition winCond)
    {
        string itemName = null;

        // A versus goal is named after the second player, through the player-key table.
        if(winCond is SWBattleModeWinCondition)
        {
            SWBattleModeWinCondition battleMode = winCond as SWBattleModeWinCondition;

            itemName = GetPlayNameForPlayerKey(battleMode.player02Key);
        }

        // This chain starts a new if, so the versus result above stays in place unless the
        // condition also matches one of the types below.
        if (winCond is SWDropWinCondition)
        {
            SWDropWinCondition dropMode = winCond as SWDropWinCondition;
            // Only the first tile entry names the goal. A missing, empty or null first entry
            // leaves the name null, so GetText falls back to the generic phrase.
            if (dropMode.destroyTiles != null && dropMode.destroyTiles.Length > 0 && dropMode.destroyTiles[0] != null)
            {
                int type = dropMode.destroyTiles[0].tileType;
                itemName = GetTileNameForTileType(type, LevelCompletedWinCondType.DROP);
            }
        }
        else if (winCond is WinCollectTiles)
        {
            WinCollectTiles collectTile = winCond as WinCollectTiles;
            if (collectTile.destroyTiles != null && collectTile.destroyTiles.Length > 0 && collectTile.destroyTiles[0] != null)
            {
                int type = collectTile.destroyTiles[0].tileType;
                itemName = GetTileNameForTileType(type, LevelCompletedWinCondType.COLLECT);
            }

        }
        else if (winCond is WinDestroyTiles)
        {
            WinDestroyTiles destroyTile = winCond as WinDestroyTiles;
            if (destroyTile.destroyTiles != null && destroyTile.destroyTiles.Length > 0 && destroyTile.destroyTiles[0] != null)
            {
                int type = destroyTile.destroyTiles[0].tileType;
                itemName = GetTileNameForTileType(type, LevelCompletedWinCondType.DESTROY);
            }

        }

        if (string.IsNullOrEmpty(itemName))
        {
            return null;
        }

        // The name found above is a localization key, so it is lowercased and resolved here, in
        // the same way as the phrase keys.
        string goalPhrase = Singleton<DordaTo>.Instance.localization.Get(itemName.ToLowerInvariant());

        return goalPhrase;
    }

    private string GetSetNameForWinCondType(LevelCompletedWinCondType winCondType)
    {
        string keyName = null;

        // Unlike the phrase table, this table stops at the first match.
        for (int i = 0; i < setNameForWinConditionGoalConfig.Length; i++)
        {
            LevelCompletedNameByWinCondConfig config = setNameForWinConditionGoalConfig[i];
            if (config == null)
            {
                continue;
            }

            if (config.winCondType == winCondType)
            {
                keyName = config.name;
                break;
            }
        }


        return keyName;
    }

    private string GetTileNameForTileType(int tileType, LevelCompletedWinCondType winCondType)
    {
        string keyName = null;

        for (int i = 0; i < tilesNamesConfig.Length; i++)
        {
            LevelCompletedNameByTileTypeConfig config = tilesNamesConfig[i];
            if (config == null)
            {
                continue;
            }

            if (config.tileType == tileType)
            {
                keyName = config.name;
                break;
            }
        }

        // For drop goals, the suffix is added even when no table entry matched. A null key joins
        // as empty, so the key then becomes the suffix alone.
        CheckPostFix(tileType, winCondType, ref keyName);

        return keyName;
    }

    private void CheckPostFix(int tileType, LevelCompletedWinCondType winCondType, ref string itemName)
    {

        if (winCondType == LevelCompletedWinCondType.DROP)
        {
            // Example: key "drop_tile", map "Map1", tile name "Red" and variant 2 give
            // "drop_tile_map1_red_2".
            itemName = itemName + GetVariantPostTileName(tileType);
        }
    }   

    private string GetVariantPostTileName(int type)
    {

        return string.Format("_{0}_{1}_{2}", Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower(), Singleton<DordaTo>.Instance.tileTypeAsset.GetNameByIndex(type).ToLower(), Singleton<SWGame>.Instance.GetVariant(type));
    }

    /// <summary>
    /// Returns the name key of the first entry whose key equals the given player key, or null when
    /// none does.
    /// </summary>
    private string GetPlayNameForPlayerKey(string playerKey)
    {
        string keyName = null;

        for (int i = 0; i < playerKeysNamesConfig.Length; i++)
        {
            LevelCompletedNameByPlayerKeyConfig config = playerKeysNamesConfig[i];
            if (config == null)
            {
                continue;
            }

            if (config.playerKey == playerKey)
            {
                keyName = config.name;
                break;
            }
        }

        return keyName;
    }
}
