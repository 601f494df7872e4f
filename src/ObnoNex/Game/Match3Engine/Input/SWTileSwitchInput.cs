using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The player's finger on the board: press a tile and drag it toward a neighbour to switch them
/// (one switch per press). Anyone may block the input with DisableInput(owner) and release it with
/// EnableInput(owner); the logic also closes it while the board is not ready for a move.
/// </summary>
public class SWTileSwitchInput : MonoBehaviour
{
	/// <summary>
	/// A pressed tile is being dragged: (tile, drag from the press point, in world units).
	/// </summary>
	public static event Action<AbstractTile, Vector2> OnTileDragged;

	private readonly List<object> lockers = new List<object>();
	private bool isAllowedByLogic;

	private AbstractTile pressedTile;
	private Vector3 pressWorldPosition;
	private int pressFinger = -1;
	private bool hasSwitched;

	#region Locks
	public void EnableInput(object owner)
	{
		lockers.RemoveAll(locker => locker == null || locker.Equals(owner));
	}

	public void DisableInput(object owner)
	{
		if (!lockers.Contains(owner))
		{
			lockers.Add(owner);
		}
		ReleasePress();
	}

	/// <summary>
	/// Opened by the logic when the board is ready for a move, closed while it resolves one.
	/// </summary>
	public void SetAllowedByLogic(bool allowed)
	{
		isAllowedByLogic = allowed;
		if (!allowed)
		{
			ReleasePress();
		}
	}

	/// <summary>
	/// True when the player can switch tiles now.
	/// </summary>
	public bool IsInputEnabled()
	{
		return lockers.Count == 0 && isAllowedByLogic && Match3Manager.IsInstanceValid
			&& Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.CanPlayerMove();
	}

	#endregion

	#region MonoBehaviour
	private void OnEnable()
	{
		FingerGestures.OnFingerEvent += HandleOnFingerEvent;
	}

	private void OnDisable()
	{
		FingerGestures.OnFingerEvent -= HandleOnFingerEvent;
		ReleasePress();
	}
	#endregion

	#region Fingers
	private void HandleOnFingerEvent(FingerEvent fingerEvent)
	{
		if (fingerEvent == null || !Match3Manager.IsInstanceValid)
		{
			return;
		}
		switch (fingerEvent.Name)
		{
			case "OnFingerDown":
				HandleFingerDown(fingerEvent);
				break;
			case "OnFingerMove":
				if (fingerEvent.Finger != null && fingerEvent.Finger.Index == pressFinger)
				{
					HandleFingerMove(fingerEvent.Position);
				}
				break;
			case "OnFingerUp":
				if (fingerEvent.Finger != null && fingerEvent.Finger.Index == pressFinger)
				{
					ReleasePress();
				}
				break;
		}
	}

	private void HandleFingerDown(FingerEvent fingerEvent)
	{
		ReleasePress();
		if (!IsInputEnabled())
		{
			return;
		}

		AbstractTile tile = null;
		if (fingerEvent.Selection != null)
		{
			tile = fingerEvent.Selection.GetComponentInParent<AbstractTile>();
		}
		Vector3 worldPosition = ScreenToBoardPlane(fingerEvent.Position);
		if (tile == null)
		{
			tile = GetTileAtWorldPosition(worldPosition);
		}
		if (tile == null || !MatchesFinder.IsMovableTile(tile))
		{
			return;
		}

		pressedTile = tile;
		pressWorldPosition = worldPosition;
		pressFinger = fingerEvent.Finger != null ? fingerEvent.Finger.Index : 0;
		hasSwitched = false;
	}

	private void HandleFingerMove(Vector2 screenPosition)
	{
		if (pressedTile == null || hasSwitched)
		{
			return;
		}

		Vector3 worldPosition = ScreenToBoardPlane(screenPosition);
		Vector2 drag = new Vector2(worldPosition.x - pressWorldPosition.x, worldPosition.y - pressWorldPosition.y);
		if (OnTileDragged != null)
		{
			OnTileDragged(pressedTile, drag);
		}

		float threshold = Match3Manager.Instance.configuration != null ? Match3Manager.Instance.configuration.tileSwitch_dragThreshold : 0.4f;
		float tileSize = Mathf.Min(Mathf.Abs(Match3BoardRenderer.horizTileDistance), Mathf.Abs(Match3BoardRenderer.vertTileDistance));
		if (drag.magnitude < threshold * tileSize || !IsInputEnabled())
		{
			return;
		}

		Match3BoardPiece.LinkType direction;
		if (Mathf.Abs(drag.x) >= Mathf.Abs(drag.y))
		{
			direction = drag.x > 0f ? Match3BoardPiece.LinkType.Right : Match3BoardPiece.LinkType.Left;
		}
		else
		{
			direction = drag.y > 0f ? Match3BoardPiece.LinkType.Top : Match3BoardPiece.LinkType.Bottom;
		}

		hasSwitched = true;
		Match3BoardPiece piece = pressedTile.BoardPiece as Match3BoardPiece;
		Match3BoardPiece target = piece != null ? piece.GetNeighbor(direction) : null;
		if (target != null && target.Tile != null)
		{
			Match3Manager.Instance.boardAnimations.TryToMoveTile(pressedTile, target.Tile);
		}
	}

	private void ReleasePress()
	{
		pressedTile = null;
		pressFinger = -1;
		hasSwitched = false;
	}
	#endregion

	#region Board positions
	/// <summary>
	/// The point of the board plane under a screen position, seen from the game camera.
	/// </summary>
	private Vector3 ScreenToBoardPlane(Vector2 screenPosition)
	{
		Camera camera = Match3Manager.Instance.gameCamera != null ? Match3Manager.Instance.gameCamera : Camera.main;
		Board board = Match3Manager.Instance.ActiveBoard;
		if (camera == null)
		{
			return new Vector3(screenPosition.x, screenPosition.y, 0f);
		}
		float boardZ = board != null ? board.transform.position.z : 0f;
		float distance = Mathf.Abs(boardZ - camera.transform.position.z);
		Vector3 world = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, distance));
		world.z = boardZ;
		return world;
	}

	public AbstractTile GetTileAtWorldPosition(Vector3 worldPosition)
	{
		Board board = Match3Manager.Instance.ActiveBoard;
		if (board == null || board.boardRenderer == null || board.boardData == null)
		{
			return null;
		}
		BoardCoord coord = board.boardRenderer.GetCoordFromWorldPosition(worldPosition);
		AbstractBoardPiece piece = board.boardData[coord];
		return piece != null ? piece.Tile : null;
	}

	public AbstractTile GetTileAtScreenPosition(Vector2 screenPosition)
	{
		return GetTileAtWorldPosition(ScreenToBoardPlane(screenPosition));
	}
	#endregion
}
