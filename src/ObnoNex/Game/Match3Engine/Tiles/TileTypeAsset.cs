using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of tile types. A tile type is its index in tileTypes; each entry carries a name and
/// the family it belongs to ("Normal", "Trigger", "Blocker", "Dropper", ...).
/// Loaded from Resources "Tile Type Asset/TileTypeAsset".
/// </summary>
public class TileTypeAsset : ScriptableObject
{
    [Serializable]
    public class TileTypeEntry
    {
        public string name = string.Empty;
        public string family = string.Empty;
    }

    public List<TileTypeEntry> tileTypes = new List<TileTypeEntry>();

    /// <summary>
    /// Empty string for an index outside the list.
    /// </summary>
    public string GetNameByIndex(int index)
    {
        if (index < 0 || index >= tileTypes.Count || tileTypes[index] == null)
        {
            return string.Empty;
        }

        return tileTypes[index].name;
    }

    /// <summary>
    /// Family of the type at that index; empty string for an index outside the list.
    /// </summary>
    public string GetTileFamily(int index)
    {
        if (index < 0 || index >= tileTypes.Count || tileTypes[index] == null)
        {
            return string.Empty;
        }

        return tileTypes[index].family;
    }

    /// <summary>
    /// Index of the type with that name, or -1 when no type has it.
    /// </summary>
    public int GetTileByName(string tileName)
    {
        for (int i = 0; i < tileTypes.Count; i++)
        {
            if (tileTypes[i] != null && tileTypes[i].name == tileName)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// True for the line clearers (row and column destroyers).
    /// </summary>
    public static bool isDirectional(AbstractTile tile)
    {
        return tile != null && tile is DirectionalDestroyTile;
    }
}
