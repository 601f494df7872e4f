using UnityEngine;

/// <summary>
/// Puts a tile of the given type and colour on the target piece when its own BaseBehaviour asks
/// for a spawn there (a thrown tile landed); the tile that was there is removed.
/// </summary>
[RequireComponent(typeof(BaseBehaviour))]
public class SpawnTileAtBaseBehaviourHelper : AbstractBaseBehaviourHelper
{
	[TileType] public int tileType = TileType.Normal;
	[Colors] public int tileColor;

	protected override void Awake()
	{
		base.Awake();
		BaseBehaviour.OnTileSpawnNeeded += HandleOnTileSpawnNeeded;
	}

	private void OnDestroy()
	{
		BaseBehaviour.OnTileSpawnNeeded -= HandleOnTileSpawnNeeded;
	}

	/// <summary>
	/// The board's prefab of the tile this helper spawns (null before a board is loaded).
	/// </summary>
	public AbstractTile GetTilePrefab()
	{
		Board board = Match3Manager.IsInstanceValid ? Match3Manager.Instance.ActiveBoard : null;
		return board != null && board.boardRenderer != null ? board.boardRenderer.GetTilePrefab(tileType) : null;
	}

	private void HandleOnTileSpawnNeeded(BaseBehaviour behaviour, AbstractBoardPiece targetPiece, Transform origin)
	{
		if (behaviour != baseBehaviour || targetPiece == null || targetPiece.Board == null || targetPiece.Board.boardRenderer == null)
		{
			return;
		}
		AbstractTile oldTile = targetPiece.Tile;
		// With no colour of its own the new tile keeps the colour of the tile it replaces.
		int color = tileColor == 0 && oldTile != null ? oldTile.tileColor : tileColor;
		AbstractTile newTile = targetPiece.Board.boardRenderer.SpawnSpecificTileAt(targetPiece.BoardPosition, tileType, color);
		if (newTile != null && oldTile != null && oldTile != newTile)
		{
			oldTile.DestroyGameObject();
		}
	}
}
