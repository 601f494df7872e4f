/*
 * Runs a line-clearing effect for a directional tile. It turns to face the tile's row or column,
 * blocks tile falling on every piece in that line, and stretches two trigger colliders outward.
 * Tiles the triggers touch are destroyed after a short delay, and the owner tile is finished on
 * its own delay. After effectDuration the colliders stop growing and the effect waits for every
 * pending destruction. Then the finish callback plays a sound, re-enables falling on the locked
 * pieces and destroys the effect object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public class SWDestroyEffect_Directional : SWDestroyEffect
{
	/// <summary>
	/// Seconds before the colliders stop growing and the wait for pending destructions begins.
	/// </summary>
	public float effectDuration = 0.8f;
	/// <summary>
	/// Delay in seconds between a hit and the destruction, used for both the owner tile and touched
	/// tiles.
	/// </summary>
	public float tileDestructionDelay = 0.2f;
	/// <summary>
	/// Z scale added per second to each trigger collider.
	/// </summary>
	public float collidersMovementSpeed = 1.0f;
	public GameObject graphicEffectPrefab;
	public TilesTriggerListener triggerListenerA;
	public TilesTriggerListener triggerListenerB;

	public Direction dir;

	/// <summary>
	/// Set by StopEffect to end the ScaleColliders loop.
	/// </summary>
	private bool stopColliderMovement;
	/// <summary>
	/// Number of DelayedTileDestruction coroutines still waiting; StopEffect holds back the finish
	/// callback until it returns to zero.
	/// </summary>
	private int tilesToDestroyCount;
	/// <summary>
	/// Pieces whose AllowTileFalling this effect cleared; the finish callback sets each one back to
	/// true.
	/// </summary>
	private List<Match3BoardPiece> toUnlockPieces;

	protected override void Awake()
	{
		base.Awake();
		destroyEffectType = "Directional";

		stopColliderMovement = false;
		tilesToDestroyCount = 0;
		toUnlockPieces = new List<Match3BoardPiece> ();

		// Both listeners share one tile handler, and their detector events forward enter, stay and
		// exit to the detector with this effect as the source.
		triggerListenerA.OnTileEntered = OnTileEnteredDirectionalTrigger;
		triggerListenerB.OnTileEntered = OnTileEnteredDirectionalTrigger;
		triggerListenerA.OnDetectorEnter += delegate( DestroyEffectDetector detector ){
			if( detector != null ){
				detector.RaiseDestroyEffectEnter( this );
			}
		};
		triggerListenerA.OnDetectorStay += delegate( DestroyEffectDetector detector ){
			if( detector != null ){
				detector.RaiseDestroyEffectStay( this );
			}
		};
		triggerListenerA.OnDetectorExit += delegate( DestroyEffectDetector detector ){
			if( detector != null ){
				detector.RaiseDestroyEffectExit( this );
			}
		};

		triggerListenerB.OnDetectorEnter += delegate( DestroyEffectDetector detector ){
			if( detector != null ){
				detector.RaiseDestroyEffectEnter( this );
			}
		};
		triggerListenerB.OnDetectorStay += delegate( DestroyEffectDetector detector ){
			if( detector != null ){
				detector.RaiseDestroyEffectStay( this );
			}
		};
		triggerListenerB.OnDetectorExit += delegate( DestroyEffectDetector detector ){
			if( detector != null ){
				detector.RaiseDestroyEffectExit( this );
			}
		};

		OnEffectFinished = OnDirectionalDestroyEffectFinished;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Clearing the handlers and stopping coroutines keeps a destroyed effect from reacting to
		// late trigger hits or pending delayed destructions.
		triggerListenerA.OnTileEntered = null;
		triggerListenerB.OnTileEntered = null;
		OnEffectFinished = null;

		StopAllCoroutines ();
	}

	//Function to launch the effect, we pass the tile that owns the effect
	public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		if (owner == null)
			return;
		
		ownerTile = owner;
		destroyColor = ownerTile.tileColor;

		transform.position = ownerTile.BoardPiece.transform.position;

		Vector3 angles = transform.eulerAngles;

		// A Vertical tile turns the effect 90 degrees about x; any other direction uses 0 and is
		// stored as Horizontal.
		if ((owner as DirectionalDestroyTile).direction == Direction.Vertical)
		{
			angles.x = 90.0f;
			dir = Direction.Vertical;
		}
		else
		{
			angles.x = 0.0f;
			dir = Direction.Horizontal;
		}

		// The line is locked before the colliders start moving, so no tile falls into those pieces
		// during the sweep.
		LockFullRowOrCollumn (
			(owner as DirectionalDestroyTile).direction,
			owner.BoardPiece as Match3BoardPiece
		);

		transform.eulerAngles = angles;

		if( Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.fxPool != null ){
			transform.SetParent( Singleton<Match3Manager>.Instance.fxPool );
		}

		// The same x angle is applied to the graphic as a y rotation offset.
		StartCoroutine(SpawnGraphicEffect(angles.x));

		AbstractEffectsController[] controllers = GetComponents<AbstractEffectsController>();
		if (controllers != null)
		{
			foreach (AbstractEffectsController controller in controllers)
			{
				if (controller != null)
					controller.InitComponent(ownerTile, false);
			}
		}

		Launch();
	}

	private void OnTileEnteredDirectionalTrigger(AbstractTile tile)
	{

		// BreakGem runs on every tile that is entered, even before the destructible check; only
		// destructible tiles that broke or are directional go on to be destroyed.
		bool broken = tile.BreakGem(false);

		if (tile.isDestructible)
		{
			if (broken || TileTypeAsset.isDirectional(tile))
			{
				// Tiles that are off camera, on another board, or of the Dropper family are
				// skipped.
				if (!tile.outOfCamera && tile.board == Singleton<Match3Manager>.Instance.boardData)
				{
					if (Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(tile.tileType) == "Dropper")
						return;
					
					if (tile.isTrigger)
						(tile as TriggerTile).destroyColor = destroyColor;

					// A falling tile has no BoardPiece, so the piece its gravity is heading to is
					// locked instead; the Contains check adds each piece only once here.
					Match3BoardPiece piece = null;

					if (tile.BoardPiece != null)
					{
						piece = tile.BoardPiece as Match3BoardPiece;
					}
					else
					{
						piece = tile.gravity.GetDestinationPiece();
					}

					if( piece != null && piece.AllowTileFalling && !toUnlockPieces.Contains( piece ) ){
						piece.AllowTileFalling = false;
						toUnlockPieces.Add(piece);
					}

					// Removing the tile from gravity and marking it untargetable holds it in place
					// and out of other effects' reach until the delayed destruction.
					if (tile.gravity != null && tile.gravity.AffectsGravity)
					{
						tile.cantBeTarget = true;
						tile.gravity.AffectsGravity = false;
					}

					// The shared static set records tiles that have been hit;
					// DelayedTileDestruction removes the entry after destroying the tile.
					SWDestroyEffect.alreadyHitByEffectTile.Add(tile);
					StartCoroutine(DelayedTileDestruction(tile));
				}
			}
		}

	}

	private void OnDirectionalDestroyEffectFinished(DestroyEffect sender)
	{
		RequestSFX (1);

		UnlockAllLockedPieces ();

		Destroy(this.gameObject);
	}

	private void Launch()
	{
		if (TileTypeAsset.isDirectional(ownerTile))
		{
			(ownerTile as DirectionalDestroyTile).dontLaunchEffect = true;
		}

		// The stop timer starts last, so the finish callback fires effectDuration seconds after
		// launch at the earliest.
		StartCoroutine(DelayedOwnerTileDestruction());

		RequestSFX (0);

		if (ownerTile != null && ownerTile.gravity != null)
			ownerTile.gravity.AffectsGravity = false;

		StartCoroutine (ScaleColliders ());
		StartCoroutine(StopEffect(effectDuration));
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Locks the owner's piece, or its falling destination, in the same way as hit tiles. After
	/// tileDestructionDelay it finishes the owner's destruction as a TriggerTile.
	/// </summary>
	IEnumerator DelayedOwnerTileDestruction()
	{
		Match3BoardPiece pieceToBlock = null;

		if (ownerTile.BoardPiece != null)
		{
			pieceToBlock = ownerTile.BoardPiece as Match3BoardPiece;
		}
		else
		{
			pieceToBlock = ownerTile.gravity.GetDestinationPiece();
		}

		if( pieceToBlock != null && pieceToBlock.AllowTileFalling ){
			pieceToBlock.AllowTileFalling = false;
			toUnlockPieces.Add(pieceToBlock);
		}

		yield return new WaitForSeconds(tileDestructionDelay);

		(ownerTile as TriggerTile).FinishDestruction();
	}

	IEnumerator DelayedTileDestruction(AbstractTile tile)
	{
		// The counter is raised before the wait, so StopEffect sees this pending work even if the
		// duration ends during the delay.
		tilesToDestroyCount++;

		yield return new WaitForSeconds(tileDestructionDelay);

		// A tile that became null during the wait is skipped, but the counter is still lowered
		// below.
		if (tile != null)
		{
			tile.destroyedBy = this.destroyEffectType;
			tile.Destroy(true, true, true, true);

			if (SWDestroyEffect.alreadyHitByEffectTile.Contains(tile))
				SWDestroyEffect.alreadyHitByEffectTile.Remove(tile);
		}

		tilesToDestroyCount--;
	}

	private void UnlockAllLockedPieces()
	{
		foreach (Match3BoardPiece piece in toUnlockPieces)
		{
			piece.AllowTileFalling = true;
		}
	}
		
	/// <summary>
	/// Each frame adds collidersMovementSpeed * deltaTime to both colliders' z scale. At speed 1
	/// over the 0.8 s duration, each grows by about 0.8.
	/// </summary>
	IEnumerator ScaleColliders()
	{
		while (!stopColliderMovement)
		{
			triggerListenerA.transform.localScale = triggerListenerA.transform.localScale + Vector3.forward * collidersMovementSpeed * Time.deltaTime;
			triggerListenerB.transform.localScale = triggerListenerB.transform.localScale + Vector3.forward * collidersMovementSpeed * Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator StopEffect(float stopTime)
	{
		yield return new WaitForSeconds(stopTime);

		stopColliderMovement = true;

		// Polls every frame after the colliders stop, so the finish callback never fires while a
		// hit tile is still waiting to be destroyed.
		while (tilesToDestroyCount > 0)
		{
			yield return null;
		}

		if (OnEffectFinished != null)
			OnEffectFinished(this);
	}

	/// <summary>
	/// Collects the origin and every piece along the line in both directions that still allows
	/// falling, records them for unlocking, and then blocks falling on them.
	/// </summary>
	void LockFullRowOrCollumn(Direction dir, Match3BoardPiece originPiece )
	{
		List<Match3BoardPiece> tempList = new List<Match3BoardPiece>();
		if (originPiece.AllowTileFalling)
			tempList.Add(originPiece);

		// Horizontal walks neighbour indices 2 and 6, vertical walks 0 and 4, and any other
		// direction walks all four.
		if (dir == Direction.Horizontal) {
			tempList.AddRange (GetLineOfPieces (2, originPiece));
			tempList.AddRange (GetLineOfPieces (6, originPiece));
		} else if (dir == Direction.Vertical) {
			tempList.AddRange (GetLineOfPieces (0, originPiece));
			tempList.AddRange (GetLineOfPieces (4, originPiece));
		} else { // discs nos estaria anant on hauriem de comprovar les 4 direccions
			tempList.AddRange (GetLineOfPieces (0, originPiece));
			tempList.AddRange (GetLineOfPieces (2, originPiece));
			tempList.AddRange (GetLineOfPieces (4, originPiece));
			tempList.AddRange (GetLineOfPieces (6, originPiece));
		}

		toUnlockPieces.AddRange( tempList );
		foreach( Match3BoardPiece pieceToBlock in tempList )
		{
			pieceToBlock.AllowTileFalling = false;
		}
	}

	/// <summary>
	/// Follows neighbors[neighbourIndex] until a null neighbour, keeping only pieces that allow
	/// falling; a piece that does not allow falling is passed over and does not end the walk.
	/// </summary>
	List<Match3BoardPiece> GetLineOfPieces(int neighbourIndex , Match3BoardPiece originPiece )
	{
		List<Match3BoardPiece> partialResults = new List<Match3BoardPiece>();

		Match3BoardPiece nextPiece = originPiece.neighbors[neighbourIndex];
		while( nextPiece != null )
		{
			if (nextPiece.AllowTileFalling)
				partialResults.Add(nextPiece);

			nextPiece = nextPiece.neighbors[neighbourIndex];
		}


		return partialResults;
	}

	/// <summary>
	/// Flags a directional tile of the matching orientation that lies in the given column
	/// (vertical) or row (horizontal).
	/// </summary>
	void PrepareOtherDirectionals(AbstractTile tile, bool isVertical, int rowOrCol)
	{
		if (isVertical)
		{
			if (tile.tileType == (int)TileType.VerticalDirectional )
			{
				if (tile.BoardPiece.BoardPosition.col == rowOrCol)
				{
					(tile as DirectionalDestroyTile).dontLaunchEffect = true;
				}
			}
		}
		else
		{
			if (tile.tileType == (int)TileType.HorizontalDirectional )
			{
				if (tile.BoardPiece.BoardPosition.row == rowOrCol)
				{
					(tile as DirectionalDestroyTile).dontLaunchEffect = true;
				}
			}
		}
	}

	/// <summary>
	/// The graphic is parented here for one frame so it takes this effect's position and rotation
	/// plus the y offset. It then moves to the fx pool, keeping its world transform, and is
	/// destroyed after 5 seconds.
	/// </summary>
	IEnumerator SpawnGraphicEffect(float angle)
	{
		GameObject graphicEffect = Instantiate<GameObject>(graphicEffectPrefab);

		graphicEffect.transform.SetParent(this.transform);
		graphicEffect.transform.localPosition = Vector3.zero;
		graphicEffect.transform.localEulerAngles = new Vector3(graphicEffect.transform.localEulerAngles.x, graphicEffect.transform.localEulerAngles.y + angle, graphicEffect.transform.localEulerAngles.z);
		yield return null;
		graphicEffect.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

		Destroy(graphicEffect, 5.0f);
	}
}
