/*
 * A board piece that records which side, player, enemy or none, has claimed it and reports that
 * claim to the board as a layer count. After InitComponent, a coroutine waits one frame, finds the
 * BattleController among the active board's controllers and reapplies the serialized owner so the
 * renderer shows the matching sprite. When the piece is hit, or when a destroyed tile rests on it,
 * the owner becomes the side whose turn it is. Each owner change swaps the sprite and raises a
 * static event.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using System;

public class BattleBoardPiece : Match3BoardPiece
{
	public enum PieceOwnedBy
	{
		none,
		player,
		enemy
	}

	/// <summary>
	/// Raised after every owner assignment, including the first one in DelayedInit, so listeners
	/// can get the piece even when its owner stayed the same.
	/// </summary>
	public static event System.Action<BattleBoardPiece>		OnBattelBoardPieceOwnerChanged;

	public	PieceOwnedBy	ownedBy;

	/// <summary>
	/// Stays null until DelayedInit finds it, and OnAnyTileDestroyed returns early while it is
	/// null.
	/// </summary>
	private BattleController	battleController;

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		Match3Logic.OnWinGame -= HandleOnWinGame;
	}

	public override void InitComponent(AbstractBoardRenderer _boardRenderer)
	{
		base.InitComponent(_boardRenderer);

		StartCoroutine(DelayedInit());

		// Both subscriptions are removed in OnDestroy, and the tile-destroyed one is also dropped
		// when the game is won.
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		Match3Logic.OnWinGame += HandleOnWinGame;
	}

	public override void HitPiece()
	{
		base.HitPiece();

		// Outside the player and enemy turns the owner is left as it was.
		if (battleController.turn == BattleController.TurnStates.playerTurn)
		{
			SetOwnedByPlayer();
		}
		else if (battleController.turn == BattleController.TurnStates.enemyTurn)
		{
			SetOwnedByEnemy();
		}
	}

	public override bool HasLayers()
	{
		base.HasLayers();

		return true;
	}

	/// <summary>
	/// Owner maps to a count: player 0, none 1, enemy 2. For example, a piece held by the enemy
	/// reports two layers left.
	/// </summary>
	public override int GetLayersLeft()
	{
		base.GetLayersLeft();

		if (ownedBy == PieceOwnedBy.player)
		{
			return 0;
		}
		else if (ownedBy == PieceOwnedBy.enemy)
		{
			return 2;
		}
		else
		{
			return 1;
		}
	}

		

	void HandleOnAnyTileDestroyed (AbstractTile tile)
	{
		// The ownership check runs in the callback passed to LockDestroyTurn rather than directly
		// in this handler.
		Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => {
			
			OnAnyTileDestroyed(tile);
		});
	}

	void HandleOnWinGame()
	{
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
	}

	void OnAnyTileDestroyed(AbstractTile tile)
	{
		if (battleController == null)
		{
			return;
		}

		// Every piece hears every tile event, so only tiles resting on this piece change its
		// owner.
		if (tile.BoardPiece == this)
		{
			if (battleController.turn == BattleController.TurnStates.playerTurn)
			{
				SetOwnedByPlayer();
			}
			else if (battleController.turn == BattleController.TurnStates.enemyTurn)
			{
				SetOwnedByEnemy();
			}
		}
	}

	IEnumerator DelayedInit()
	{
		// Waiting one frame lets the active board's controllers exist before the search.
		yield return null;

		if (Singleton<Match3Manager>.IsInstanceValid)
		{
			// If several BattleControllers are listed, the last one found is kept.
			foreach (AbstractBoardController controller in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers)
			{
				if (controller is BattleController)
				{
					battleController = controller as BattleController;
				}
			}
		}


		if (ownedBy == PieceOwnedBy.player)
		{
			SetOwnedByPlayer();
		}
		else if (ownedBy == PieceOwnedBy.enemy)
		{
			SetOwnedByEnemy();
		}
		else
		{
			SetOwnedByNone();
		}
	}

	void SetOwnedByPlayer()
	{
		ownedBy = PieceOwnedBy.player;
		(pieceRenderer as BattleBoardPieceRenderer).SetPlayerOwnedSprite();

		if (OnBattelBoardPieceOwnerChanged != null)
		{
			OnBattelBoardPieceOwnerChanged(this);
		}
	}

	void SetOwnedByEnemy()
	{
		ownedBy = PieceOwnedBy.enemy;
		(pieceRenderer as BattleBoardPieceRenderer).SetEnemyOwnedSprite();

		if (OnBattelBoardPieceOwnerChanged != null)
		{
			OnBattelBoardPieceOwnerChanged(this);
		}
	}

	void SetOwnedByNone()
	{
		ownedBy = PieceOwnedBy.none;
		(pieceRenderer as BattleBoardPieceRenderer).SetEmptySprite();

		if (OnBattelBoardPieceOwnerChanged != null)
		{
			OnBattelBoardPieceOwnerChanged(this);
		}
	}

}
