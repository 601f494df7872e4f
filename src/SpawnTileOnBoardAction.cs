/*
 * Puts a tile of a configured type and color onto a board cell that an earlier action stored in
 * temporal data, once the board is idle. OnEnter starts a coroutine that waits until the board
 * stops reshuffling and is stable. The coroutine then reads the target cell, refreshes the tile
 * info, and either spawns directly or first flies a fake tile from the character to the cell.
 * After spawning it marks the board unstable so the engine checks it again, and the finish event
 * is raised through the callback chain.
 */
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using UnityEngine;
using System;

public class SpawnTileOnBoardAction : AbstractAction
{
    #region DataClass
    [System.Serializable]
    public class SpawnTileOnBoardActionData : AbstractAction.AbstractActionData
    {

        public TileSpawnInfo tileToSpawn;

        /// <summary>
        /// When true, a fake tile is thrown from the character's spawn transform before the real
        /// tile appears.
        /// </summary>
        public bool doFakeTileAnimFromCharacter = false;
        /// <summary>
        /// When true, dropping onto a cell that can combine with the tile triggers that combination
        /// instead of spawning a tile.
        /// </summary>
        public bool forceTriggerIfDropOnSpecial = false;

        public SpawnTileOnBoardActionData(SpawnTileOnBoardAction.SpawnTileOnBoardActionData other) : base(other)
        {
            this.tileToSpawn = new TileSpawnInfo(other.tileToSpawn);
            this.doFakeTileAnimFromCharacter = other.doFakeTileAnimFromCharacter;
            this.forceTriggerIfDropOnSpecial = other.forceTriggerIfDropOnSpecial;
        }

        public SpawnTileOnBoardActionData()
        {
            this.tileToSpawn = new TileSpawnInfo();
            this.doFakeTileAnimFromCharacter = false;
            this.forceTriggerIfDropOnSpecial = false;
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictionary = base.Serialize();
            dictionary.Add("tileToSpawn", this.tileToSpawn.Serialize());
            dictionary.Add("doFakeTileAnimFromCharacter", this.doFakeTileAnimFromCharacter);
            dictionary.Add("forceTriggerIfDropOnSpecial", this.forceTriggerIfDropOnSpecial);
            return dictionary;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)jsonData;
            // Unlike the other keys, tileToSpawn is read by index, so it must be present; a
            // missing key throws KeyNotFoundException.
            this.tileToSpawn.Deserialize(dictionary["tileToSpawn"]);
            this.doFakeTileAnimFromCharacter = StarWarsUtils.TryGetValue<bool>(dictionary, "doFakeTileAnimFromCharacter", false);
            this.forceTriggerIfDropOnSpecial = StarWarsUtils.TryGetValue<bool>(dictionary, "forceTriggerIfDropOnSpecial", false);
        }
    }
    #endregion
    #region Vars
    public SpawnTileOnBoardActionData editorData = new SpawnTileOnBoardActionData();
    public SpawnTileOnBoardActionData Data { get { return (SpawnTileOnBoardActionData)this.data; } }
    /// <summary>
    /// The tile to spawn. UpdateTileInfoToSpawn refreshes these right before each spawn, and
    /// subclasses override how they are chosen.
    /// </summary>
    protected int tileType = -1;
    protected int tileColor = -1;
    private TriggersCombinedController triggerController;
    #endregion
    #region LifeCicle
    public override void InitData()
    {
        this.data = new SpawnTileOnBoardActionData(editorData);
    }

    public override void InitComponent()
    {
        base.InitComponent();
        this.triggerController = Match3Manager.Instance.triggersCombinedController;
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
        // Stops any spawn still waiting for the board, so it cannot run after this component is
        // destroyed.
        StopAllCoroutines();
    }
    #endregion
    #region PublicAPI
    public override void OnEnter()
    {
        base.OnEnter();
        StartCoroutine(SpawnTilesAsync(delegate
        {
            RaiseOnFinishAction();
        }));
    }

    protected virtual void UpdateTileInfoToSpawn()
    {
        tileType = Data.tileToSpawn.tileType;
        // Only a by-color entry with color 0 gets a random generic color; every other entry uses
        // its stored color.
        tileColor = (Data.tileToSpawn.isByColor &&  Data.tileToSpawn.tileColor == 0) ? RuleEntry.genericColors[Match3Manager.Instance.probabilisticSpawnController.GetRandomTileColor()] : Data.tileToSpawn.tileColor;
    }

    private IEnumerator SpawnTilesAsync(Action onFinish)
    {
        // Checked once per frame, so no spawn starts while the board is reshuffling or settling.
        while (Match3Manager.Instance.boardShuffleController.IsBoardReshuffling || !Match3Manager.Instance.logic.IsBoardStable)
        {
            yield return null;
        }
        BoardData board = Match3Manager.Instance.boardData;
        // The default key is boardPieceKey, which SetCharacterOnBoardAction fills with its
        // (col,row) cell.
        string key = string.IsNullOrEmpty(Data.keyForManageData) ? AbstractAction.boardPieceKey : Data.keyForManageData;
        object targetOnBoard = GetTemporalData(key);
        // No stored value means defaultVector, which skips spawning and finishes at once.
        Vector2 target = targetOnBoard != null ? (Vector2)targetOnBoard : defaultVector;
        // Runs before the target check, so SpawnMultiTileOnBoardAction still advances its pick
        // even when nothing spawns.
        UpdateTileInfoToSpawn();
        if (!target.Equals(defaultVector))
        {
            // The stored vector is (col,row), so y indexes the row and x the column.
            AbstractBoardPiece piece = (AbstractBoardPiece)board[(int)target.y, (int)target.x];
            if (Data.doFakeTileAnimFromCharacter)
            {
                ThrowTileAnim(piece, () => SpawnTileOnBoard(piece, onFinish));
            }
            else
            {
                SpawnTileOnBoard(piece, onFinish);
            }
        }
        else
        {
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }

    private void SpawnTileOnBoard(AbstractBoardPiece piece, Action OnFinish)
    {
        if (piece != null)
        {
            // Taken before spawning so that the old tile can be destroyed after the new one is
            // placed.
            AbstractTile tile = piece.Tile;
            bool shouldSpawnTile = true;
            // CombineWithVirtualTile is called only when the flag is set. If it reports a
            // combination, no new tile is spawned, but the old tile is still destroyed below.
            if (Data.forceTriggerIfDropOnSpecial && VirtualTilesCombiner.CombineWithVirtualTile(piece, tileType, tileColor))
            {
                Debug.Log("TRIGGERING!!!!", Color.cyan, Debug.Priority.Medium);
                shouldSpawnTile = false;
            } 
            if (shouldSpawnTile)
            {
                Debug.Log("SPAWNED!!!!", Color.cyan, Debug.Priority.Medium);
                Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, tileType, tileColor);
            }
            if (tile != null)
            {
                UnityEngine.Object.Destroy(tile.gameObject);
            }
            // Marking the board unstable and requesting a check lets the engine resolve the new
            // tile. It also holds later spawns in their wait loop until the board settles.
            Match3Manager.Instance.logic.IsBoardStable = false;
            Match3Manager.Instance.logic.TryCheckStableBoard();
            if (OnFinish != null)
            {
                OnFinish();
            }
        }
    }

    private void ThrowTileAnim(AbstractBoardPiece piece, Action OnFinish)
    {
        // A separate tile used only for the throw animation; the real tile is spawned later by the
        // callback.
        AbstractTile fakeTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTile(tileType, tileColor);
        if (fakeTile != null)
        {
            int row = piece.BoardPosition.row;
            int col = piece.BoardPosition.col;
            int initialLayer = fakeTile.gameObject.layer;
            fakeTile.gameObject.name = "FAKE_BOMB";
            fakeTile.transform.position = Character.Animator.spawnTransform.position;
            // The fake tile starts on the character's layer, and the helper then moves it back to
            // its own layer at the same viewport position.
            fakeTile.gameObject.SetLayerRecursively(Character.Animator.spawnTransform.gameObject.layer);
            StarWarsUtils.Instance.ChangeLayerInSameViewportPosition(fakeTile.gameObject, initialLayer);
            // Destroys the fake tile when its move ends.
            Action<GameObject> starWarsUtils_OnFinish = delegate (GameObject go)
            {
                fakeTile.DestroyGameObject();
            };

            // Goes on to the real spawn when the animation finishes.
            Action<GameObject> starWarsUtils_OnAnimationFinish = delegate (GameObject go)
            {
                if (OnFinish != null)
                {
                    OnFinish();
                }
            };
            StarWarsUtils.Instance.CreateFakeTileAndMoveTo(fakeTile, piece.transform.position, new StarWarsUtils.TweenMoveProperties(10f, 0.1f, 0f, 1.25f, 1.3f, true), starWarsUtils_OnFinish, starWarsUtils_OnAnimationFinish);
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {this.GetType().Name, Data.Serialize()}
        };
    }

    public override void Deserialize(object jsonData)
    {
        editorData = new SpawnTileOnBoardActionData();
        editorData.Deserialize(jsonData);
    }
    #endregion
}
