/*
 * One grid cell's board piece, tile and spawner data, checked against the prefab dictionaries
 * before BoardPieceInfo builds the cell; a missing board piece or tile prefab logs an error and
 * yields null.
 */
using System.Collections.Generic;
using LevelLayoutEditor.Data;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class CellInfo
	{
		public BoardPieceInfo BoardPiece = new BoardPieceInfo();
		public TileInfo Tile = new TileInfo();
		public SpawnerInfo Spawner = new SpawnerInfo();
		
		public GameObject ToGameObject(int _row, int _col, Transform _parent, Match3BoardRenderer _match3BoardRendererComp,
			Dictionary<string, GameObject> _boardPiecesPrefabs, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors) 
		{
			if (!_boardPiecesPrefabs.ContainsKey(BoardPiece.Id))
			{
				Debug.LogError(string.Format("[CellInfo] - ToGameObject: Can´t find the BoardPiece {0} on the list of prefabs", BoardPiece.Id));
				return null;
			}
				
			// The empty and random tile ids need no prefab, since BoardPieceInfo never
			// instantiates a tile for them.
			if (!"SWTile_Empty".Equals(Tile.Id) && !"SWTile_Random".Equals(Tile.Id) && !_tilesPrefabs.ContainsKey(Tile.Id))
			{
				Debug.LogError(string.Format("[CellInfo] - ToGameObject: Can´t find the Tile {0} on the list of prefabs", Tile.Id));
				return null;
			}
				
			return BoardPiece.ToGameObject(_row, _col, Tile, Spawner, _parent, _match3BoardRendererComp, _boardPiecesPrefabs, _tilesPrefabs, _runtimeColors);
		}
	}
}
