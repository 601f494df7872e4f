using UnityEngine;

public class RowDestroyTile : DirectionalDestroyTile
{
}
