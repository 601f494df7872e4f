/*
 * Serialized description of one board piece that builds its game object. It instantiates the
 * prefab named by Id under the parent, places it on the grid and applies its properties, then
 * handles the cell's tile and spawner. Tile id "SWTile_Empty" clears the piece's initial spawn
 * rules. "SWTile_Random" installs the tile's spawn rule when one is present. Any other id
 * instantiates the tile and links it to the piece. A spawner component is added only when the
 * spawner has a non-empty id.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class BoardPieceInfo
	{
		public const string DEFAULT_ID_TOKEN = "SWNormalBoardPiece";

		public string Id;
		public PropertiesInfo Properties;
		
		
		[JsonIgnore]
		public Match3BoardPiece.TileGravityDirection Gravity 
		{
			get 
			{
				// A missing property logs an error and falls back to Bottom; Properties itself
				// must not be null.
				PropertyInfo propertyInfo = Properties.GetByName("gravityDirection"); 
				if (propertyInfo != null) 
				{
					return propertyInfo.GravityValue;
				} 
				else 
				{
					Debug.LogError("[BoardPieceInfo] - Gravity: Unable to find the Gravity property");
					return Match3BoardPiece.TileGravityDirection.Bottom;
				}
			}
		}
		
		
		public GameObject ToGameObject(int _row, int _col, TileInfo _tile, SpawnerInfo _spawner, Transform _parent,
		                               Match3BoardRenderer _match3BoardRendererComp, Dictionary<string, GameObject> _boardPiecesPrefabs, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
			{
				GameObject boardPieceInstance = Utils.GetInstanceForPrefabAsChildOf(_boardPiecesPrefabs[Id], Utils.GetInstanceName(_row, _col, Id), _parent);
				boardPieceInstance.transform.localPosition = ComputeTransform(_match3BoardRendererComp, _row, _col);
				Utils.ApplyProperties<AbstractBoardPiece>(boardPieceInstance, Properties, _tilesPrefabs, _runtimeColors);
				
				if ("SWTile_Empty" == _tile.Id) 
				{
					boardPieceInstance.GetComponent<Match3BoardPiece>().initialTileSpawnRule.ruleEntries.Clear();
				} 
				else if ("SWTile_Random" != _tile.Id) 
				{
					GameObject tileInstance = _tile.ToGameObject(_row, _col, boardPieceInstance, _parent, _tilesPrefabs, _runtimeColors);
					
					if (tileInstance != null) 
					{
						AbstractTile tile = tileInstance.GetComponent<AbstractTile>();
						boardPieceInstance.GetComponent<Match3BoardPiece>().Tile = tile;
					}
				}
				else if ("SWTile_Random" == _tile.Id)
				{
					if (_tile.InitialTileSpawnRule != null) 
					{
						Match3BoardPiece boardPiece = boardPieceInstance.GetComponent<Match3BoardPiece>();
						if (boardPiece != null) 
						{
							boardPiece.initialTileSpawnRule = _tile.InitialTileSpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);
						}
					}
				}
				
				// _spawner must not be null; only its Id decides whether a spawner is added.
				if (!string.IsNullOrEmpty(_spawner.Id)) 
				{
					var tileSpawnerComp = boardPieceInstance.AddComponent<TileSpawnerBehavior>();
					_spawner.ToGameObject(tileSpawnerComp, _tilesPrefabs, _runtimeColors);
				}
				
				return boardPieceInstance;
		}

		private static Vector3 ComputeTransform(Match3BoardRenderer _boardRenderer, int _row, int _col)
		{
			Vector3 localTransform = Vector3.zero;
			// Columns step right and rows step down from the offsets. Example: col 2, horizontal
			// distance 1.5 and offset 0.2 give x = 3.2; row 1, vertical distance 1.5 and offset 0
			// give y = -1.5.
			localTransform.x = _col * _boardRenderer.horizontalTileDistance + _boardRenderer.horizontalTileOffset;
			localTransform.y = -_row * _boardRenderer.verticalTileDistance + _boardRenderer.verticalTileOffset;
			return localTransform;
		}
	}
}
