/*
 * Holds one level controller's serialized settings and builds a configured GameObject for it, with
 * Id deciding which group of fields counts. ToGameObject compares Id with the token constants and
 * hands off to one private builder. Each builder instantiates an object for Id under the parent,
 * gets the matching controller component, and copies scalar fields or converts nested info objects
 * into the component's own configuration types. Several builders return null when their source
 * list is empty, and an Id that matches no token also yields null. The three spawner builders also
 * read the already built board piece array to pick spawners to ignore and to attach despawner
 * components.
 */
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles.Controllers;
using UnityEngine;
using JsonFx.Json;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// Every region's fields live side by side in one instance, but the builder picked by Id reads
   /// only its own group, so fields of other regions are ignored for that controller.
   /// </summary>
   [System.Serializable]
   public sealed class ControllerInfo
   {
      public ControllerInfo()
      {
      }



      #region Battles

      /// <summary>
      /// When Id equals this token, ToGameObject routes to ToGameObject_Battle.
      /// </summary>
      public const string BATTLE_TOKEN = "SWBattleController";

      /// <summary>
      /// Copied into the battle controller's initialTurnsDelay.
      /// </summary>
      public int BattleInitialTurnsDelay;

      /// <summary>
      /// Range bounds declared for MaxExtraMoves; nothing in this class clamps the field to them,
      /// and its default of -1 equals the lower bound.
      /// </summary>
      public const int MIN_EXTRA_MOVES_TOKEN = -1;
      public const int MAX_EXTRA_MOVES_TOKEN = 15;
      public int TurnsBeforeActing = 1;
      public float DelayBeforeAction = 1f;
      public int MaxExtraMoves = -1;
      /// <summary>
      /// Bounds for Difficulty, whose default of 100 sits at the upper bound; this class never
      /// checks the value against them.
      /// </summary>
      public const float MIN_DIFFICULTY_TOKEN = 0f;
      public const float MAX_DIFFICULTY_TOKEN = 100f;
      public float Difficulty = 100f;

      /// <summary>
      /// Bounds for ChanceToCreateTrigger, which is copied to the battle controller without any
      /// range check.
      /// </summary>
      public const float MIN_CHANCE_2_CREATE_TRIGGER_TOKEN = 0f;
      public const float MAX_CHANCE_2_CREATE_TRIGGER_TOKEN = 100f;

      public float ChanceToCreateTrigger;
      /// <summary>
      /// Passed through unchanged, so the default of -1 reaches the controller as -1.
      /// </summary>
      public int ConsecutiveTurnsEnemyCanCreateTriggers = -1;

      /// <summary>
      /// Bounds for ChanceToIncludeTriggers; not enforced here either.
      /// </summary>
      public const float MIN_CHANCE_2_INCLUDE_TRIGGER_TOKEN = 0f;
      public const float MAX_CHANCE_2_INCLUDE_TRIGGER_TOKEN = 100f;

      public float ChanceToIncludeTriggers;
      #endregion



      #region BurriedSymbolController

      public const string BURRIED_SYMBOL_CREATOR_TOKEN = "SWBurriedSymbolCreatorController";

      /// <summary>
      /// Each inner list becomes one SymbolList on the controller, kept in the same order as the
      /// outer list.
      /// </summary>
      public List<List<BurriedSymbolInfo>> BurriedSymbols;
      #endregion



      #region ConnectionSpawnerController

      public const string CONNECTIONSPAWNER_TOKEN = "SWConnectionSpawnerController";

      /// <summary>
      /// Read only by ToGameObject_ConnectionSpanwer; the dropper and specific spawner builders do
      /// not copy it.
      /// </summary>
      public int minTilesToDestroy = 3;
      public bool loadTempSpawnersToIgnore = true;

      #endregion



      #region ConveyorBeltController

      public const string PANEL_CONVEYORBELT_TOKEN = "SWConveyorBeltController";

      /// <summary>
      /// Each entry is turned into one ConveyorBeltConfiguration; an empty list makes the builder
      /// return null.
      /// </summary>
      public List<ConveyorBeltInfo> ConveyorBelts;
      #endregion



      #region DropperSpawner

      /// <summary>
      /// This token has no fields of its own; its builder reads the SpawnerController region.
      /// </summary>
      public const string DROPPERSPAWNER_TOKEN = "SWDropperSpawnerController";

      #endregion



      #region IrregularPanelCreatorController

      public const string IRREGULAR_PANEL_CREATOR_TOKEN = "SWPanelCreator_IrregularController";

      /// <summary>
      /// Converted one per entry against the board piece array; an empty list makes the builder
      /// return null.
      /// </summary>
      public List<IrregularPanelInfo> IrregularPanels;
      #endregion



      #region PanelCreatorController

      /// <summary>
      /// Both panel creator tokens go to the same builder, so they share the Panels list and
      /// produce identical configuration.
      /// </summary>
      public const string PANEL_CREATOR_TOKEN = "SWPanelCreatorController";
      public const string PANEL_CREATOR_ALT_TOKEN = "SWPanelCreator_AltController";

      /// <summary>
      /// Entries whose origin falls outside the board are dropped with an error log when built.
      /// </summary>
      public List<SquarePanelInfo> Panels;
      #endregion



      #region RegeneratorController

      public const string REGENERATOR_TOKEN = "SWRegeneratorController";

      /// <summary>
      /// Each group is converted with its own ToGameOject and appended to the controller's list.
      /// </summary>
      public List<RegeneratorGroupInfo> RegenerationGroups;
      #endregion



      #region ReplicatorController

      public const string REPLICATOR_TOKEN = "SWReplicatorController";

      public List<ReplicatorGroupInfo> ReplicationGroups;
      /// <summary>
      /// The plain and layered replicators each have their own group list and blank piece flag, so
      /// setting one pair has no effect on the other.
      /// </summary>
      public bool CanGrowOnBlankPieces;

      public const string REPLICATOR_LAYERED_TOKEN = "SWReplicatorLayeredController";

      public List<ReplicatorGroupInfo> ReplicationLayeredGroups;
      public bool CanGrowOnBlankPieces_Layered;
      #endregion



      #region SpawnerController

      public const string SPAWNER_TOKEN = "SWSpawnerController";

      /// <summary>
      /// This group is shared by the connection, dropper and specific spawner builders, which copy
      /// the same fields to their controllers.
      /// </summary>
      public bool autoCalculeByWinCondition;
      public bool IsInfiniteSpawner;
      /// <summary>
      /// Despite its name, this feeds initialTurnsDelay on all three spawner controllers, not only
      /// the dropper one.
      /// </summary>
      public int DropperSpawnerInitialTurnsDelay;
      public int TurnsDelayAfterDropperDestruction;

      public int TotalTilesToSpawn = 1;
      public int TurnsToSpawn = 1;
      public int MaxTilesToSpawnPerTurn;
      public int MaxTilesOnBoard;

      /// <summary>
      /// Spawners lists the cells whose spawner stays active; every other TileSpawnerBehavior on
      /// the board is put on the ignore list. DeSpawners lists cells that receive a
      /// DropTileDespawnerBehaviour.
      /// </summary>
      public List<CellPos> Spawners;
      public List<CellPos> DeSpawners;

      /// <summary>
      /// Converted through its own ToGameObject with the tile prefab map and runtime colors while a
      /// spawner is built.
      /// </summary>
      public SpawnerRuleInfo SpawnRule;
      #endregion



      #region TunnelThroughController

      public const string PANEL_TUNNELTHROUGH_TOKEN = "SWTunnelThroughController";

      /// <summary>
      /// Both lists must be non-empty or the tunnel builder returns null.
      /// </summary>
      public List<CellPos> Entries;
      public List<CellPos> Exits;
      public DirectionToMoveTile Direction;

      #endregion



      #region TurnBoardModificatorController

      public const string TURNBOARDMODIFICATOR_TOKEN = "SWTurnBoardModificatorController";

      /// <summary>
      /// Copied as is to the board modifier component.
      /// </summary>
      public int minRowsInBoard = 2;
      public int minColsInBoard = 2;

      /// <summary>
      /// The builder assigns this list itself to the component, so both refer to the same list
      /// instance afterwards.
      /// </summary>
      public List<TurnBoardModificatorController.TurnBoardModificatorData> compactorSequence;
      public bool loopSequence;

      #endregion



      public const string DEFAULT_ID_TOKEN = "";
      /// <summary>
      /// Serves both as the selector compared with the tokens and as the name passed twice to
      /// Utils.GetInstanceForPrefabByNameAsChildOf. It must be non-null because ToGameObject calls
      /// Equals on it.
      /// </summary>
      public string Id;



      #region Battle

      /// <summary>
      /// Unlike most builders there is no empty check, so a battle object is always created and its
      /// eight settings copied over.
      /// </summary>
      private UnityEngine.GameObject ToGameObject_Battle(Transform _parent)
      {
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         BattleMatcherController scp_battleController = _go.GetComponent<BattleMatcherController>();
         scp_battleController.turnsBeforeActing = TurnsBeforeActing;
         scp_battleController.initialTurnsDelay = BattleInitialTurnsDelay;
         scp_battleController.delayBeforeAction = DelayBeforeAction;
         scp_battleController.maxEnemyExtraMoves = MaxExtraMoves;
         scp_battleController.difficulty = Difficulty;
         scp_battleController.chanceToCreateTrigger = ChanceToCreateTrigger;
         scp_battleController.consecutiveTurnsEnemyCanCreateTriggers = ConsecutiveTurnsEnemyCanCreateTriggers;
         scp_battleController.chanceToIncludeTriggers = ChanceToIncludeTriggers;

         return _go;
      }
      #endregion



      #region BurriedSymbolCreator

      private UnityEngine.GameObject ToGameObject_BurriedSymbolCreator(Transform _parent, int _numRows, int _numCols)
      {
         // No rows means no object at all; the caller gets null instead of an empty controller.
         if (BurriedSymbols.Count == 0) return null;

         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);
         BurriedSymbolCreatorController scp_BurriedSymbolCreatorController = _go.GetComponent<BurriedSymbolCreatorController>();

         // The SymbolList is added to the controller before it is filled, and the inner loop then
         // fills that same list.
         foreach (List<BurriedSymbolInfo> _burriedSymbolRow in BurriedSymbols)
         {
            BurriedSymbolCreatorController.SymbolList _symbolsToCreate = new BurriedSymbolCreatorController.SymbolList();
            scp_BurriedSymbolCreatorController.symbolsToCreate.Add(_symbolsToCreate);
            foreach (BurriedSymbolInfo _burriedSymbolInfo in _burriedSymbolRow)
            {
               // The stored sizes are one less than the values passed: a symbol saved with
               // VerticalSize 1 and HorizontalSize 0 is created with 2 and 1.
               _symbolsToCreate.Add(new SymbolCreation(_burriedSymbolInfo.OriginRow, _burriedSymbolInfo.OriginCol, _burriedSymbolInfo.VerticalSize + 1, _burriedSymbolInfo.HorizontalSize + 1, _burriedSymbolInfo.Variant));
            }
         }

         return _go;
      }
      #endregion



      #region ConnectionSpawner

      /// <summary>
      /// Configures the connection spawner from the shared spawner fields plus minTilesToDestroy,
      /// marks unlisted board spawners as ignored, builds the spawn rule and attaches despawners.
      /// </summary>
      private UnityEngine.GameObject ToGameObject_ConnectionSpanwer(Transform _parent, int _numRows, int _numCols,
                                                                   GameObject[,] _boardPiecesGOs, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         SWConnectionSpawner scp_spawnerController = _go.GetComponent<SWConnectionSpawner>();
         scp_spawnerController.minTilesToDestroy = this.minTilesToDestroy;
         scp_spawnerController.autoCalculeByWinCondition = this.autoCalculeByWinCondition;
         scp_spawnerController.isInfiniteSpawner = this.IsInfiniteSpawner;
         scp_spawnerController.totalTilesToSpawn = this.TotalTilesToSpawn;
         scp_spawnerController.initialTurnsDelay = this.DropperSpawnerInitialTurnsDelay;
         scp_spawnerController.turnsToSpawn = this.TurnsToSpawn;
         scp_spawnerController.maxTilesToSpawnPerTurn = this.MaxTilesToSpawnPerTurn;
         scp_spawnerController.maxTilesOnBoard = this.MaxTilesOnBoard;

         // Scans every board cell in row-major order; empty slots are skipped, and each cell
         // carrying a TileSpawnerBehavior is checked against Spawners.
         bool _isInList = false;
         for (int _rowIndex = 0; _rowIndex < _numRows; _rowIndex++)
         {
            for (int _colIndex = 0; _colIndex < _numCols; _colIndex++)
            {
               GameObject _go_current = _boardPiecesGOs[_rowIndex, _colIndex];
               if (_go_current == null)
               {
                  continue;
               }

               TileSpawnerBehavior scp_spawner = _boardPiecesGOs[_rowIndex, _colIndex].GetComponent<TileSpawnerBehavior>();
               if (scp_spawner != null)
               {
                  _isInList = false;
                  // Linear scan with no early exit; any matching entry sets the flag, so duplicate
                  // entries in Spawners are harmless.
                  for (int _epIndex = 0; _epIndex < this.Spawners.Count; _epIndex++)
                  {
                     if ((this.Spawners[_epIndex].Col == _colIndex) && (this.Spawners[_epIndex].Row == _rowIndex))
                     {
                        _isInList = true;
                     }
                  }

                  // Example: with Spawners holding only (0,2) and spawner components at (0,1) and
                  // (0,2), only the one at (0,1) is added to spawnersToIgnore.
                  if(!_isInList)
                     scp_spawnerController.spawnersToIgnore.Add(scp_spawner);
               }
            }
         }
         // Needs SpawnRule to be set, since its ToGameObject is called without a null check.
         scp_spawnerController.spawnRule = SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);

         // Row and Col index the board array directly, so each despawner position must lie inside
         // it; empty slots are skipped.
         foreach (CellPos _cp in this.DeSpawners)
         {
            GameObject _go_current = _boardPiecesGOs[_cp.Row, _cp.Col];
            if (_go_current == null)
            {
               continue;
            }

            _go_current.AddComponent<DropTileDespawnerBehaviour>();
         }

         return _go;
      }
      #endregion



      #region ConveyorBelt

      private UnityEngine.GameObject ToGameObject_ConveyorBelt(Transform _parent, int _numRows, int _numCols)
      {
         // An empty belt list gives null instead of a controller with no belts.
         if (this.ConveyorBelts.Count == 0)
            return null;

         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);
         ConveyorBeltController scp_ConveyorBeltController = _go.GetComponent<ConveyorBeltController>();
 
         // Belts are appended in list order, each converted by ConveyorBeltInfo.ToGameOject.
         foreach (ConveyorBeltInfo _cb in this.ConveyorBelts)
         {
            ConveyorBeltConfiguration _conveyorBeltConfiguration = _cb.ToGameOject();
            scp_ConveyorBeltController.conveyorBeltsData.Add(_conveyorBeltConfiguration);
         }

         return _go;
      }
      #endregion



      #region DropperSpawner

      /// <summary>
      /// Same steps as the connection spawner builder on a DroppersTileSpawnerController, without
      /// minTilesToDestroy.
      /// </summary>
      private UnityEngine.GameObject ToGameObject_DropperSpanwer(Transform _parent, int _numRows, int _numCols,
                                                                GameObject[,] _boardPiecesGOs, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         DroppersTileSpawnerController scp_spawnerController = _go.GetComponent<DroppersTileSpawnerController>();
         scp_spawnerController.autoCalculeByWinCondition = this.autoCalculeByWinCondition;
         scp_spawnerController.isInfiniteSpawner = this.IsInfiniteSpawner;
         scp_spawnerController.totalTilesToSpawn = this.TotalTilesToSpawn;
         scp_spawnerController.initialTurnsDelay = this.DropperSpawnerInitialTurnsDelay;
         scp_spawnerController.turnsToSpawn = this.TurnsToSpawn;
         scp_spawnerController.maxTilesToSpawnPerTurn = this.MaxTilesToSpawnPerTurn;
         scp_spawnerController.maxTilesOnBoard = this.MaxTilesOnBoard;

         bool _isInList = false;
         for (int _rowIndex = 0; _rowIndex < _numRows; _rowIndex++)
         {
            for (int _colIndex = 0; _colIndex < _numCols; _colIndex++)
            {
               GameObject _go_current = _boardPiecesGOs[_rowIndex, _colIndex];
               if (_go_current == null)
               {
                  continue;
               }

               TileSpawnerBehavior scp_spawner = _boardPiecesGOs[_rowIndex, _colIndex].GetComponent<TileSpawnerBehavior>();
               if (scp_spawner != null)
               {
                  // The flag is reset for each spawner found so a match on an earlier cell cannot
                  // carry over.
                  _isInList = false;
                  for (int _epIndex = 0; _epIndex < this.Spawners.Count; _epIndex++)
                  {
                     if ((this.Spawners[_epIndex].Col == _colIndex) && (this.Spawners[_epIndex].Row == _rowIndex))
                     {
                        _isInList = true;
                     }
                  }

                  if (!_isInList)
                     scp_spawnerController.spawnersToIgnore.Add(scp_spawner);
               }
            }
         }
         // The rule is built after the ignore list is filled; both come from this instance's
         // SpawnerController fields.
         scp_spawnerController.spawnRule = SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);

         foreach (CellPos _cp in this.DeSpawners)
         {
            GameObject _go_current = _boardPiecesGOs[_cp.Row, _cp.Col];
            if (_go_current == null)
            {
               continue;
            }

            // The added component is kept in a local but not configured further.
            DropTileDespawnerBehaviour scp_despawner = _go_current.AddComponent<DropTileDespawnerBehaviour>();
         }

         return _go;
      }
      #endregion



      #region IrregularPanelCreator

      private UnityEngine.GameObject ToGameObject_IrregularPanelCreator(Transform _parent, GameObject[,] _boardPiecesGOs)
      {
         // Returns null for an empty list before anything is instantiated.
         if (IrregularPanels.Count == 0) return null;

         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);
         IrregularPanelCreatorController scp_IrregularPanelCreatorController = _go.GetComponent<IrregularPanelCreatorController>();
         // Assigns a fresh list sized to the panel count, replacing whatever list the component
         // held.
         scp_IrregularPanelCreatorController.cagePanels = new List<IrregularCagePanelConfiguration>(this.IrregularPanels.Count);

         IrregularCagePanelConfiguration _cagePanelConfiguration;

         foreach (IrregularPanelInfo _panel in this.IrregularPanels)
         {
            // Each panel resolves its own cells to board pieces using the array passed in.
            _cagePanelConfiguration = _panel.ToGameOject(_boardPiecesGOs);
            scp_IrregularPanelCreatorController.cagePanels.Add(_cagePanelConfiguration);
         }

         return _go;
      }
      #endregion



      #region PanelCreator

      private UnityEngine.GameObject ToGameObject_PanelCreator(Transform _parent, int _numRows, int _numCols)
      {
         // No panels means null, even for the alternate token.
         if (Panels.Count == 0)
            return null;

         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);
         PanelCreatorController scp_PanelCreatorController = _go.GetComponent<PanelCreatorController>();

         CagePanelConfiguration _cagePanelConfiguration;

         foreach (SquarePanelInfo _panel in this.Panels)
         {
            _cagePanelConfiguration = _panel.ToGameOject();
            // Keeps a panel only if its origin lies within the board: on a 9 by 9 board an origin
            // at row 9 or column -1 is rejected, while row 8, column 0 is kept.
            if ((_cagePanelConfiguration.originColumn >= 0) && (_cagePanelConfiguration.originColumn < _numCols) &&
                (_cagePanelConfiguration.originRow >= 0) && (_cagePanelConfiguration.originRow < _numRows))
            {
               scp_PanelCreatorController.cagePanels.Add(_cagePanelConfiguration);
            }
            else
            {
               // The bad panel is skipped and the object is still returned, even if every panel
               // was rejected.
               Debug.LogError("[ControllerInfo] - ToGameObject_PanelCreator: There is an invalid Panel in the level!");
            }
         }

         return _go;
      }
      #endregion



      #region RegeneratorController

      private UnityEngine.GameObject ToGameObject_Regenerator(Transform _parent)
      {
         // Returns null when there are no groups; otherwise each group is converted and appended
         // in order.
         if (RegenerationGroups.Count == 0) return null;
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         RegeneratorController scp = _go.GetComponent<RegeneratorController>();
         foreach (RegeneratorGroupInfo _rgi in RegenerationGroups)
         {
            scp.regenerationGroups.Add(_rgi.ToGameOject());
         }

         return _go;
      }
      #endregion



      #region ReplicatorController

      private UnityEngine.GameObject ToGameObject_Replicator(Transform _parent)
      {
         // Null on no groups; the blank piece flag is copied before the groups are appended.
         if (ReplicationGroups.Count == 0) return null;
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         ReplicatorController scp = _go.GetComponent<ReplicatorController>();
         scp.canGrowOnBlankPieces = this.CanGrowOnBlankPieces;
         foreach (ReplicatorGroupInfo _rgi in ReplicationGroups)
         {
            scp.replicationGroups.Add(_rgi.ToGameOject());
         }

         return _go;
      }

      private UnityEngine.GameObject ToGameObject_Replicator_Layered(Transform _parent)
      {
         // Layered variant: reads ReplicationLayeredGroups and CanGrowOnBlankPieces_Layered and
         // configures an SWReplicatorLayeredController.
         if (ReplicationLayeredGroups.Count == 0) return null;
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         SWReplicatorLayeredController scp = _go.GetComponent<SWReplicatorLayeredController>();
         scp.canGrowOnBlankPieces = this.CanGrowOnBlankPieces_Layered;
         foreach (ReplicatorGroupInfo _rgi in ReplicationLayeredGroups)
         {
            scp.replicationGroups.Add(_rgi.ToGameOject());
         }

         return _go;
      }
      #endregion

      #region SpawnerController

      /// <summary>
      /// Same steps as the other spawner builders, applied to a SpecificTileSpawnerController.
      /// </summary>
      private UnityEngine.GameObject ToGameObject_Spanwer(Transform _parent, int _numRows, int _numCols,
                                                         GameObject[,] _boardPiecesGOs, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         SpecificTileSpawnerController scp_spawnerController = _go.GetComponent<SpecificTileSpawnerController>();
         scp_spawnerController.autoCalculeByWinCondition = this.autoCalculeByWinCondition;
         scp_spawnerController.isInfiniteSpawner = this.IsInfiniteSpawner;
         scp_spawnerController.totalTilesToSpawn = this.TotalTilesToSpawn;
         scp_spawnerController.initialTurnsDelay = this.DropperSpawnerInitialTurnsDelay;
         scp_spawnerController.turnsToSpawn = this.TurnsToSpawn;
         scp_spawnerController.maxTilesToSpawnPerTurn = this.MaxTilesToSpawnPerTurn;
         scp_spawnerController.maxTilesOnBoard = this.MaxTilesOnBoard;

         // Only cells within _numRows by _numCols are scanned, so spawners outside that range are
         // neither ignored nor kept.
         bool _isInList = false;
         for(int _rowIndex = 0; _rowIndex < _numRows; _rowIndex++)
         {
            for (int _colIndex = 0; _colIndex < _numCols; _colIndex++)
            {
               GameObject _go_current = _boardPiecesGOs[_rowIndex, _colIndex];
               if (_go_current == null)
               {
                  continue;
               }

               TileSpawnerBehavior scp_spawner = _boardPiecesGOs[_rowIndex, _colIndex].GetComponent<TileSpawnerBehavior>();
               if (scp_spawner != null)
               {
                  _isInList = false;
                  for (int _epIndex = 0; _epIndex < this.Spawners.Count; _epIndex++)
                  {
                     if ((this.Spawners[_epIndex].Col == _colIndex) && (this.Spawners[_epIndex].Row == _rowIndex))
                     {
                        _isInList = true;
                     }
                  }
                  
                  if(!_isInList)
                     scp_spawnerController.spawnersToIgnore.Add(scp_spawner);
               }
            }
         }
         // Built after the ignore list, from the same SpawnRule shared by all spawner builders.
         scp_spawnerController.spawnRule = SpawnRule.ToGameObject(_tilesPrefabs, _runtimeColors);

         // Each listed cell gets a despawner component; empty slots are skipped.
         foreach (CellPos _cp in this.DeSpawners)
         {
            GameObject _go_current = _boardPiecesGOs[_cp.Row, _cp.Col];
            if(_go_current == null)
            {
               continue;
            }

            DropTileDespawnerBehaviour scp_despawner = _go_current.AddComponent<DropTileDespawnerBehaviour>();
         }

         return _go;
      }
      #endregion



      #region TunnelThroughController

      private UnityEngine.GameObject ToGameObject_TunnelThrough(Transform _parent)
      {
         // Either list being empty cancels the whole tunnel and returns null.
         if ((Entries.Count == 0)  || (Exits.Count == 0)) return null;
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         TunnelThroughConfiguratorController scp = _go.GetComponent<TunnelThroughConfiguratorController>();
         foreach (CellPos _cp in Entries)
         {
            // The vector holds Row in x and Col in y, the reverse of ConveyorBeltCellInfo.Pos.
            scp.entryBoardPieces.Add(new Vector2(_cp.Row, _cp.Col));
         }

         foreach (CellPos _cp in Exits)
         {
            scp.exitBoardPieces.Add(new Vector2(_cp.Row, _cp.Col));
         }

         // A single direction applies to every entry and exit of this controller.
         scp.direction = this.Direction;

         return _go;
      }
      #endregion


      #region TurnBoardModificator

      /// <summary>
      /// Creates the object, then copies the compactor settings only if the component is present.
      /// </summary>
      private UnityEngine.GameObject ToGameObject_TurnBoardModificator(Transform _parent, int _numRows, int _numCols)
      {
         GameObject _go = Utils.GetInstanceForPrefabByNameAsChildOf(Id, Id, _parent);

         TurnBoardModificatorController scp = _go.GetComponent<TurnBoardModificatorController>();

         // Without a TurnBoardModificatorController the object is still returned, just left
         // unconfigured.
         if (scp != null)
         {
            scp.compactorSequence = this.compactorSequence;
            scp.minRowsInBoard = this.minRowsInBoard;
            scp.minColsInBoard = this.minColsInBoard;
            scp.loopSequence = this.loopSequence;
         }

         return _go;
      }
      #endregion
      /// <summary>
      /// Public entry point: picks the builder whose token equals Id and returns its result, which
      /// may be null.
      /// </summary>
      public UnityEngine.GameObject ToGameObject(Transform _parent, int _numRows, int _numCols,
                                                GameObject[,] _boardPiecesGOs, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
      {
         GameObject _go = null;

         Debug.Log("Entra como: "+Id);

         // The tokens are all distinct, so at most one branch can match and the order of the
         // checks does not change the result.
         if (Id.Equals(IRREGULAR_PANEL_CREATOR_TOKEN))
         {
            Debug.Log("Sale como: SWPanelCreator_IrregularController");
            _go = ToGameObject_IrregularPanelCreator(_parent, _boardPiecesGOs);
         }
         else if (Id.Equals(PANEL_CREATOR_TOKEN))
         {
            Debug.Log("Sale como: SWPanelCreatorController");
            _go = ToGameObject_PanelCreator(_parent, _numRows, _numCols);
         }
         else if (Id.Equals(PANEL_CREATOR_ALT_TOKEN))
         {
            Debug.Log("Sale como: SWPanelCreator_AltController");
            _go = ToGameObject_PanelCreator(_parent, _numRows, _numCols);
         }
         else if (Id.Equals(REPLICATOR_TOKEN))
         {
            Debug.Log("Sale como: SWReplicatorController");
            _go = ToGameObject_Replicator(_parent);
         }
         else if (Id.Equals(REPLICATOR_LAYERED_TOKEN))
         {
            Debug.Log("Sale como: SWReplicatorLayeredController");
            _go = ToGameObject_Replicator_Layered(_parent);
         }
         else if (Id.Equals(REGENERATOR_TOKEN))
         {
            Debug.Log("Sale como: SWRegeneratorController");
            _go = ToGameObject_Regenerator(_parent);
         }
         else if (Id.Equals(DROPPERSPAWNER_TOKEN))
         {
            Debug.Log("Sale como: SWDropperSpawnerController");
            _go = ToGameObject_DropperSpanwer(_parent, _numRows, _numCols, _boardPiecesGOs, _tilesPrefabs, _runtimeColors);
         }
         else if (Id.Equals(CONNECTIONSPAWNER_TOKEN))
         {
            Debug.Log("Sale como: SWConnectionSpawnerController");
            _go = ToGameObject_ConnectionSpanwer(_parent, _numRows, _numCols, _boardPiecesGOs, _tilesPrefabs, _runtimeColors);
         }
         else if (Id.Equals(SPAWNER_TOKEN))
         {
            Debug.Log("Sale como: SWSpawnerController");
            _go = ToGameObject_Spanwer(_parent, _numRows, _numCols, _boardPiecesGOs, _tilesPrefabs, _runtimeColors);
         }
         else if (Id.Equals(BATTLE_TOKEN))
         {
            Debug.Log("Sale como: SWBattleController");
            _go = ToGameObject_Battle(_parent);
         }
         else if (Id.Equals(PANEL_TUNNELTHROUGH_TOKEN))
         {
            Debug.Log("Sale como: SWTunnelThroughController");
            _go = ToGameObject_TunnelThrough(_parent);
         }
         else if (Id.Equals(BURRIED_SYMBOL_CREATOR_TOKEN))
         {
            Debug.Log("Sale como: SWBurriedSymbolCreatorController");
            _go = ToGameObject_BurriedSymbolCreator(_parent, _numRows, _numCols);
         }
         else if (Id.Equals(PANEL_CONVEYORBELT_TOKEN))
         {
            Debug.Log("Sale como: SWConveyorBeltController");
            _go = ToGameObject_ConveyorBelt(_parent, _numCols, _numRows);
         }
         else if (Id.Equals(TURNBOARDMODIFICATOR_TOKEN))
         {
            Debug.Log("Sale como: SWTurnBoardModificatorController");
            _go = ToGameObject_TurnBoardModificator(_parent, _numCols, _numRows);
         }

         // Null here means either an Id that matches no token or a builder that had nothing to
         // build.
         return _go;
      }
   }
}
