/*
 * Runs a level built from several board steps. LevelStep holds a position reference, a score
 * condition and an inclusive row/column window. Awake builds a small FSM with only the idle state
 * registered. Subclasses get tile-movement notices through the virtual handler, limit play to a
 * window with DisableTilesInRange, and use WaitForStableBoardCoroutine to put off work until the
 * board settles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using UnityEngine;

[Serializable]
public class LevelStep
{
	public Transform positionReference;

	public LevelStepCondition levelStepCondition;

	public int minMatcheableRow;
	public int maxMatcheableRow;
	public int minMatcheableCol;
	public int maxMatcheableCol;
}

[Serializable]
public class LevelStepCondition
{
	public int score;
}


public class MegaBoardLevel : MonoBehaviour
{
	public List<LevelStep> levelSteps;


	protected DropTile[] dropTiles;

	[Header("References")]
	public Transform movingObject;
	[Header("FSM")]
	[Space(5)]
	public IdleState idleState;
	public FSM fsm;

	private AbstractTile tempTile;
	private bool isInRange;

	/// <summary>
	/// Runs FindObjectsOfType on every read and stores the result in dropTiles, so each access
	/// scans the whole scene.
	/// </summary>
	public DropTile[] DropTiles
	{
		get
		{
			dropTiles = FindObjectsOfType<DropTile>();
			return dropTiles;
		}
	}

	[Header("General Settings")]
	[Range(0, 2)]
	public float movementSpeed = 1f;

	protected virtual void Awake()
	{
		fsm = FSM.CreateFSM(this);
		fsm.fsmName = "MoveBoard FSM";
		fsm.AddFSMState(idleState);
	}

	protected virtual void Start()
	{
		// Subscribed here and removed in OnDestroy. The event is static, so without the removal it
		// would keep calling into a destroyed level.
		AbstractTile.OnTileMovingChanged += HandleOnTileMovingChanged;
	}

	protected virtual void OnDestroy()
	{
		AbstractTile.OnTileMovingChanged -= HandleOnTileMovingChanged;
	}

	protected virtual void HandleOnTileMovingChanged(AbstractTile tile)
	{
	}
	/// <summary>
	/// Clamps each bound to the board, then visits every cell. Tiles inside the inclusive window
	/// get outOfCamera and cantBeTarget set to false, and all others get true. Example: on a 9-row
	/// board, minRow -2 and maxRow 12 clamp to 0..8. If minRow ends up above maxRow, no tile is in
	/// range.
	/// </summary>
	protected void DisableTilesInRange(int minRow, int maxRow, int minCol, int maxCol)
	{
		BoardData data = Match3Manager.Instance.boardData;

		minRow = Mathf.FloorToInt(Mathf.Clamp(minRow, 0, data.numRows - 1));
		maxRow = Mathf.FloorToInt(Mathf.Clamp(maxRow, 0, data.numRows - 1));
		minCol = Mathf.FloorToInt(Mathf.Clamp(minCol, 0, data.numColumns - 1));
		maxCol = Mathf.FloorToInt(Mathf.Clamp(maxCol, 0, data.numColumns - 1));

		for (int i = 0; i < data.numRows; i++)
		{
			for (int j = 0; j < data.numColumns; j++)
			{
				if (data[i, j].Tile != null)
				{
					tempTile = data[i, j].Tile;
					isInRange = (
							i >= minRow && i <= maxRow && j >= minCol && j <= maxCol
							);
					tempTile.outOfCamera = !isInRange;
					tempTile.cantBeTarget = !isInRange;
				}
			}
		}
	}
	/// <summary>
	/// Checks once per frame and calls onDone only after the board reports stable. A null onDone
	/// throws on invocation.
	/// </summary>
	protected IEnumerator WaitForStableBoardCoroutine(Action onDone)
	{
		while (!Match3Manager.Instance.logic.IsBoardStable)
		{
			yield return null;
		}

		onDone();
	}

	[Serializable]
	public class IdleState : FSM.FSMState
	{
		public override void Init()
		{
			base.Init();
		}
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			Match3Manager.Instance.tileSwitchInput.EnableInput(this);
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	public void ChangeStateToIdle(Hashtable hashtable = null)
	{
		fsm.ChangeState(idleState, hashtable);
	}
}
