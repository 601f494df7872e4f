using System;
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;

/// <summary>
/// A "destroy/collect so many tiles" target: tiles of one type, of one colour (isByColor) or of
/// one family (isByFamily), number to reach and current progress.
/// </summary>
[Serializable]
public class DestroyTilesPair : ICloneable
{
    [TileType]
    public int tileType;
    public bool isByColor;
    [Colors]
    public int tileColor;
    public bool isByFamily;
    [FamilyType]
    public string familyType = string.Empty;
    public int number;
    public int current;
    public Sprite specificTileThumbnail;

    public DestroyTilesPair()
    {
    }

    public DestroyTilesPair(int _tileType, bool _isByColor, int _tileColor, int _number, int _current, Sprite _specificTileThumbnail)
    {
        tileType = _tileType;
        isByColor = _isByColor;
        tileColor = _tileColor;
        number = _number;
        current = _current;
        specificTileThumbnail = _specificTileThumbnail;
    }

    /// <summary>
    /// Tiles still to go, never below zero.
    /// </summary>
    public int Pending
    {
        get { return Mathf.Max(0, number - current); }
    }

    /// <summary>
    /// Whether the tile counts for this target: by family, else by colour, else by type.
    /// </summary>
    public bool Matches(AbstractTile tile)
    {
        if (tile == null)
        {
            return false;
        }

        if (isByFamily && !string.IsNullOrEmpty(familyType))
        {
            TileTypeAsset typeAsset = ElmeNex.Core.Utils.Singleton<Match3Manager>.IsInstanceValid ? ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.tileTypeAsset : null;
            if (typeAsset == null || typeAsset.GetTileFamily(tile.tileType) != familyType)
            {
                return false;
            }
            return !isByColor || (tile.canHaveColor && tile.tileColor == tileColor);
        }

        if (isByColor)
        {
            return tile.canHaveColor && tile.tileColor == tileColor;
        }

        return tile.tileType == tileType;
    }

    public object Clone()
    {
        return MemberwiseClone();
    }

    public override string ToString()
    {
        return string.Format("[DestroyTilesPair type {0} colour {1} byColor {2} family {3} {4}/{5}]", tileType, tileColor, isByColor, familyType, current, number);
    }
}

/// <summary>
/// Reads a DestroyTilesPair from level data: tileType, isByColor, tileColor, isByFamily, familyType,
/// number, current and specificTileThumbnail (a sprite name, or an object with "name"), the sprite
/// being found under thumbnailsPath (a Resources folder) or in it (an array of sprites).
/// </summary>
public static class DestroyTilesPairDeserializer
{
    public static DestroyTilesPair Execute(Dictionary<string, object> data, object thumbnailsPath)
    {
        DestroyTilesPair pair = new DestroyTilesPair();
        if (data == null)
        {
            return pair;
        }

        pair.tileType = data.TryGetValue("tileType", 0);
        pair.isByColor = data.TryGetValue("isByColor", false);
        pair.tileColor = data.TryGetValue("tileColor", 0);
        pair.isByFamily = data.TryGetValue("isByFamily", false);
        pair.familyType = data.TryGetValue("familyType", string.Empty) ?? string.Empty;
        pair.number = data.TryGetValue("number", 0);
        pair.current = data.TryGetValue("current", 0);
        pair.specificTileThumbnail = LoadThumbnail(data, thumbnailsPath);
        return pair;
    }

    private static Sprite LoadThumbnail(Dictionary<string, object> data, object thumbnailsPath)
    {
        object value;
        if (!data.TryGetValue("specificTileThumbnail", out value) || value == null)
        {
            return null;
        }

        string spriteName = value as string;
        Dictionary<string, object> spriteData = value as Dictionary<string, object>;
        if (spriteData != null)
        {
            spriteName = spriteData.TryGetValue("name", string.Empty);
        }

        if (string.IsNullOrEmpty(spriteName))
        {
            return null;
        }

        Sprite[] sprites = thumbnailsPath as Sprite[];
        if (sprites != null)
        {
            foreach (Sprite sprite in sprites)
            {
                if (sprite != null && sprite.name == spriteName)
                {
                    return sprite;
                }
            }
            return null;
        }

        return Resources.Load<Sprite>((thumbnailsPath as string ?? string.Empty) + spriteName);
    }
}
