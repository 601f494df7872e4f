/*
 * Moves a tile from one board piece to another with a shrink-and-grow animation. Init stores the
 * source and destination and whether to wait for the destination to empty. TryTeleport checks the
 * source tile and starts a coroutine that waits out any running teleport, then DoTeleport sets the
 * teleporting flag and runs TeleportFromConnectedPortal, whose finish callback clears it. The tile
 * shrinks into From's position plus offset, reappears at To's offset, is assigned to To.Piece and
 * grows back to its scale while moving onto that piece.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System;

public class TeleportTileBehavior : MonoBehaviour
{
	[System.Serializable]
	public class TeleportInfo
	{
		public Match3BoardPiece Piece;
		public Vector3 Offset = Vector3.zero;

		public TeleportInfo() { }
		public TeleportInfo(Match3BoardPiece piece, Vector3 offset)
		{
			Piece = piece;
			Offset = offset;
		}

		/// <summary>
		/// Adds the offset to the piece's local position, so a piece at (1,2,0) with offset
		/// (0,-0.5,0) gives (1,1.5,0).
		/// </summary>
		public Vector3 TeleportPosition { get { return Piece.LocalPosition + Offset; } }
	}

	#region FIELDS
	[SerializeField] protected TeleportInfo From;
	[SerializeField] protected TeleportInfo To;

	/// <summary>
	/// True from DoTeleport until the finish callback runs, including the early exit when the
	/// destination is occupied.
	/// </summary>
	protected bool teleporting = false;
	protected bool waitForNullOnTo = false;

	private bool showDebug = true;
	#endregion

	#region PROPERTIES
	public bool IsTeleporting { get { return teleporting; } }
	#endregion


	#region INTERNAL
	public void Init(TeleportInfo from, TeleportInfo to, bool _waitForNullOnTo = false)
	{
		From = from;
		To = to;
		waitForNullOnTo = _waitForNullOnTo;
	}

	/// <summary>
	/// Inits the teleport from Connected Portal, Returning if the check is succsesful.
	/// </summary>
	/// <returns><c>true</c>, Init process, <c>false</c> otherwise.</returns>
	public bool TryTeleport(Action OnFinish = null)
	{
		bool result = false;

		// Returning true only means the teleport was queued; the move itself may wait for another
		// teleport and for a valid tile.
		if (!teleporting && IsValidTileToTeleport(From.Piece.Tile))
		{
			result = true;
			StartCoroutine(WaitForFinishTeleport(OnFinish));
		}

		return result;
	}

	public bool IsValidTileToTeleport(AbstractTile tile)
	{
		return tile != null && !tile.isDestroying && !tile.IsMatched && !tile.IsMoving && !tile.isTileSwitching && (!tile.cantBeTarget || tile is ConveyorBeltEmptyTile);
	}
	#endregion

	#region IEnumerators
	private IEnumerator WaitForFinishTeleport(Action OnFinish)
	{
		// Waits here while another teleport on this component is in progress.
		while (teleporting)
		{
			Log("WAITING FOR FINISH TELEPORT: " + From.Piece.BoardPosition);
			yield return null;
		}

		DoTeleport(OnFinish);
	}
	#endregion

	#region LOGIC
	private void DoTeleport(Action OnFinish)
	{
		// The flag is checked again because another teleport may have started while this coroutine
		// waited.
		if (!teleporting)
		{
			teleporting = true;
			StartCoroutine(TeleportFromConnectedPortal(() =>
			{
				teleporting = false;

				if (OnFinish != null)
					OnFinish();
			}));
		}
	}

	private IEnumerator TeleportFromConnectedPortal(Action OnFinish)
	{
		// Checks the tiles only after the current frame has ended.
		yield return new WaitForEndOfFrame();

		while (!IsValidTileToTeleport(From.Piece.Tile))
		{
			Log("WAITING FOR VALID TILE AT " + From.Piece.BoardPosition);
			yield return null;
		}

		// A settled tile on the destination either makes this wait or ends the teleport, and the
		// finish callback still runs so the teleporting flag is cleared.
		if (To.Piece.Tile != null && !To.Piece.Tile.IsMoving)
		{
			if (waitForNullOnTo)
			{
				// The loop waits while To holds a settled tile, the same state that led
				// here.
				while (To.Piece.Tile != null && !To.Piece.Tile.IsMoving)
				{
					Log("WAITING FOR VALID NULL TILE AT " + From.Piece.BoardPosition);
					yield return null;
				}
			}
			else
			{
				Log("NOT TELEPORT BECAUSE TILE NOT NULL");
				if (OnFinish != null)
					OnFinish();
				yield break;
			}
		}

		AbstractTile fromTile = From.Piece.Tile;
		// The speed is at least 5 and each half of the animation takes 0.5 / speed seconds; speed
		// 10 gives 0.05 s per half, and speed 2 is raised to 5, giving 0.1 s.
		float cachedGravitySpeed = Mathf.Max(fromTile.gravity.fallingSpeedBeforeStop, 5f);
		Vector3 cachedLocalScale = fromTile.transform.localScale;

		float time = (1f / cachedGravitySpeed) * 0.5f;

		fromTile.transform.DOLocalMove(From.TeleportPosition, time);
		fromTile.transform.DOScale(Vector3.zero, time).OnComplete(() =>
		{
			fromTile.transform.localPosition = To.TeleportPosition;
			// The destination takes the tile halfway through, but the tile's own BoardPiece is
			// updated only after it has grown back.
			To.Piece.Tile = fromTile;

			fromTile.transform.DOLocalMove(To.Piece.LocalPosition, time);
			fromTile.transform.DOScale(cachedLocalScale, time).OnComplete(() =>
			{
				fromTile.BoardPiece = To.Piece;

				if (OnFinish != null)
					OnFinish();
			});
		});
	}
	#endregion

	#region DEBUG
	/// <summary>
	/// Messages are written only while showDebug is set, with a fixed prefix and cyan when no
	/// colour is given.
	/// </summary>
	private void Log(string text, Color? color = null)
	{
		if (showDebug)
			Debug.Log("[PortalBoardPiece] - " + text, color.HasValue ? color.Value : Color.cyan, Debug.Priority.Low);
	}
	#endregion
}
