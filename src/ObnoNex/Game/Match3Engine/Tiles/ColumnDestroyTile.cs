using UnityEngine;

public class ColumnDestroyTile : DirectionalDestroyTile
{
}
