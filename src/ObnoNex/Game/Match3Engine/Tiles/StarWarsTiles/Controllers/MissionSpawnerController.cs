using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using Core.Json.MissionsV2.CustomMissions;
using ObnoNex.AppManager;
using ObnoNex.UI;

namespace ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Controllers
{
	/// <summary>
	/// Lives for one level that has an active collect-tiles mission (MissionsManager creates it on
	/// level load). It counts the mission's tiles destroyed on the board, shows them on the mission
	/// tile indicator, keeps a few mission tiles on the board when the level does not make them
	/// itself, and hands the count to MissionsManager.CollectTiles when the level is won. A lost
	/// level keeps nothing.
	/// </summary>
	public class MissionSpawnerController : MonoBehaviour
	{
		/// <summary>
		/// Mission tiles kept on the board at once when the level does not make them.
		/// </summary>
		public int maxMissionTilesOnBoard = 3;

		private MissionTileData missionTileData;
		private MissionTileIndicator missionTileIndicator;
		private int collectedTiles;
		private bool spawnMissionTiles;
		private bool levelEnded;
		private bool pendingSpawn;

		public int CollectedTiles
		{
			get { return collectedTiles; }
		}

		public MissionTileIndicator MissionTileIndicator
		{
			get { return missionTileIndicator; }
		}

		#region Unity
		private void OnDestroy()
		{
			Unsubscribe();
		}

		private void Update()
		{
			if (pendingSpawn && !levelEnded && IsBoardReady())
			{
				pendingSpawn = false;
				SpawnMissionTiles();
			}
		}
		#endregion

		#region Init
		public void InitData(MissionTileData data)
		{
			missionTileData = data;
			collectedTiles = 0;
			levelEnded = false;

			Unsubscribe();
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
			Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
			Match3Logic.OnWinGame += HandleOnWinGame;
			Match3Logic.OnLoseGame += HandleOnLoseGame;
		}

		private void Unsubscribe()
		{
			Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
			Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
			Match3Logic.OnWinGame -= HandleOnWinGame;
			Match3Logic.OnLoseGame -= HandleOnLoseGame;
		}
		#endregion

		#region Handlers
		private void HandleOnLevelLoaded()
		{
			InitIndicator();

			// Mission tiles already on the new board mean the level makes them by itself.
			spawnMissionTiles = CountMissionTilesOnBoard() == 0;
			pendingSpawn = spawnMissionTiles;
		}

		private void HandleOnNewMove(AbstractTile first, AbstractTile second)
		{
			pendingSpawn = spawnMissionTiles;
		}

		private void HandleOnAnyTileDestroyed(AbstractTile tile)
		{
			if (levelEnded || !IsMissionTile(tile))
			{
				return;
			}

			// Tiles beyond what the mission still needs are not counted.
			if (missionTileData.tilesCollected + collectedTiles >= missionTileData.tilesToCollect)
			{
				return;
			}

			collectedTiles++;
			if (missionTileIndicator != null)
			{
				missionTileIndicator.SetCount(collectedTiles);
			}
			pendingSpawn = spawnMissionTiles;
		}

		private void HandleOnWinGame()
		{
			if (levelEnded)
			{
				return;
			}
			levelEnded = true;

			if (collectedTiles <= 0 || !Singleton<DordaTo>.IsInstanceValid)
			{
				return;
			}

			CollectTileData collected = new CollectTileData(missionTileData.tileType, missionTileData.tileColor, collectedTiles);
			collected.icon = missionTileData.tileSprite;
			Singleton<DordaTo>.Instance.missionsManager.CollectTiles(new List<CollectTileData>() { collected });
		}

		private void HandleOnLoseGame()
		{
			levelEnded = true;
		}
		#endregion

		#region Board
		private bool IsMissionTile(AbstractTile tile)
		{
			return tile != null
				&& missionTileData != null
				&& tile.tileType == missionTileData.tileType
				&& (missionTileData.tileColor == 0 || tile.tileColor == missionTileData.tileColor);
		}

		private bool IsBoardReady()
		{
			return Singleton<Match3Manager>.IsInstanceValid
				&& Match3Manager.Instance.logic != null
				&& Match3Manager.Instance.ActiveBoard != null
				&& Match3Manager.Instance.boardData != null
				&& Match3Manager.Instance.logic.IsBoardStable
				&& !Match3Manager.Instance.boardShuffleController.IsBoardReshuffling;
		}

		private int CountMissionTilesOnBoard()
		{
			if (!Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.boardData == null)
			{
				return 0;
			}

			int count = 0;
			List<AbstractTile> tiles = Match3Manager.Instance.boardData.GetAllTilesInBoard();
			for (int i = 0; i < tiles.Count; i++)
			{
				if (IsMissionTile(tiles[i]))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Turns random plain tiles into mission tiles until the board holds maxMissionTilesOnBoard
		/// of them or as many as the mission still needs.
		/// </summary>
		private void SpawnMissionTiles()
		{
			if (missionTileData == null)
			{
				return;
			}

			int stillNeeded = missionTileData.tilesToCollect - missionTileData.tilesCollected - collectedTiles;
			int toSpawn = Mathf.Min(maxMissionTilesOnBoard, stillNeeded) - CountMissionTilesOnBoard();
			if (toSpawn <= 0)
			{
				return;
			}

			BoardData boardData = Match3Manager.Instance.boardData;
			List<AbstractBoardPiece> candidates = new List<AbstractBoardPiece>();
			for (int row = 0; row < boardData.numRows; row++)
			{
				for (int col = 0; col < boardData.numColumns; col++)
				{
					AbstractBoardPiece piece = boardData[row, col];
					if (piece == null || piece.Tile == null)
					{
						continue;
					}
					AbstractTile tile = piece.Tile;
					if (!tile.CanBeMatched || tile.IsMoving || tile.isTrigger || tile.IsBlocker || IsMissionTile(tile))
					{
						continue;
					}
					candidates.Add(piece);
				}
			}

			bool spawned = false;
			for (int i = 0; i < toSpawn && candidates.Count > 0; i++)
			{
				int index = UnityEngine.Random.Range(0, candidates.Count);
				AbstractBoardPiece piece = candidates[index];
				candidates.RemoveAt(index);

				AbstractTile oldTile = piece.Tile;
				int color = missionTileData.tileColor != 0 ? missionTileData.tileColor : oldTile.tileColor;
				Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, missionTileData.tileType, color);
				Destroy(oldTile.gameObject);
				spawned = true;
			}

			if (spawned)
			{
				// A new stability check resolves any match the new tiles make.
				Match3Manager.Instance.logic.IsBoardStable = false;
				Match3Manager.Instance.logic.TryCheckStableBoard();
			}
		}
		#endregion

		#region UI
		private void InitIndicator()
		{
			missionTileIndicator = FindObjectOfType<MissionTileIndicator>();
			if (missionTileIndicator == null || missionTileData == null)
			{
				return;
			}

			Sprite sprite = null;
			if (!string.IsNullOrEmpty(missionTileData.tileSprite) && Singleton<DordaTo>.IsInstanceValid && DordaTo.Instance.atlasLoader != null)
			{
				sprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(missionTileData.tileSprite + ".png");
			}
			missionTileIndicator.Init(sprite, missionTileData.tilesCollected, missionTileData.tilesToCollect);
		}
		#endregion
	}
}
