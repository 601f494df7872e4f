using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;

/// <summary>
/// The board side of the tutorials: places the tiles of a tutorial match and keeps them from being
/// shuffled, locks the board (every tile unmoveable behind a dark layer, through the
/// TutorialBoardTilesLayerController) except the tiles the player may use, shows a helper hand and
/// raises OnMatchDone when the player makes the tutorial move. UnLockBoard undoes it all.
/// </summary>
public class TutorialBoardController : Singleton<TutorialBoardController>
{
	/// <summary>
	/// The player made the move of the tutorial match.
	/// </summary>
	public static event Action OnMatchDone;

	public TutorialBoardTilesLayerController tilesLayerController;
	public GameObject helperHandPrefab;
	public float handMoveDuration = 0.8f;

	private readonly List<TutorialTileLayerInfo> highlightedTiles = new List<TutorialTileLayerInfo>();
	private readonly List<AbstractTile> protectedTiles = new List<AbstractTile>();
	private TutorialBoardConfig currentConfig;
	private AbstractTile tileToMove;
	private bool waitingForMatch;
	private bool isInputLocked;
	private bool handStoppedForever;
	private GameObject helperHand;
	private Tween handTween;
	private float lastMoveTime;

	/// <summary>
	/// Tiles the link and destroy power-up is limited to while its tutorial plays; 0 when free.
	/// </summary>
	public int LinkAndDestroyTutorialTargets { get; private set; }

	public bool IsHelperHandShowing
	{
		get { return helperHand != null && helperHand.activeSelf; }
	}

	#region MonoBehaviour
	private void Awake()
	{
		if (tilesLayerController == null)
		{
			tilesLayerController = GetComponentInChildren<TutorialBoardTilesLayerController>();
		}
		if (tilesLayerController == null)
		{
			tilesLayerController = gameObject.AddComponent<TutorialBoardTilesLayerController>();
		}
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		StopAllCoroutines();
		KillHand();
	}
	#endregion

	#region Input
	public void LockInput()
	{
		if (!isInputLocked && Match3Manager.IsInstanceValid && Match3Manager.Instance.tileSwitchInput != null)
		{
			Match3Manager.Instance.tileSwitchInput.DisableInput(this);
			isInputLocked = true;
		}
	}

	public void UnlockInput()
	{
		if (isInputLocked && Match3Manager.IsInstanceValid && Match3Manager.Instance.tileSwitchInput != null)
		{
			Match3Manager.Instance.tileSwitchInput.EnableInput(this);
		}
		isInputLocked = false;
	}
	#endregion

	#region Tutorial match
	/// <summary>
	/// Puts the tiles of the match on their cells (a tile already of that type and colour stays) and
	/// keeps them from being shuffled or targeted until the board is unlocked.
	/// </summary>
	public void SpawnAndProtectTutorialMatch(TutorialBoardConfig config)
	{
		if (config == null || !Match3Manager.IsInstanceValid || Match3Manager.Instance.boardData == null)
		{
			return;
		}
		currentConfig = config;
		List<AbstractTile> placed = new List<AbstractTile>();
		if (config.tutorialTiles != null)
		{
			foreach (TutorialTileConfig tileConfig in config.tutorialTiles)
			{
				placed.Add(PlaceAndProtect(tileConfig));
			}
		}
		if (config.tutorialTileToMove != null)
		{
			tileToMove = PlaceAndProtect(config.tutorialTileToMove);
			placed.Add(tileToMove);
		}
		BreakLinesAround(placed);
		if (config.tutorialTileToMove != null)
		{
			AbstractTile target = GetTile(config.targetRow, config.targetCol);
			if (target != null && !protectedTiles.Contains(target))
			{
				Protect(target);
			}
			waitingForMatch = true;
		}
	}

	public void HighlightInvolvedTiles(TutorialBoardConfig config)
	{
		if (config == null)
		{
			return;
		}
		HighlightTiles(config.GetInvolvedTiles());
	}

	/// <summary>
	/// Locks the whole board; the tiles of the match stay in front of the dark layer.
	/// </summary>
	public void LockBoard(TutorialBoardConfig config, bool applyDarkness, bool forceLockAll)
	{
		if (config != null)
		{
			AddHighlighted(config.GetInvolvedTiles());
		}
		tilesLayerController.LockAll(applyDarkness, forceLockAll, true);
	}

	/// <summary>
	/// Shows the tiles of the match in front of the dark layer; only the tile to move and its target
	/// may be moved (every involved tile when the tutorial asks for no move), so the shown move is the
	/// only one taken. The rest stays locked.
	/// </summary>
	public void UnlockInvolvedTiles(TutorialBoardConfig config)
	{
		if (config == null)
		{
			return;
		}
		List<TutorialTileLayerInfo> involved = config.GetInvolvedTiles();
		List<TutorialTileLayerInfo> moveable = involved;
		if (config.tutorialTileToMove != null)
		{
			moveable = new List<TutorialTileLayerInfo> { config.tutorialTileToMove.ToLayerInfo(), new TutorialTileLayerInfo(config.targetRow, config.targetCol) };
		}
		AddHighlighted(involved);
		tilesLayerController.UnlockTiles(moveable, involved);
	}

	/// <summary>
	/// Whether the cell is shown in front of the dark layer.
	/// </summary>
	public bool IsHighlightedTile(int row, int col)
	{
		return highlightedTiles.Exists(t => t.row == row && t.col == col);
	}

	/// <summary>
	/// While the tutorial match is pending, shows the move again after hintDelay seconds without a
	/// move (the hand was touched away or the player waits).
	/// </summary>
	public IEnumerator HintMatch(TutorialBoardConfig config)
	{
		float delay = config != null && config.hintDelay > 0 ? config.hintDelay : 5f;
		lastMoveTime = Time.time;
		while (waitingForMatch && config == currentConfig)
		{
			if (!handStoppedForever && !IsHelperHandShowing && Time.time - lastMoveTime >= delay)
			{
				LaunchMatchHelperHand(config);
			}
			yield return null;
		}
	}
	#endregion

	#region Lock and highlight
	public void LockTilesLayer(bool applyDarkness, bool forceLockAll, bool lockBoardMovement)
	{
		tilesLayerController.LockAll(applyDarkness, forceLockAll, lockBoardMovement);
	}

	/// <summary>
	/// Only these tiles stay usable (in front of the dark layer); the rest is locked.
	/// </summary>
	public void UnlockTiles(List<TutorialTileLayerInfo> tiles)
	{
		if (tiles == null)
		{
			return;
		}
		AddHighlighted(tiles);
		tilesLayerController.UnlockTiles(tiles, tiles);
	}

	public void HighlightTiles(List<TutorialTileLayerInfo> tiles)
	{
		AddHighlighted(tiles);
		tilesLayerController.HighlightTiles(tiles);
	}

	public void DarkenTiles(List<TutorialTileLayerInfo> tiles)
	{
		if (tiles != null)
		{
			highlightedTiles.RemoveAll(t => tiles.Contains(t));
		}
		tilesLayerController.DarkenTiles(tiles);
	}

	public void DarkenHighlightedTiles()
	{
		DarkenTiles(new List<TutorialTileLayerInfo>(highlightedTiles));
	}

	/// <summary>
	/// Unlocks and highlights the cells holding a mission tile.
	/// </summary>
	public void UnlockMissionTile()
	{
		BoardData boardData = Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
		if (boardData == null)
		{
			return;
		}
		List<TutorialTileLayerInfo> cells = new List<TutorialTileLayerInfo>();
		foreach (AbstractTile tile in boardData.GetAllTilesInBoard())
		{
			if (tile != null && tile.tileType == TileType.MissionTile && tile.BoardPiece != null)
			{
				cells.Add(new TutorialTileLayerInfo(tile.BoardPiece.BoardPosition.row, tile.BoardPiece.BoardPosition.col));
			}
		}
		UnlockTiles(cells);
	}

	/// <summary>
	/// Back to a normal board: no lock, no dark layer, no hand, the match tiles unprotected.
	/// </summary>
	public void UnLockBoard()
	{
		StopHelperHand(true);
		waitingForMatch = false;
		currentConfig = null;
		tileToMove = null;
		LinkAndDestroyTutorialTargets = 0;
		UnlockInput();
		tilesLayerController.UnlockAll();
		foreach (AbstractTile tile in protectedTiles)
		{
			if (tile != null)
			{
				tile.canBeShuffled = true;
				tile.cantBeTarget = false;
			}
		}
		protectedTiles.Clear();
		highlightedTiles.Clear();
		handStoppedForever = false;
	}
	#endregion

	#region Helper hand
	/// <summary>
	/// The hand goes from the tile to move to its target cell, again and again.
	/// </summary>
	public void LaunchMatchHelperHand(TutorialBoardConfig config)
	{
		if (config == null || config.tutorialTileToMove == null)
		{
			return;
		}
		handStoppedForever = false;
		List<Vector3> path = new List<Vector3>();
		AddCellPosition(path, config.tutorialTileToMove.row, config.tutorialTileToMove.col);
		AddCellPosition(path, config.targetRow, config.targetCol);
		LaunchHand(path, handMoveDuration);
	}

	/// <summary>
	/// The hand goes through the cells in order (a link to draw), secondsPerTile each.
	/// </summary>
	public void LaunchWayHelperHand(List<TutorialTileLayerInfo> tiles, float secondsPerTile)
	{
		if (tiles == null)
		{
			return;
		}
		handStoppedForever = false;
		List<Vector3> path = new List<Vector3>();
		foreach (TutorialTileLayerInfo tile in tiles)
		{
			if (tile != null)
			{
				AddCellPosition(path, tile.row, tile.col);
			}
		}
		LaunchHand(path, Mathf.Max(0.01f, secondsPerTile) * Mathf.Max(1, path.Count - 1));
	}

	/// <summary>
	/// Hides the hand; forever also keeps HintMatch from showing it again.
	/// </summary>
	public void StopHelperHand(bool forever)
	{
		if (forever)
		{
			handStoppedForever = true;
		}
		KillHand();
	}

	/// <summary>
	/// The player touched the hand: it hides until the hint shows it again.
	/// </summary>
	public void AutoStopHelperHand()
	{
		lastMoveTime = Time.time;
		StopHelperHand(false);
	}

	private void LaunchHand(List<Vector3> path, float duration)
	{
		KillHand();
		if (path.Count == 0)
		{
			return;
		}
		if (helperHand == null)
		{
			helperHand = helperHandPrefab != null ? Instantiate(helperHandPrefab) : new GameObject("TutorialHelperHand");
			helperHand.transform.SetParent(transform);
		}
		helperHand.SetActive(true);
		helperHand.transform.position = path[0];
		if (path.Count > 1)
		{
			handTween = helperHand.transform.DOPath(path.ToArray(), duration).SetLoops(-1);
		}
	}

	private void KillHand()
	{
		if (handTween != null)
		{
			handTween.Kill();
			handTween = null;
		}
		if (helperHand != null)
		{
			helperHand.SetActive(false);
		}
	}

	private static void AddCellPosition(List<Vector3> path, int row, int col)
	{
		BoardData boardData = Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
		if (boardData != null && boardData.IsValidPos(row, col) && boardData[row, col] != null)
		{
			path.Add(boardData[row, col].transform.position);
		}
	}
	#endregion

	#region Other board elements
	/// <summary>
	/// The droid (link and destroy) power-up takes only this many tiles while its tutorial plays.
	/// </summary>
	public void ActivateLinkAndDestroyTutorialHelper(int targets)
	{
		LinkAndDestroyTutorialTargets = Mathf.Max(0, targets);
	}

	public void SetBoardExtenderControllerCurrentTiles(int tiles)
	{
		BoardExtenderController extender = GetBoardController<BoardExtenderController>();
		if (extender != null)
		{
			extender.SetCurrentDestroyTiles(tiles);
		}
	}

	public SWConnectionSpawner GetConnectionSpawner()
	{
		SWConnectionSpawner spawner = GetBoardController<SWConnectionSpawner>();
		if (spawner == null && Match3Manager.IsInstanceValid && Match3Manager.Instance.ActiveBoard != null)
		{
			spawner = Match3Manager.Instance.ActiveBoard.GetComponentInChildren<SWConnectionSpawner>();
		}
		return spawner;
	}

	private T GetBoardController<T>() where T : AbstractBoardController
	{
		if (!Match3Manager.IsInstanceValid || Match3Manager.Instance.ActiveBoard == null)
		{
			return null;
		}
		foreach (AbstractBoardController controller in Match3Manager.Instance.ActiveBoard.abstractBoardControllers)
		{
			if (controller is T)
			{
				return controller as T;
			}
		}
		return null;
	}
	#endregion

	#region Private
	private AbstractTile PlaceAndProtect(TutorialTileConfig tileConfig)
	{
		if (tileConfig == null)
		{
			return null;
		}
		AbstractTile tile = GetTile(tileConfig.row, tileConfig.col);
		bool sameTile = tile != null && tile.tileType == tileConfig.tileType && (tileConfig.tileColor == 0 || tile.tileColor == tileConfig.tileColor);
		if (!sameTile)
		{
			Board board = Match3Manager.Instance.ActiveBoard;
			if (board == null || board.boardRenderer == null)
			{
				return tile;
			}
			AbstractTile newTile = board.boardRenderer.SpawnSpecificTileAt(new BoardCoord(tileConfig.row, tileConfig.col), tileConfig.tileType, tileConfig.tileColor, false);
			if (newTile != null)
			{
				if (tile != null)
				{
					tile.DestroyGameObject();
				}
				tile = newTile;
			}
		}
		Protect(tile);
		return tile;
	}

	private void Protect(AbstractTile tile)
	{
		if (tile == null)
		{
			return;
		}
		tile.canBeShuffled = false;
		tile.cantBeTarget = true;
		protectedTiles.Add(tile);
	}

	/// <summary>
	/// The placed tiles may line up three with the random tiles beside them (or a target of their
	/// colour): such a tile takes another colour, so no match of its own clears the tutorial's tiles.
	/// </summary>
	private static void BreakLinesAround(List<AbstractTile> placed)
	{
		BoardData boardData = Match3Manager.Instance.boardData;
		Board board = Match3Manager.Instance.ActiveBoard;
		for (int row = 0; row < boardData.numRows; row++)
		{
			for (int col = 0; col < boardData.numColumns; col++)
			{
				Match3BoardPiece piece = boardData[row, col] as Match3BoardPiece;
				AbstractTile tile = piece != null ? piece.Tile : null;
				if (tile == null || placed.Contains(tile) || tile.tileType != TileType.Normal || board == null || board.boardRenderer == null)
				{
					continue;
				}
				List<int> lineColors = new List<int>();
				AddPairColor(lineColors, row, col - 2, row, col - 1);
				AddPairColor(lineColors, row, col - 1, row, col + 1);
				AddPairColor(lineColors, row, col + 1, row, col + 2);
				AddPairColor(lineColors, row - 2, col, row - 1, col);
				AddPairColor(lineColors, row - 1, col, row + 1, col);
				AddPairColor(lineColors, row + 1, col, row + 2, col);
				int tileType;
				int tileColor;
				if (lineColors.Contains(tile.tileColor) && piece.initialTileSpawnRule.GetTileToSpawn(out tileType, out tileColor, lineColors)
					&& board.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, tileType, tileColor, false) != null)
				{
					tile.DestroyGameObject();
				}
			}
		}
	}

	private static void AddPairColor(List<int> colors, int row1, int col1, int row2, int col2)
	{
		AbstractTile first = GetTile(row1, col1);
		AbstractTile second = GetTile(row2, col2);
		if (first != null && second != null && first.CanBeMatched && second.CanBeMatched && first.tileColor != 0 && first.tileColor == second.tileColor)
		{
			colors.Add(first.tileColor);
		}
	}

	private static AbstractTile GetTile(int row, int col)
	{
		BoardData boardData = Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
		if (boardData == null || !boardData.IsValidPos(row, col) || boardData[row, col] == null)
		{
			return null;
		}
		return boardData[row, col].Tile;
	}

	private void AddHighlighted(List<TutorialTileLayerInfo> tiles)
	{
		if (tiles == null)
		{
			return;
		}
		foreach (TutorialTileLayerInfo tile in tiles)
		{
			if (tile != null && !highlightedTiles.Contains(tile))
			{
				highlightedTiles.Add(tile);
			}
		}
	}

	/// <summary>
	/// The tutorial move is the tile to move switched (with its target, or any tile when the tutorial
	/// placed none).
	/// </summary>
	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		lastMoveTime = Time.time;
		if (!waitingForMatch)
		{
			return;
		}
		if (tileToMove != null && firstTile != tileToMove && secondTile != tileToMove)
		{
			return;
		}
		waitingForMatch = false;
		StopHelperHand(true);
		if (OnMatchDone != null)
		{
			OnMatchDone();
		}
	}
	#endregion
}
