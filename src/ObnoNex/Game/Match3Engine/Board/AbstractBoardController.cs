using UnityEngine;

/// <summary>
/// A mechanic that acts on a whole board (spawners, battles, compactors…). It lives under the board
/// object; the board calls InitComponent once the board is built.
/// </summary>
public abstract class AbstractBoardController : MonoBehaviour
{
	protected Board board;

	public Board ParentBoard
	{
		get
		{
			if (board == null)
			{
				board = GetComponentInParent<Board>();
			}
			return board;
		}
	}

	public virtual void InitComponent()
	{
	}

	/// <summary>
	/// The tile type of the tile prefab of that name in Resources; fallback when no name is given or
	/// no such tile prefab exists.
	/// </summary>
	protected static int TileTypeOfPrefab(string tilePrefabName, int fallback)
	{
		if (string.IsNullOrEmpty(tilePrefabName))
		{
			return fallback;
		}
		GameObject prefab = Resources.Load<GameObject>(tilePrefabName);
		AbstractTile tile = prefab != null ? prefab.GetComponent<AbstractTile>() : null;
		return tile != null ? tile.tileType : fallback;
	}
}
