using System;
using UnityEngine;

/// <summary>
/// Tile type indexes. A tile's tileType is an index into the TileTypeAsset list
/// (Resources "Tile Type Asset/TileTypeAsset"), so these numbers follow that list. Several names
/// are aliases used by different parts of the game for the same type.
/// </summary>
public static class TileType
{
    public const int None = 0;

    public const int Normal = 1;
    public const int tilePlain = Normal;

    public const int HorizontalDirectional = 2;
    public const int DirectionalHorizontal = HorizontalDirectional;
    public const int DashedHorizontal = HorizontalDirectional;

    public const int VerticalDirectional = 3;
    public const int DirectionalVertical = VerticalDirectional;
    public const int DashedVertical = VerticalDirectional;

    public const int Bomb = 4;
    public const int ColorBomb = 5;
    public const int CrystalBomb = 6;
    public const int plusShape = 7;
    public const int TimeBomb = 8;

    public const int Blocker = 9;
    public const int Drop = 14;
    public const int Coin = 18;
    public const int MissionTile = 22;
}

/// <summary>
/// Names of the first tile types, for texts and audio event names built from a type number.
/// </summary>
public enum TileTypes
{
    None = TileType.None,
    Normal = TileType.Normal,
    HorizontalDirectional = TileType.HorizontalDirectional,
    VerticalDirectional = TileType.VerticalDirectional,
    Bomb = TileType.Bomb,
    ColorBomb = TileType.ColorBomb,
    CrystalBomb = TileType.CrystalBomb
}

/// <summary>
/// Tile type constants for switch statements over tileType.
/// </summary>
public static class TileData
{
    public const int TILE_TYPE_HORIZONTAL_ARROW = TileType.HorizontalDirectional;
    public const int TILE_TYPE_VERTICAL_ARROW = TileType.VerticalDirectional;
    public const int TILE_TYPE_BOMB = TileType.Bomb;
    public const int TILE_TYPE_COLORBOMB = TileType.ColorBomb;
    public const int TILE_TYPE_CRYSTALBOMB = TileType.CrystalBomb;
}

/// <summary>
/// Marks an int field holding a tile type index (or a list of tile type names).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TileTypeAttribute : PropertyAttribute
{
}

/// <summary>
/// Marks an int field holding a colour index of the ColorsAsset.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ColorsAttribute : PropertyAttribute
{
}

/// <summary>
/// Marks a string field holding a tile family name of the TileTypeAsset.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class FamilyTypeAttribute : PropertyAttribute
{
}
