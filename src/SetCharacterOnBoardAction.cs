/*
 * Places a character over the board cell named in its data and turns it toward another cell or by
 * a fixed angle, but only after the game cameras have been resized. InitComponent records the
 * starting rotation and subscribes to the resize event. That event sets boardInit, and only after
 * that do OnEnter and OnUpdate reposition the character. Each repositioning also writes the cell
 * into temporal data under the board piece keys, where SpawnTileOnBoardAction reads its target,
 * and then raises the finish event.
 */
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;
using System;

public class SetCharacterOnBoardAction : AbstractAction
{
    #region DataClass
    [System.Serializable]
    public class SetCharacterOnBoardActionData : AbstractAction.AbstractActionData
    {
        /// <summary>
        /// Column and row of the target cell. Only -1 in both leaves the character where it is.
        /// They are stored under "x" and "y" when serialized.
        /// </summary>
        public int col = -1;
        public int row = -1;
        /// <summary>
        /// Cell to face. The character turns toward it only when neither value is -1.
        /// </summary>
        public int lookAtCol = -1;
        public int lookAtRow = -1;
        /// <summary>
        /// Degrees added to the starting Z rotation. Any nonzero value replaces the look-at
        /// rotation.
        /// </summary>
        public float offsetZ = 0f;

        public SetCharacterOnBoardActionData(SetCharacterOnBoardAction.SetCharacterOnBoardActionData other) : base(other)
        {
            this.col = other.col;
            this.row = other.row;
            this.lookAtCol = other.lookAtCol;
            this.lookAtRow = other.lookAtRow;
            this.offsetZ = other.offsetZ;
        }

        public SetCharacterOnBoardActionData()
        {
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictionary = base.Serialize();
            dictionary.Add("x", this.col);
            dictionary.Add("y", this.row);
            dictionary.Add("lookAtCol", this.lookAtCol);
            dictionary.Add("lookAtRow", this.lookAtRow);
            dictionary.Add("offsetZ", this.offsetZ);
            return dictionary;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)jsonData;
            // Missing keys fall back to -1, which leaves positioning and facing off, and offsetZ
            // falls back to 0.
            this.col = StarWarsUtils.TryGetValue<int>(dictionary, "x", -1);
            this.row = StarWarsUtils.TryGetValue<int>(dictionary, "y", -1);
            this.lookAtCol = StarWarsUtils.TryGetValue<int>(dictionary, "lookAtCol", -1);
            this.lookAtRow = StarWarsUtils.TryGetValue<int>(dictionary, "lookAtRow", -1);
            this.offsetZ = StarWarsUtils.TryGetValue<float>(dictionary, "offsetZ", 0f);
        }
    }
    #endregion
    #region Vars
    public SetCharacterOnBoardActionData editorData = new SetCharacterOnBoardActionData();
    protected SetCharacterOnBoardActionData Data { get { return (SetCharacterOnBoardActionData)this.data; } }
    /// <summary>
    /// Stays false until the cameras report their resize, so no placement happens before then.
    /// </summary>
    private bool boardInit = false;
    /// <summary>
    /// Local Euler rotation captured once in InitComponent. offsetZ is always added to this value,
    /// so repeated calls don't accumulate turns.
    /// </summary>
    private Vector3 currentRot;
    #endregion
    #region LifeCicle
    public override void InitData()
    {
        this.data = new SetCharacterOnBoardActionData(editorData);
    }

    public override void InitComponent()
    {
        base.InitComponent();
        currentRot = Character.transform.localRotation.eulerAngles;

        ResizeCamera.OnAllCamerasResized += Match3Logic_OnAllCamerasResized;
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
        ResizeCamera.OnAllCamerasResized -= Match3Logic_OnAllCamerasResized;
    }
    #endregion
    #region PublicAPI
    public override void OnEnter()
    {
        base.OnEnter();

        if (boardInit)
        {
            SetPositionAndRotation();
        }
    }

    /// <summary>
    /// Once the board is ready, placement repeats on every update, and the finish event is raised
    /// on each of those calls.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (boardInit)
        {
            SetPositionAndRotation();
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>()
        {
            {this.GetType().Name, Data.Serialize()}
        };
    }

    public override void Deserialize(object jsonData)
    {
        editorData = new SetCharacterOnBoardActionData();
        editorData.Deserialize(jsonData);
    }
    #endregion
    #region PrivateMetods
    /// <summary>
    /// Runs when all cameras are resized: it enables per-update placement and places the character
    /// at once.
    /// </summary>
    private void Match3Logic_OnAllCamerasResized()
    {
        boardInit = true;
        SetPositionAndRotation();
    }

    private void SetPositionAndRotation()
    {
        SetPosition();
        SetRotation();

        RaiseOnFinishAction();
    }

    private void SetPosition()
    {
        Vector2 targetBoardPosition = new Vector2(Data.col, Data.row);

        // Only the exact pair (-1,-1) skips placement; a single -1 is still used as a coordinate.
        if (!targetBoardPosition.Equals(new Vector2(-1f, -1f)))
        {
            // Stored as (col,row). SpawnTileOnBoardAction reads this back using y as the row and x
            // as the column.
            SetTemporalData(AbstractAction.boardPieceKey, targetBoardPosition);
            SetTemporalData(AbstractAction.prevBoardPieceKey, targetBoardPosition);

            Vector3 pos = StarWarsUtils.Instance.GetBoardPosition(Data.row, Data.col);
            // Shift by a quarter of the character's size: for sizeOnBoard (2,2), the point moves
            // 0.5 units right and 0.5 units down.
            Vector2 tileSize = Character.Animator.sizeOnBoard * 0.25f;
            // Building a Vector2 here drops z to 0.
            pos = new Vector2(pos.x + tileSize.x, pos.y - tileSize.y);
            Camera cam = StarWarsUtils.Instance.GetCameraLayer(Character.Animator.transform.gameObject.layer);
            // The board point is projected through the game camera, then unprojected through the
            // camera for the character's layer at the point's distance. This puts the character
            // over that cell in its own view.
            Vector3 screenPos = Match3Manager.Instance.gameCamera.WorldToScreenPoint(pos);
            screenPos.z = Vector3.Distance(cam.transform.position, pos);
            Vector3 finalPos = cam.ScreenToWorldPoint(screenPos);

            Character.transform.position = finalPos;
        }
    }

    private void SetRotation()
    {
        if (Data.lookAtCol != -1 && Data.lookAtRow != -1)
        {
            // x holds the row and y the column, matching the GetBoardPosition(row, col) order used
            // in SetPosition.
            Vector2 lookAtPosition = new Vector2(Data.lookAtRow, Data.lookAtCol);
            Vector3 pos = StarWarsUtils.Instance.GetBoardPosition(lookAtPosition.x, lookAtPosition.y);
            Camera cam = StarWarsUtils.Instance.GetCameraLayer(Character.gameObject.layer);
            Camera gameCam = Match3Manager.Instance.gameCamera;
            Vector3 screenPos = gameCam.WorldToScreenPoint(pos);
            // Depth here is the point's z in the layer camera's local space, not the straight
            // distance used in SetPosition.
            screenPos.z = cam.transform.InverseTransformPoint(pos).z;
            Vector3 finalPos = cam.ScreenToWorldPoint(screenPos);

            // Angle of the target as seen from the character in the XY plane, where 0 points along
            // +X.
            float angle = Mathf.Atan2(finalPos.y - Character.transform.position.y, finalPos.x - Character.transform.position.x) * Mathf.Rad2Deg;
            // Subtracting 90 makes the local up axis face the target. A target straight above
            // gives 90, then 0, so there is no turn.
            float realAngle = angle - 90f;

            Vector3 eulerRot = Quaternion.AngleAxis(realAngle, Vector3.forward).eulerAngles;
            Character.transform.rotation = Quaternion.Euler(eulerRot);
            Vector3 rot = Character.transform.localRotation.eulerAngles;
            // Keeps only the local Y and Z parts of the rotation just applied.
            rot.x = 0;
            Character.transform.localRotation = Quaternion.Euler(rot);
        }
        if (Data.offsetZ != 0)
        {
            // Overwrites any look-at result with the start rotation turned by offsetZ around Z.
            Character.transform.localRotation = Quaternion.Euler(new Vector3(this.currentRot.x, this.currentRot.y, this.currentRot.z + Data.offsetZ));
        }
    }

    #endregion
}
