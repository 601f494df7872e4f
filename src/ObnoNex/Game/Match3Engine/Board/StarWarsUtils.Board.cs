using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TileSpawnInfo = AbstractAction.AbstractActionData.TileSpawnInfo;

namespace ObnoNex.Utils
{
    /// <summary>
    /// Board helpers of the game's utilities, on the active board of Match3Manager: pieces by cell,
    /// by rectangle or by type, the tiles matching a TileSpawnInfo, the world position of a cell and
    /// the flying copy of a tile used by the characters' animations.
    /// </summary>
    public partial class StarWarsUtils
    {
        /// <summary>
        /// How a tile copy flies: speed (units per second when speed based, else the duration in
        /// seconds), delay before leaving, jump height, scale reached half way and how long the copy
        /// lingers (scaled by lingerScale) once it lands.
        /// </summary>
        [Serializable]
        public class TweenMoveProperties
        {
            public float speed = 0.5f;
            public float delay;
            public float jumpPower;
            public float scaleMultiplier = 1f;
            public float lingerScale = 1f;
            public bool isSpeedBased;

            public TweenMoveProperties()
            {
            }

            public TweenMoveProperties(float speed, float delay, float jumpPower, float scaleMultiplier, float lingerScale, bool isSpeedBased)
            {
                this.speed = speed;
                this.delay = delay;
                this.jumpPower = jumpPower;
                this.scaleMultiplier = scaleMultiplier;
                this.lingerScale = lingerScale;
                this.isSpeedBased = isSpeedBased;
            }
        }

        #region Pieces
        /// <summary>
        /// The piece of the cell on the active board, or null.
        /// </summary>
        public AbstractBoardPiece GetBoardPiece(int row, int col)
        {
            BoardData boardData = ActiveBoardData;
            if (boardData == null || !boardData.IsValidPos(row, col))
            {
                return null;
            }
            return boardData[row, col];
        }

        /// <summary>
        /// The pieces of the rectangle starting at the cell (x = column, y = row) and spanning size
        /// (x = columns, y = rows).
        /// </summary>
        public List<AbstractBoardPiece> GetBoardPieces(Vector2 boardPosition, Vector2 size)
        {
            List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
            int firstRow = (int)boardPosition.y;
            int firstCol = (int)boardPosition.x;
            int rows = Mathf.Max(1, (int)size.y);
            int cols = Mathf.Max(1, (int)size.x);
            for (int row = firstRow; row < firstRow + rows; row++)
            {
                for (int col = firstCol; col < firstCol + cols; col++)
                {
                    AbstractBoardPiece piece = GetBoardPiece(row, col);
                    if (piece != null)
                    {
                        pieces.Add(piece);
                    }
                }
            }
            return pieces;
        }

        /// <summary>
        /// Every piece of that kind on the active board.
        /// </summary>
        public List<AbstractBoardPiece> GetBoardPieces<TPiece>() where TPiece : AbstractBoardPiece
        {
            List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
            BoardData boardData = ActiveBoardData;
            if (boardData == null)
            {
                return pieces;
            }
            foreach (AbstractBoardPiece piece in boardData.GetAllPieces())
            {
                if (piece is TPiece)
                {
                    pieces.Add(piece);
                }
            }
            return pieces;
        }

        /// <summary>
        /// World position of the cell (rounded to the nearest cell); zero off the board.
        /// </summary>
        public Vector3 GetBoardPosition(float row, float col)
        {
            AbstractBoardPiece piece = GetBoardPiece(Mathf.RoundToInt(row), Mathf.RoundToInt(col));
            return piece != null ? piece.transform.position : Vector3.zero;
        }
        #endregion

        #region Tiles
        public List<AbstractTile> GetTilesOnBoard(TileSpawnInfo tileInfo)
        {
            return GetTilesOnBoard(tileInfo, null, null);
        }

        /// <summary>
        /// The tiles of the active board matching the info, outside the excluded zones.
        /// </summary>
        public List<AbstractTile> GetTilesOnBoard(TileSpawnInfo tileInfo, List<BoardZone> excludeZones)
        {
            return GetTilesOnBoard(tileInfo, null, excludeZones);
        }

        /// <summary>
        /// The tiles of the active board matching the info and none of the excluded infos, outside
        /// the excluded zones.
        /// </summary>
        public List<AbstractTile> GetTilesOnBoard(TileSpawnInfo tileInfo, List<TileSpawnInfo> excludeTilesInfo, List<BoardZone> excludeZones)
        {
            List<AbstractTile> tiles = new List<AbstractTile>();
            BoardData boardData = ActiveBoardData;
            if (boardData == null || tileInfo == null)
            {
                return tiles;
            }
            foreach (AbstractTile tile in boardData.GetAllTilesInBoard())
            {
                if (tile == null || tile.BoardPiece == null || tile.isDestroying || !tileInfo.IsSameTile(tile))
                {
                    continue;
                }
                if (excludeTilesInfo != null && excludeTilesInfo.Exists(info => info != null && info.IsSameTile(tile)))
                {
                    continue;
                }
                if (excludeZones != null && excludeZones.Exists(zone => zone != null && zone.Contains(tile.BoardPiece.BoardPosition)))
                {
                    continue;
                }
                tiles.Add(tile);
            }
            return tiles;
        }

        /// <summary>
        /// A copy of the tile's look flies from the tile to the destination (on the game camera's
        /// plane). onCopyMade runs once the copy leaves (the tile itself may go), onLanded when it
        /// arrives; the copy is destroyed after that.
        /// </summary>
        public GameObject CreateFakeTileAndMoveTo(AbstractTile tile, Vector3 destination, TweenMoveProperties properties, Action<GameObject> onCopyMade, Action<GameObject> onLanded)
        {
            if (tile == null)
            {
                return null;
            }
            if (properties == null)
            {
                properties = new TweenMoveProperties();
            }
            GameObject source = tile.tileModelTransform != null ? tile.tileModelTransform.gameObject : tile.gameObject;
            GameObject copy = new GameObject("Fake " + tile.name);
            if (source != tile.gameObject)
            {
                GameObject model = Instantiate(source, copy.transform);
                model.transform.localPosition = Vector3.zero;
            }
            copy.transform.position = source.transform.position;
            copy.transform.localScale = source.transform.lossyScale;
            if (Match3Manager.IsInstanceValid && Match3Manager.Instance.fxPool != null)
            {
                copy.transform.SetParent(Match3Manager.Instance.fxPool, true);
            }
            if (onCopyMade != null)
            {
                onCopyMade(copy);
            }

            Vector3 startScale = copy.transform.localScale;
            Tween move;
            if (properties.jumpPower != 0f)
            {
                Vector3 middle = (copy.transform.position + destination) * 0.5f + Vector3.up * properties.jumpPower;
                move = copy.transform.DOPath(new Vector3[] { copy.transform.position, middle, destination }, properties.speed, PathType.CatmullRom);
            }
            else
            {
                move = copy.transform.DOMove(destination, properties.speed);
            }
            if (properties.isSpeedBased)
            {
                move.SetSpeedBased();
            }
            move.SetDelay(properties.delay);
            if (properties.scaleMultiplier != 1f)
            {
                copy.transform.DOScale(startScale * properties.scaleMultiplier, Mathf.Max(0.01f, EstimatedDuration(copy.transform.position, destination, properties) * 0.5f))
                    .SetDelay(properties.delay).SetLoops(2, LoopType.Yoyo);
            }
            move.OnComplete(() =>
            {
                if (onLanded != null)
                {
                    onLanded(copy);
                }
                float linger = Mathf.Max(0f, properties.lingerScale - 1f);
                if (copy != null)
                {
                    Destroy(copy, linger);
                }
            });
            return copy;
        }
        #endregion

        #region Private
        private static BoardData ActiveBoardData
        {
            get { return Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null; }
        }

        private static float EstimatedDuration(Vector3 from, Vector3 to, TweenMoveProperties properties)
        {
            if (!properties.isSpeedBased)
            {
                return properties.speed;
            }
            return properties.speed > 0f ? Vector3.Distance(from, to) / properties.speed : 0f;
        }
        #endregion
    }
}
