/*
 * Runs a crystal-bomb destroy effect that sends trails to targets picked one at a time. Init
 * records the owner's color and start position and the swapped trigger partner, and decides
 * whether that partner's effect is carried to each target. LogicChain merges points, plays absorb
 * and release particles, finishes the owner, then AttackTarget launches trailsToLaunch trails at
 * targets from CrystalBombTile.GetBestTarget. Subclasses move each trail and call DestroyLogic or
 * DestroyLogicForLayeredPiece, and only the last trail is awaited before OnEffectFinished finishes
 * the partner and destroys this object. Static events from CrystalBombTile and
 * AbstractActionForCrystalBomb switch this owner's effect to targeting board pieces.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public abstract class AbstractSWDestroyEffect_CrystalBomb : SWDestroyEffect {

    /// <summary>
    /// The partner's trigger effect prefab, set only for a trigger partner that is not a crystal
    /// bomb; when non-null, every target spawns that effect.
    /// </summary>
    private GameObject futureEffect;

    /// <summary>
    /// Set when the partner is directional, so the target tile is destroyed as well as receiving
    /// the partner's effect.
    /// </summary>
    private bool alsoDestroyTargetTile;
    /// <summary>
    /// The swapped partner, kept only when it is a trigger; its destruction is finished when this
    /// effect ends.
    /// </summary>
    private AbstractTile theOtherTile;
    
    private bool isTargettingLayeredPiece;
    private List<AbstractBoardPiece> layeredPiecesForCandidates;
    
    private AbstractBoardPiece targetPiece;
    
    public GameObject absorbParticlesPrefab;
    public GameObject releaseParticlesPrefab;
    public GameObject impactParticlesPrefab;
    
	[Space(5)] 
	public GameObject[] trailPrefabs;
	public Ease easeForTrail;
	public GameObject targetLockPrefab;
                                                                    
    /// <summary>
    /// Serves as both the absorb particles' lifetime and the wait before the release particles
    /// spawn.
    /// </summary>
    public float absorbTime = .5f;

    public float effectTravelSpeed = 10;
    public float travelScaleMultiplier = 0.85f;

    public float delayBeforeTravel = 1f;

    [Header("Number of Magnets")]
    public int trailsToLaunch = 1;

    public float timeToDestroyAfterHit;
    /// <summary>
    /// Wait after each trail when more than one is fired, so the next target lookup runs after the
    /// previous trail has started.
    /// </summary>
    public float timeDelaybetweenMagnets;
    
    /// <summary>
    /// Owner position captured at init; trails start here even after the owner tile has been
    /// destroyed.
    /// </summary>
    protected Vector3 toInstantiatePosition;

    /// <summary>
    /// Implemented by subclasses to carry a trail to a tile target, with the lock graphic and trail
    /// objects spawned in AttackTile.
    /// </summary>
    protected abstract IEnumerator MoveTrailAndDoLogic (AbstractTile oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail);
    protected abstract IEnumerator MoveTrailAndDoLogicForLayeredPiece (AbstractBoardPiece oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail);

    protected override void Awake() {

        base.Awake();
    
        destroyEffectType = "CrystalBomb";

        futureEffect = null;
        alsoDestroyTargetTile = false;
        theOtherTile = null;

        isTargettingLayeredPiece = false;

        targetPiece = null;
        
        // Both static events are unsubscribed in OnDestroy, so destroyed effects stop receiving
        // them.
        CrystalBombTile.OnTargettingPiecesAndNotTiles += HandleOnTargettingPiecesAndNotTiles;

        AbstractActionForCrystalBomb.OnTargettingPiecesAndNotTiles += HandleOnTargettingPiecesAndNotTiles;

        OnEffectFinished = OnCrystalBombDestroyEffectFinished;
        
    }

    protected override void OnDestroy() {
        
        base.OnDestroy();

        OnEffectFinished = null;
        
        CrystalBombTile.OnTargettingPiecesAndNotTiles -= HandleOnTargettingPiecesAndNotTiles;
        
        AbstractActionForCrystalBomb.OnTargettingPiecesAndNotTiles -= HandleOnTargettingPiecesAndNotTiles;

        StopAllCoroutines();
        
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters) {

    	ownerTile = owner;

        // The partner is only kept when it is a trigger; plain swapped tiles leave theOtherTile
        // null.
        if (ownerTile.theOtherTileSwitched != null && ownerTile.theOtherTileSwitched.isTrigger) {
            
            theOtherTile = ownerTile.theOtherTileSwitched;

        }
    	destroyColor = ownerTile.tileColor;

        transform.position = ownerTile.transform.position;
        toInstantiatePosition = ownerTile.transform.position;

        transform.SetParent(Match3Manager.Instance.fxPool);

        if (theOtherTile != null) {

            // A crystal-bomb partner carries no effect, so futureEffect stays null and each target
            // is simply destroyed.
            if (theOtherTile.tileType != (uint)tileType.CrystalBombTile) {

                futureEffect = (ownerTile.theOtherTileSwitched as TriggerTile).triggerEffect;

                if (TileTypeAsset.isDirectional(ownerTile.theOtherTileSwitched)) {

                    alsoDestroyTargetTile = true;

                }

            }

        }
        
        Launch();

    }

    /// <summary>
    /// Clears ownerTile, finishes the trigger partner if there is one, and destroys this effect
    /// along with anything still parented to it.
    /// </summary>
    private void OnCrystalBombDestroyEffectFinished(DestroyEffect sender){

        ownerTile = null;

        if (theOtherTile != null) {

            (theOtherTile as TriggerTile).FinishDestruction();

        }
        
        Destroy(this.gameObject);

    }

    /// <summary>
    /// The events are static and shared by every crystal bomb, so only calls for this effect's own
    /// owner are kept.
    /// </summary>
    private void HandleOnTargettingPiecesAndNotTiles (List<AbstractBoardPiece> piecesForCandidates, AbstractTile _ownerTile) {

        if (ownerTile == _ownerTile){

            layeredPiecesForCandidates = piecesForCandidates;
            isTargettingLayeredPiece = true;

        }

    }

    private void Launch() {

        StartCoroutine(LogicChain());

    }

    protected IEnumerator LogicChain() {

        RequestSFX(0);

        // For a combined trigger the partner's points move onto the owner, e.g. 50 and 30 become
        // 80 and 0, so they are counted once.
        if ((ownerTile as TriggerTile).isTriggerCombined) {

            ownerTile.numPoints += ownerTile.theOtherTileSwitched.numPoints;
            ownerTile.theOtherTileSwitched.numPoints = 0;

        }

        // Particles play only when both prefabs are set; otherwise the owner finishes at once.
        if (absorbParticlesPrefab != null && releaseParticlesPrefab != null) {
            
            yield return StartCoroutine(SpawnAndLaunchAnimation());
            
        }
        
        (ownerTile as TriggerTile).FinishDestruction();

        if ((ownerTile as TriggerTile).isTriggerCombined) {
            
            // The combined partner is taken off its board piece here, but its destruction is
            // finished only in OnCrystalBombDestroyEffectFinished.
            ownerTile.theOtherTileSwitched.BoardPiece.RemoveTile();

        }
        
        yield return StartCoroutine(AttackTarget());

    }

    /// <summary>
    /// Each pass asks the owner for a fresh best target; a null target skips that pass and its
    /// delay. Earlier trails run on their own and only the last is awaited, e.g. with three trails
    /// the first two start and wait timeDelaybetweenMagnets each, then the third is awaited before
    /// OnEffectFinished is raised.
    /// </summary>
    private IEnumerator AttackTarget() {
        
        for (int i = 0; i < trailsToLaunch; i++) {

	        AISearchController.AISearchTarget target = (ownerTile as CrystalBombTile).GetBestTarget();

	        if (target != null) {

		        bool isLast = i == (trailsToLaunch - 1);
		        
		        if (target != null) {
                        
                        if (target.Tile != null) {
                            
                            yield return StartCoroutine(AttackTile(target.Tile, isLast));
                            
                        } else if (target.Piece != null) {
                            
                            yield return StartCoroutine(AttackBoardPiece(target.Piece, isLast));
                            
                        }

		        }
		        
		        // Giving each coroutine enough time to delay
		        // and be processed before launching the other one.
		        if (trailsToLaunch > 1) {

                    yield return new WaitForSeconds(timeDelaybetweenMagnets);

                }

	        }
	        
        }

        if (OnEffectFinished != null) {
            
            OnEffectFinished(this);

        }
        
    }
    
    /// <summary>
    /// Records the tile as hit, blocks the player from moving it, and spawns a lock graphic on its
    /// model and a trail at the start position before handing off to the subclass.
    /// </summary>
    private IEnumerator AttackTile(AbstractTile tile, bool IsLast = false) {

        if (tile != null) {
            
            alreadyHitByEffectTile.Add(tile);
            
            tile.IsUserMoveable = false;
            
            GameObject lockGO = SpawnLockedGraphicAt(tile.tileModelTransform, tile.transform.position);
            GameObject trailGO = SpawnTrailAt(transform, toInstantiatePosition);

            RequestSFX(1);

            if (IsLast) {
                
                yield return StartCoroutine(MoveTrailAndDoLogic(tile, lockGO, trailGO));

            } else {

                StartCoroutine(MoveTrailAndDoLogic(tile, lockGO, trailGO));

            }

        }

    }
    
    /// <summary>
    /// Same flow as AttackTile but for a board piece: the lock graphic is parented to the piece,
    /// and no hit is recorded.
    /// </summary>
    private IEnumerator AttackBoardPiece(AbstractBoardPiece piece, bool IsLast = false) {
        
        if (piece != null) {
            
            GameObject lockGO = SpawnLockedGraphicAt (piece.transform, piece.transform.position);
            GameObject trailGO = SpawnTrailAt(transform, toInstantiatePosition);

            RequestSFX(1);
	        
            if (IsLast) {
                
                yield return StartCoroutine(MoveTrailAndDoLogicForLayeredPiece(piece, lockGO, trailGO));

            } else {
                
                StartCoroutine(MoveTrailAndDoLogicForLayeredPiece(piece, lockGO, trailGO));

            }

        }
        
    }

    /// <summary>
    /// Spawns absorb particles at the effect, waits absorbTime while they play, then spawns release
    /// particles for 5 s, both under the FX pool.
    /// </summary>
    private IEnumerator SpawnAndLaunchAnimation() {

        GameObject absorbParticles = Instantiate(absorbParticlesPrefab) as GameObject;
        
        absorbParticles.transform.position = transform.position;
        
        absorbParticles.transform.SetParent(Match3Manager.Instance.fxPool);

        Destroy(absorbParticles, absorbTime);

        yield return new WaitForSeconds(absorbTime);

        GameObject releaseParticles = Instantiate(releaseParticlesPrefab) as GameObject;

        releaseParticles.transform.position = transform.position;
        
        releaseParticles.transform.SetParent(Match3Manager.Instance.fxPool);

        Destroy(releaseParticles, 5f);        

    }
    
    /// <summary>
    /// With a partner effect, that effect spawns at the target and the partner is destroyed with
    /// its own destroy graphic suppressed. The target itself is destroyed only if the partner is
    /// directional, or the partner is regular and the target is an AuxiliarPanelTile. Without a
    /// partner effect the target is destroyed directly.
    /// </summary>
    protected IEnumerator DestroyLogic(AbstractTile targetTile) {
    	
        if (futureEffect != null) {
            
            SpawnInitAndLaunchCombinedEffect(ownerTile.theOtherTileSwitched, targetTile.transform.position);

            ownerTile.theOtherTileSwitched.tileGraphicController.NullifyDestroyRendererPrefab();
            (ownerTile.theOtherTileSwitched as TriggerTile).destroyedBy = destroyEffectType;
            (ownerTile.theOtherTileSwitched as TriggerTile).Destroy();
                
            if (alsoDestroyTargetTile) {
                
                targetTile.destroyedBy = destroyEffectType;
                targetTile.Destroy();

            } else {

                // Slightly ugly but handles only the Panels as target
                if (ownerTile.theOtherTileSwitched.tileType == (uint)tileType.RegularTile && 
                    targetTile.tileType == Match3Manager.Instance.tileTypeAsset.GetTileByName("AuxiliarPanelTile")) {

                    targetTile.destroyedBy = destroyEffectType;
                    targetTile.Destroy();

                }

            }

        }
        else {
            
            targetTile.destroyedBy = destroyEffectType;
            targetTile.Destroy();

        }

        if (alreadyHitByEffectTile.Contains(targetTile)) {
    		
    		alreadyHitByEffectTile.Remove(targetTile);
    		
    	}

        yield return null;

    }
    
    /// <summary>
    /// A destructible tile that is not already being destroyed is destroyed. Otherwise a layered
    /// piece takes a hit, and any other piece only logs an error. cantBeTarget is cleared in every
    /// case.
    /// </summary>
    protected IEnumerator DestroyLogicForLayeredPiece(AbstractBoardPiece targetPiece) {
        
        if (futureEffect != null && ownerTile.theOtherTileSwitched != null) {
            
            SpawnInitAndLaunchCombinedEffect(ownerTile.theOtherTileSwitched, targetPiece.transform.position);
            
            ownerTile.theOtherTileSwitched.tileGraphicController.NullifyDestroyRendererPrefab();
            (ownerTile.theOtherTileSwitched as TriggerTile).Destroy();
                
        }

        if (targetPiece.Tile != null && targetPiece.Tile.isDestructible && !targetPiece.Tile.isDestroying) {
            
            targetPiece.Tile.destroyedBy = destroyEffectType;
            targetPiece.Tile.Destroy();
            
            if (alreadyHitByEffectTile.Contains(targetPiece.Tile)) {
                
                alreadyHitByEffectTile.Remove(targetPiece.Tile);
                
            }

        } else if (targetPiece is LayeredBoardPiece) {
            
            (targetPiece as LayeredBoardPiece).HitPiece();            
            
        } else {

            Debug.LogError("The Magnet with target: " + targetPiece.BoardPosition + " did nothing");

        }

        (targetPiece as Match3BoardPiece).cantBeTarget = false;
        
        yield return null;

    }

    /// <summary>
    /// The position is set after InitAndLaunchEffect, so it overrides any position the spawned
    /// effect takes from its owner during init.
    /// </summary>
    private void SpawnInitAndLaunchCombinedEffect(AbstractTile tile, Vector3 position) {
    	
    	GameObject triggerEffect = null;
        DestroyEffect destroyEffect = null;
                    	
        triggerEffect = Instantiate((tile as TriggerTile).triggerEffect) as GameObject;
        destroyEffect = triggerEffect.GetComponent<DestroyEffect>();

        destroyEffect.InitAndLaunchEffect(tile);
        
        triggerEffect.transform.position = position;
        
    }

    /// <summary>
    /// Impact particles are left under the FX pool and destroyed after 5 s.
    /// </summary>
    protected void SpawnAndLaunchImpactEffect(Vector3 target) {

        GameObject impactParticles = Instantiate(impactParticlesPrefab) as GameObject;

        impactParticles.transform.position = target;
        
        impactParticles.transform.SetParent(Match3Manager.Instance.fxPool);
        
        Destroy(impactParticles, 5f);

    }
    private GameObject SpawnTrailAndPositionIt()
    {
        var trail = Instantiate(trailPrefabs[destroyColor - 1]) as GameObject;
        trail.transform.position = toInstantiatePosition;
        trail.transform.SetParent(transform);
        return trail;
    }

    /// <summary>
    /// Same neighbor sweep as in the color bomb, but the blocker skip is decided by the target tile
    /// rather than by what auxPiece holds.
    /// </summary>
    protected void TryToColateralHitBlockers(Match3BoardPiece auxPiece, AbstractTile oneOfTheTargets) {

        if (auxPiece != null)
        {

            for (int i = 0; i < auxPiece.neighbors.Length; i += 2)
            {

                if (auxPiece.neighbors[i] != null &&
                    auxPiece.neighbors[i].Tile != null &&
                    auxPiece.neighbors[i].Tile is BlockerTile)
                {

                    // Special Case when a LightTile affects a Blocker that is on top of it
                    if (oneOfTheTargets is BlockerTile)
                    {

                        continue;

                    }

                    if ((auxPiece.neighbors[i].Tile as BlockerTile).hasColateralHits)
                    {

                        auxPiece.neighbors[i].Tile.destroyedBy = destroyEffectType;
                        auxPiece.neighbors[i].Tile.Destroy();

                    }

                }

            }

        }
        
    }
    
	/// <summary>
	/// The parent is set before the world position, so the lock sits exactly at _position and then
	/// follows its parent.
	/// </summary>
	private GameObject SpawnLockedGraphicAt (Transform _transform, Vector3 _position) {
		
		GameObject targetGO = Instantiate(targetLockPrefab) as GameObject;
		targetGO.transform.SetParent(_transform);
		targetGO.transform.position = _position;
		return targetGO;
		
	}

    /// <summary>
    /// The trail is picked by color like the trailPrefabs entry above and parented under this
    /// effect, so it is destroyed with it.
    /// </summary>
    private GameObject SpawnTrailAt (Transform _transform, Vector3 _position) {
		
		GameObject trail = Instantiate(trailPrefabs[destroyColor - 1]) as GameObject;
		trail.transform.SetParent(transform);
		trail.transform.position = _position;
		return trail;
		
	}

}
