/*
 * Serializable data for one match-3 board, saved through JsonFx and turned into a live scene
 * hierarchy. Cells are read through GetCell and AllCells, which tolerate null rows, null cells and
 * out-of-range indexes, so a ragged grid is allowed. The prefab-name properties are marked
 * JsonIgnore so they are not written out, and they list names with repeats. ToGameObject needs the
 * loaded prefabs keyed by name. It sets up the board and renderer, resolves colours, registers
 * tile prefabs, builds pieces row by row, adds condition holders, and builds the controllers last,
 * each receiving the piece grid.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
   /// <summary>
   /// One board of a level: its grid of cells (Cells[row][col]; a cell without a board piece Id is a
   /// hole), its board controllers and its colours. ToGameObject builds the board object the game
   /// plays: the board prefab Id (or a bare Board), one piece per cell with its first tile or spawn
   /// rule and spawner, the goals and moves holders and the controllers.
   /// </summary>
   [System.Serializable]
   public sealed class BoardInfo
   {
      public const string DEFAULT_ID_TOKEN = "SWBoard";
      /// <summary>
      /// These names are used for the child objects created when the board has no win or lose
      /// holder.
      /// </summary>
      public const string WIN_CONDITIONS_NAME = "WinConditions";
      public const string LOSE_CONDITIONS_NAME = "LoseConditions";

      /// <summary>
      /// Board prefab (Resources); without it the board is built from scratch.
      /// </summary>
      public string Id = DEFAULT_ID_TOKEN;
      /// <summary>
      /// NumRows and NumCols drive ToGameObject's loops. Positions beyond what Cells holds come
      /// back null from GetCell and are built as holes.
      /// </summary>
      public int NumRows;
      public int NumCols;
      public List<List<CellInfo>> Cells = new List<List<CellInfo>>();
      public List<ControllerInfo> Controllers = new List<ControllerInfo>();
      /// <summary>
      /// The generic colours of the board; empty keeps the game's.
      /// </summary>
      public List<int> Colors = new List<int>();

      public BoardInfo()
      {
      }

      public CellInfo GetCell(int _row, int _col)
      {
         // Every index and every null is checked, so a missing position returns null instead of
         // throwing.
         if (this.Cells == null || _row < 0 || _row >= this.Cells.Count || this.Cells[_row] == null || _col < 0 || _col >= this.Cells[_row].Count)
         {
            return null;
         }
         return this.Cells[_row][_col];
      }

      private IEnumerable<CellInfo> AllCells
      {
         get
         {
            // This walks rows lazily and in order, skipping null rows and null cells, so the name
            // properties never see a null cell.
            if (this.Cells == null) yield break;
            foreach (List<CellInfo> _row in this.Cells)
            {
               if (_row == null) continue;
               foreach (CellInfo _cell in _row)
               {
                  if (_cell != null) yield return _cell;
               }
            }
         }
      }

      [JsonIgnore]
      public IEnumerable<string> BoardPiecePrefabNames
      {
         get
         {
            foreach (CellInfo _cell in AllCells)
            {
               // Names are not deduplicated: a board of 81 cells with the same piece yields that
               // Id 81 times.
               if (_cell.BoardPiece != null && !string.IsNullOrEmpty(_cell.BoardPiece.Id)) yield return _cell.BoardPiece.Id;
            }
         }
      }

      /// <summary>
      /// The tiles placed on cells and every tile prefab a spawn rule or controller names.
      /// </summary>
      [JsonIgnore]
      public IEnumerable<string> TilePrefabNames
      {
         get
         {
            foreach (CellInfo _cell in AllCells)
            {
               if (_cell.Tile == null) continue;
               if (!string.IsNullOrEmpty(_cell.Tile.Id)) yield return _cell.Tile.Id;
               if (_cell.Tile.InitialTileSpawnRule != null)
               {
                  foreach (string _name in _cell.Tile.InitialTileSpawnRule.TilePrefabNames) yield return _name;
               }
            }
            // A second pass over the cells collects spawner rules, so every tile name from the
            // cells comes before any spawner name.
            foreach (CellInfo _cell in AllCells)
            {
               if (_cell.Spawner != null && _cell.Spawner.SpawnRule != null)
               {
                  foreach (string _name in _cell.Spawner.SpawnRule.TilePrefabNames) yield return _name;
               }
            }
            if (this.Controllers == null) yield break;
            foreach (ControllerInfo _controller in this.Controllers)
            {
               if (_controller == null) continue;
               if (_controller.SpawnRule != null)
               {
                  foreach (string _name in _controller.SpawnRule.TilePrefabNames) yield return _name;
               }
               if (_controller.RegenerationGroups != null)
               {
                  foreach (RegeneratorGroupInfo _group in _controller.RegenerationGroups)
                  {
                     if (_group != null && !string.IsNullOrEmpty(_group.TileId)) yield return _group.TileId;
                  }
               }
               // Both replication lists are read the same way through a temporary array, and
               // either one may be null.
               foreach (List<ReplicatorGroupInfo> _groups in new List<ReplicatorGroupInfo>[] { _controller.ReplicationGroups, _controller.ReplicationLayeredGroups })
               {
                  if (_groups == null) continue;
                  foreach (ReplicatorGroupInfo _group in _groups)
                  {
                     if (_group != null && !string.IsNullOrEmpty(_group.TileId)) yield return _group.TileId;
                  }
               }
            }
         }
      }

      public GameObject ToGameObject(int _index, Transform _parent, Dictionary<string, GameObject> _prefabs)
      {
         string _name = string.Format("Board {0}", _index);
         GameObject _go = null;
         // Resources.Load checks that the prefab exists before it is instantiated by name. If the
         // helper still returns null, the bare object below is built instead.
         if (!string.IsNullOrEmpty(this.Id) && Resources.Load<GameObject>(this.Id) != null)
         {
            _go = Utils.GetInstanceForPrefabByNameAsChildOf(this.Id, _name, _parent);
         }
         if (_go == null)
         {
            _go = new GameObject(_name);
            _go.transform.SetParent(_parent, false);
         }

         Board _board = _go.GetComponent<Board>();
         if (_board == null) _board = _go.AddComponent<Board>();
         _board.levelPosition = _index;

         // The board's assigned renderer is used first, then any renderer among its children
         // (inactive ones included), and one is added only if neither exists.
         Match3BoardRenderer _renderer = _board.boardRenderer != null ? _board.boardRenderer : _go.GetComponentInChildren<Match3BoardRenderer>(true);
         if (_renderer == null) _renderer = _go.AddComponent<Match3BoardRenderer>();
         _board.boardRenderer = _renderer;
         _renderer.numRows = this.NumRows;
         _renderer.numColumns = this.NumCols;

         // Colours are resolved once, before any cell is built, because every cell and controller
         // receives this same array.
         int[] _runtimeColors = GetRuntimeColors(_renderer);
         AddTilePrefabs(_renderer, _prefabs);

         // Pieces, their first tiles and spawners
         GameObject[,] _boardPiecesGOs = new GameObject[System.Math.Max(0, this.NumRows), System.Math.Max(0, this.NumCols)];
         for (int _row = 0; _row < this.NumRows; _row++)
         {
            for (int _col = 0; _col < this.NumCols; _col++)
            {
               CellInfo _cell = GetCell(_row, _col);
               // Holes leave a null slot in the grid that the controllers later receive.
               if (_cell == null || _cell.BoardPiece == null || string.IsNullOrEmpty(_cell.BoardPiece.Id)) continue;

               GameObject _piece = _cell.ToGameObject(_row, _col, _go.transform, _renderer, _prefabs, _prefabs, _runtimeColors);
               if (_piece == null) continue;

               AbstractBoardPiece _boardPiece = _piece.GetComponent<AbstractBoardPiece>();
               if (_boardPiece != null) _boardPiece.BoardPosition = new BoardCoord(_row, _col);
               _boardPiecesGOs[_row, _col] = _piece;
            }
         }

         // Condition holders are added after the pieces and before the controllers.
         AddConditions(_board);

         // Controllers; one that can not be built is logged and left out.
         if (this.Controllers != null)
         {
            foreach (ControllerInfo _controller in this.Controllers)
            {
               if (_controller == null || string.IsNullOrEmpty(_controller.Id)) continue;
               // The try keeps one failing controller from stopping the rest, and the board is
               // still returned.
               try
               {
                  _controller.ToGameObject(_go.transform, this.NumRows, this.NumCols, _boardPiecesGOs, _prefabs, _runtimeColors);
               }
               catch (System.Exception _e)
               {
                  Debug.LogError(string.Format("[BoardInfo] - ToGameObject: controller {0} of board {1} can not be built: {2}", _controller.Id, _index, _e.Message));
               }
            }
         }

         return _go;
      }

      /// <summary>
      /// The board's colours: the level's when it gives them (they become the game's generic
      /// colours), else the first ones of the game's generic colours.
      /// </summary>
      private int[] GetRuntimeColors(Match3BoardRenderer _renderer)
      {
         if (this.Colors != null && this.Colors.Count > 0)
         {
            // This replaces the static genericColors for the whole game, so boards built later
            // without colours of their own take this board's colours.
            RuleEntry.genericColors = this.Colors.ToArray();
            _renderer.maximumNumBoardColors = this.Colors.Count;
            // A second ToArray gives the caller an array separate from the static one.
            return this.Colors.ToArray();
         }

         // The count is clamped to at least 1 and at most the number of generic colours. For
         // example, a maximum of 7 with 5 generic colours copies 5, and a maximum of 0 copies 1.
         int _count = Mathf.Clamp(_renderer.maximumNumBoardColors, 1, RuleEntry.genericColors.Length);
         int[] _colors = new int[_count];
         System.Array.Copy(RuleEntry.genericColors, _colors, _count);
         return _colors;
      }

      private static void AddTilePrefabs(Match3BoardRenderer _renderer, Dictionary<string, GameObject> _prefabs)
      {
         if (_prefabs == null) return;
         foreach (GameObject _prefab in _prefabs.Values)
         {
            AbstractTile _tile = _prefab != null ? _prefab.GetComponent<AbstractTile>() : null;
            // Only prefabs with an AbstractTile are added, each once, so repeated builds don't
            // duplicate entries.
            if (_tile != null && !_renderer.tilesPrefabs.Contains(_prefab))
            {
               _renderer.tilesPrefabs.Add(_prefab);
            }
         }
      }

      /// <summary>
      /// The goals and moves holders the level loader fills: kept from the board prefab, else
      /// created.
      /// </summary>
      private static void AddConditions(Board _board)
      {
         // The search includes inactive children, so holders disabled in the board prefab are
         // reused rather than duplicated.
         MultipleWinConditions _winConditions = _board.GetComponentInChildren<MultipleWinConditions>(true);
         if (_winConditions == null)
         {
            GameObject _winGo = new GameObject(WIN_CONDITIONS_NAME);
            _winGo.transform.SetParent(_board.transform, false);
            // A created holder is the SWMultipleWinCondition subtype, while an existing holder of
            // any MultipleWinConditions type is kept as it is.
            _winConditions = _winGo.AddComponent<SWMultipleWinCondition>();
         }
         _board.winCondition = _winConditions;

         LoseMoves _loseMoves = _board.GetComponentInChildren<LoseMoves>(true);
         if (_loseMoves == null)
         {
            GameObject _loseGo = new GameObject(LOSE_CONDITIONS_NAME);
            _loseGo.transform.SetParent(_board.transform, false);
            _loseMoves = _loseGo.AddComponent<LoseMoves>();
         }
         _board.loseCondition = _loseMoves;
      }
   }
}
