/*
 * Loads a level from JSON and builds it as a GameObject tree. CreateLevelFromString deserializes a
 * LevelInfo, GetRequiredPrefabs lists the prefab names its boards use, and ToGameObject builds a
 * root object with a MultiBoardLevel holding each board built from its BoardInfo.
 */
using System.Collections.Generic;
using System;
using JsonFx.Json;

namespace LevelLayoutEditor.Data
{
   [System.Serializable]
   public sealed class LevelInfo
   {

      public List<BoardInfo> boards;

      public LevelInfo()
      {
      }

      /// <summary>
      /// Deserializes with JsonFx; any exception is logged with its message and null is returned,
      /// so callers must check for null.
      /// </summary>
      public static LevelInfo CreateLevelFromString(string _data)
      {
			try
			{
				return JsonReader.Deserialize<LevelInfo> (_data);
      }
			catch (Exception _e)
			{
				UnityEngine.Debug.LogError (string.Format ("[LevelInfo] - CreateLevelFromString: {0}", _e.Message));
			}
			return null;
      }

      /// <summary>
      /// Collects each distinct board piece and tile prefab name in order of first appearance,
      /// skipping null or empty names and tile names containing the random or empty tile markers.
      /// </summary>
      public string[] GetRequiredPrefabs()
      {
         List<string> _requiredPrefabs = new List<string>();

         foreach (BoardInfo _bi in this.boards)
         {
            foreach (string _boardPiece in _bi.BoardPiecePrefabNames)
		       {
                  if (string.IsNullOrEmpty(_boardPiece)) continue;
                  // List.Contains keeps the result free of duplicates at the cost of a linear scan
                  // per name.
                  if (!_requiredPrefabs.Contains(_boardPiece)) _requiredPrefabs.Add(_boardPiece);
              }
            foreach (string _tilePiece in _bi.TilePrefabNames)
              {
                  if (string.IsNullOrEmpty(_tilePiece) || _tilePiece.Contains("SWTile_Random") || 
                      _tilePiece.Contains ("SWTile_Empty")) continue;
                  if (!_requiredPrefabs.Contains(_tilePiece)) _requiredPrefabs.Add(_tilePiece);
              }
         }

         return _requiredPrefabs.ToArray();
      }

      /// <summary>
      /// Builds the root object named after the level, adds a MultiBoardLevel, then builds each
      /// board as a child of the root.
      /// </summary>
      public UnityEngine.GameObject ToGameObject(string _levelName, Dictionary<string, UnityEngine.GameObject> _prefabs)
      {
         UnityEngine.GameObject _rootGo = new UnityEngine.GameObject(_levelName);
         if (_rootGo == null)
         {
            UnityEngine.Debug.LogError(string.Format("[LevelInfo] - ToGameObject: Unable to create the Root GO for level {0}", _levelName));
            return null;
         }

         MultiBoardLevel _mbLevel = _rootGo.AddComponent<MultiBoardLevel>();
         if (_mbLevel == null)
         {
            UnityEngine.Debug.LogError(string.Format("[LLevelInfo] - ToGameObject: Unable to add the MultiBoardLevel component for level {0}", _levelName));
            return null;
         }

         List<Board> _boards = new List<Board>();
         foreach (BoardInfo _bi in this.boards)
         {
            // The current board count is the new board's index, so boards are numbered 0, 1, 2 in
            // list order.
            UnityEngine.GameObject _go_board = _bi.ToGameObject(_boards.Count, _rootGo.transform, _prefabs);

            Board _board = _go_board.GetComponent<Board>();
            // A board object without a Board component stops the build and returns null at once.
            if (_board == null) return null;

            _boards.Add(_board);
         }

         _mbLevel.boards = _boards.ToArray();
			// Only with more than one board does the root take the first board's layer; a single
			// board leaves the root's layer untouched.
			if (_mbLevel.boards.Length > 1)
			{
				_rootGo.layer = _mbLevel.boards [0].gameObject.layer;
			}

         return _rootGo;
      }
   }
}
