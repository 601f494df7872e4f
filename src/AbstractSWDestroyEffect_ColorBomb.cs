/*
 * Runs a color-bomb destroy effect as a chain of coroutines. InitAndLaunchEffect picks the color
 * to destroy and parents the effect under the shared FX pool, then starts LogicChain. LogicChain
 * stops tile spawning and freezes gravity on matching tiles, shakes the owner, and waits
 * firstStageDuration. It then finishes the owner and its swapped partner, and enables a trigger
 * collider that grows so the subclass can handle each tile it sweeps over. When OnEffectFinished
 * is raised, the shake, falling locks and stored gravity stops are undone and this object is
 * destroyed; the lists created in Awake carry state between these stages.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public abstract class AbstractSWDestroyEffect_ColorBomb : SWDestroyEffect {

    /// <summary>
    /// Lifetime of the absorb particles, read from the prefab's ParticleSystem; it stays 0 with no
    /// prefab, so the explosion then spawns without waiting.
    /// </summary>
    private float absorbDuration;
    /// <summary>
    /// Looping shake on the owner tile; it is rewound and killed after the first stage so the model
    /// ends back at its rest position.
    /// </summary>
    private Sequence vibrateSequence;
    
    /// <summary>
    /// Owner position captured at init, used as the particle spawn point if ownerTile is null by
    /// the time particles spawn.
    /// </summary>
    private Vector3 originOwnerTilePos;

    /// <summary>
    /// Only pieces whose AllowTileFalling this effect switched off are listed, so pieces locked for
    /// other reasons stay locked at cleanup.
    /// </summary>
    private List<Match3BoardPiece> piecesAllowLocked;

    /// <summary>
    /// Static, so one subscriber hears every color bomb instance; subclasses raise it through
    /// RaiseOnTriggerCreatedByDestroyEffect.
    /// </summary>
    public static event System.Action<TriggerTile> OnTriggerCreatedByDestroyEffect;
    
    public GameObject absorbingEnergyParticlesPrefab;
    public GameObject explosionParticlesPrefab;
    public GameObject graphicEffectPrefab;
    public GameObject affectedTileGraphicPrefab;
    
    public TilesTriggerListener triggerListener;

    public float effectOnTileDelay = 0.6f;

    /// <summary>
    /// Uniform scale the trigger listener tweens to over colliderScaleDuration, starting after
    /// colliderScaleDelay; the growing collider is what reaches tiles.
    /// </summary>
    public float colliderScaleSize = 20f; 
    public float colliderScaleDuration = 0.4f;

    /// <summary>
    /// Duration of each of the four shake moves, so one loop lasts 4 × 0.02 = 0.08 s with the
    /// defaults.
    /// </summary>
    public float vibrateTime = 0.02f; 
    public float shakeAmount = 0.05f;
    public bool vibratesCB = true;

    public float firstStageDuration = 1f;

    /// <summary>
    /// When true, falling is locked on every occupied piece after the first stage and unlocked in
    /// OnColorBombDestroyEffectFinished.
    /// </summary>
    public bool blocksTilesGravity;

    protected List<Sequence> vibrateSequences;
    /// <summary>
    /// Tiles whose gravity was switched off and must be switched back on when the effect finishes;
    /// this class only reads and clears it.
    /// </summary>
    protected List<AbstractTile> toResetGravityTiles;
    protected List<Match3BoardPiece> toUnlockPieces;
    /// <summary>
    /// When true, the graphic effect is moved to the FX pool after positioning, so it is not
    /// destroyed along with this object.
    /// </summary>
    [HideInInspector]
    public bool sendGraphicEffectToFXPool;

    [HideInInspector]
    public bool launchGraphicEffectEarly;

    [HideInInspector]
    public float graphicLaunchDelay;

    public float colliderScaleDelay;
    
    /// <summary>
    /// Wired to the trigger listener in Awake and cut off when the collider's scale tween
    /// completes, so it only fires while the collider grows.
    /// </summary>
    protected abstract void OnTileEnteredColorBombTrigger(AbstractTile tile);
    /// <summary>
    /// Checked in LoadPreAffectedTiles at launch to decide which tiles get their gravity frozen.
    /// </summary>
    protected abstract bool IsValidTarget(AbstractTile tile, int destroyColor);
    /// <summary>
    /// Called right after the collider is enabled; the cleanup in OnColorBombDestroyEffectFinished
    /// runs only once OnEffectFinished is raised.
    /// </summary>
    protected abstract void LaunchWaitForEffectFinish();
    
    protected virtual void OnColorBombDestroyEffectFinished(DestroyEffect sender){

        foreach (Sequence sequence in vibrateSequences) {
            
            // Rewinding with snap before Kill restores each shaken model's original local position
            // instead of leaving it mid-offset.
            sequence.Rewind(true);
            sequence.Kill();

        }

        // piecesAllowLocked is filled only when blocksTilesGravity is set, so this loop mirrors
        // the lock in LogicChain.
        if (blocksTilesGravity) {
            
            foreach (Match3BoardPiece boardPiece in piecesAllowLocked) {
                
                boardPiece.AllowTileFalling = true;

            }
            
        }
        
        ResetGravityToAllStoppedTiles();

        // Destroying this object also destroys anything still parented to it, such as a graphic
        // effect not sent to the FX pool.
        Destroy(this.gameObject);

    }
    
    protected override void Awake() {

        base.Awake();
     
        destroyEffectType = "ColorBomb";

        vibrateSequences = new List<Sequence>();
        toResetGravityTiles = new List<AbstractTile>();
        toUnlockPieces = new List<Match3BoardPiece>();
        piecesAllowLocked = new List<Match3BoardPiece>();

        // Both hooks are set here and cleared in OnDestroy, so the listener and finish callback
        // never call into a destroyed effect.
        triggerListener.OnTileEntered = OnTileEnteredColorBombTrigger;

        OnEffectFinished = OnColorBombDestroyEffectFinished;

    }

    protected override void OnDestroy() {
        
        base.OnDestroy();
        
        // Unhooking keeps a listener that outlives this object from calling the handler of a
        // destroyed effect.
        triggerListener.OnTileEntered = null;

        OnEffectFinished = null;

        StopAllCoroutines();
        
    }
    
    /// <summary>
    /// The color comes from the owner when the first parameter is true, e.g.
    /// InitAndLaunchEffect(tile, true) uses tile.tileColor; otherwise it comes from the owner's
    /// TriggerTile.destroyColor, and a non-trigger owner leaves destroyColor unchanged.
    /// </summary>
    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters) {

        if (owner != null){
            
            ownerTile = owner;

            // We caused a match and we don't want this tile to be used in other matches, since it will disappear.
            ownerTile.isDestructible = false;

            originOwnerTilePos = ownerTile.transform.position;

            if (parameters != null && parameters.Length > 0 && parameters[0] is bool && (bool) parameters[0]) {
                
                destroyColor = ownerTile.tileColor;

            } else {

                TriggerTile trigger = ownerTile as TriggerTile;

                if (trigger == null) {
                    
                    Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: The owner is not a TriggerTile");
                    
                } else {
                    
                    destroyColor = trigger.destroyColor;

                }

            }

            transform.position = ownerTile.transform.position;

        } else {
            
            Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: The owner is NULL!");
            
        }

        // Parenting to the FX pool keeps the effect's world position while taking it out of the
        // tile's hierarchy.
        if (Match3Manager.IsInstanceValid) {
            
            transform.SetParent(Match3Manager.Instance.fxPool);

        } else {
            
            Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: Match3Manager.Instance is NULL");

        }
        
        // Duration is read from the prefab asset, not an instance, so it is known before any
        // particles spawn.
        if (absorbingEnergyParticlesPrefab != null) {
            
            ParticleSystem ps = absorbingEnergyParticlesPrefab.GetComponent<ParticleSystem>();
            
            if (ps != null) {
                
                absorbDuration = ps.duration;

            } else {
                
                Debug.LogError("[AbstractSWDestroyEffect_ColorBomb] - InitAndLaunchEffect: Unable to get the ParticleSystem");    
                
            }
            
        }

        
        Launch();
        
    }

    private void Launch() {

        StartCoroutine(LogicChain());

    }

    private IEnumerator LogicChain() {

        RequestSFX(0);

        // Static flag; it is cleared only in the scale tween's OnComplete, so spawning stays off
        // for the whole first stage and collider growth.
        TileSpawnerBehavior.forceStopSpawn = true;

        LoadPreAffectedTiles();

        if (launchGraphicEffectEarly) {

            SpawnGraphicEffect();

        }

        if (vibratesCB) {

            vibrateSequence = VibrateTargetTile(ownerTile);

        }

        StartCoroutine(SpawnAndLaunchAnimation());

        // The shake and absorb/explosion particles play during this wait before any tile is
        // destroyed.
        yield return new WaitForSeconds(firstStageDuration);
        
        if (blocksTilesGravity) {

            // Only non-empty pieces that still allow falling are locked and recorded, so cleanup
            // re-enables exactly these.
            Match3Manager.Instance.boardData.ApplyActionToAll(boardPiece => {

                if (!boardPiece.IsEmpty && (boardPiece as Match3BoardPiece).AllowTileFalling) {
                    
                    piecesAllowLocked.Add(boardPiece as Match3BoardPiece);

                    (boardPiece as Match3BoardPiece).AllowTileFalling = false;
                    
                }

            });

        }

        if (ownerTile is TriggerTile){

            // isDestructible was cleared at init to keep the owner out of other matches; it is
            // restored just before its destruction finishes.
            ownerTile.isDestructible = true;
            (ownerTile as TriggerTile).FinishDestruction();

        }
        
        // A swapped trigger partner finishes its own destruction; a plain partner is destroyed
        // with this effect's type recorded.
        if (ownerTile.theOtherTileSwitched != null) {
            
            if (ownerTile.theOtherTileSwitched.isTrigger) {
                
                (ownerTile.theOtherTileSwitched as TriggerTile).FinishDestruction();

            } else {

                ownerTile.theOtherTileSwitched.destroyedBy = destroyEffectType;
                ownerTile.theOtherTileSwitched.Destroy();

            }
            
        }

        vibrateSequence.Rewind(true);
        vibrateSequence.Kill();

        // The collider is enabled only now, so no tile is handled during the first stage.
        triggerListener.GetComponent<Collider>().enabled = true;

        if (!launchGraphicEffectEarly) {

            SpawnGraphicEffect();

        }

        LaunchWaitForEffectFinish();

        // Once the collider reaches full size, tile entries stop being handled and spawning
        // resumes.
        triggerListener.transform.DOScale(Vector3.one * colliderScaleSize, colliderScaleDuration).SetDelay(colliderScaleDelay).OnComplete(() => {

            triggerListener.OnTileEntered = null;
            
            TileSpawnerBehavior.forceStopSpawn = false;

        });

        yield return null;

    }
    
    /// <summary>
    /// Scans the whole grid row by row; each valid target that still obeys gravity gets gravity
    /// switched off and is added to both cage panels' lists of tiles counted outside matches.
    /// </summary>
    private void LoadPreAffectedTiles() {

        BoardData bd = Match3Manager.Instance.boardData;

        for (int i = 0; i < bd.numRows; i++) {
            
            for (int j = 0; j < bd.numColumns; j++) {

                if (bd[i, j] != null && bd[i, j].Tile != null) {
                    
                    if (IsValidTarget(bd[i, j].Tile, destroyColor) && bd[i, j].Tile.gravity.AffectsGravity) {
                        
                        bd[i, j].Tile.gravity.AffectsGravity = false;

                        CagePanel.tilesToCountOutOfMatch.Add(bd[i, j].Tile);
                        IrregularCagePanel.tilesToCountOutOfMatch.Add(bd[i, j].Tile);
                    }

                }
                
            }

        }

    }

    /// <summary>
    /// Null checks cover tiles destroyed while the effect ran; clearing the list keeps a later call
    /// from touching them again.
    /// </summary>
    private void ResetGravityToAllStoppedTiles () {
        
        foreach (AbstractTile tile in toResetGravityTiles) {
            
            if (tile != null && tile.gravity != null) {
                
                tile.gravity.AffectsGravity = true;
            
            }

        }
        
        toResetGravityTiles.Clear();

    }

    /// <summary>
    /// The absorb particles sit under this effect for one frame, then move onto the owner's model
    /// so they follow the shake; the explosion follows absorbDuration later under the FX pool and
    /// lasts 5 s.
    /// </summary>
    private IEnumerator SpawnAndLaunchAnimation() {

        if (absorbingEnergyParticlesPrefab != null) {

            GameObject absorbParticles = Instantiate(absorbingEnergyParticlesPrefab) as GameObject;

            if (ownerTile != null) {

                absorbParticles.transform.position = ownerTile.transform.position;

            } else {

                absorbParticles.transform.position = originOwnerTilePos;

            }
            
            absorbParticles.transform.SetParent(transform);

            yield return null;
            
            absorbParticles.transform.SetParent(ownerTile.tileModelTransform);
            
            Destroy(absorbParticles, absorbDuration);

        }

        if (explosionParticlesPrefab != null) {

            yield return new WaitForSeconds(absorbDuration);
            
            GameObject releaseParticles = Instantiate(explosionParticlesPrefab) as GameObject;

            if (ownerTile != null) {

                releaseParticles.transform.position = ownerTile.transform.position;

            } else {

                releaseParticles.transform.position = originOwnerTilePos;
                
            }

            releaseParticles.transform.SetParent(Match3Manager.Instance.fxPool);
            
            Destroy(releaseParticles, 5f);

        }

    }

    private void SpawnGraphicEffect () {

        StartCoroutine(DelayedSpawnGraphicEffect());

    }

    /// <summary>
    /// Waits graphicLaunchDelay, spawns the graphic centred on this effect, and destroys it after 5
    /// s wherever it ends up parented.
    /// </summary>
    private IEnumerator DelayedSpawnGraphicEffect () {

        yield return new WaitForSeconds(graphicLaunchDelay);

        GameObject graphicEffect = Instantiate(graphicEffectPrefab) as GameObject;

        graphicEffect.transform.SetParent(transform);

        graphicEffect.transform.localPosition = Vector3.zero;

        if (sendGraphicEffectToFXPool) {

            graphicEffect.transform.SetParent(Match3Manager.Instance.fxPool);
            
        }
        
        Destroy(graphicEffect, 5f);

    }

    /// <summary>
    /// Parented to the tile's model so it moves with that tile; no timed destroy is set here.
    /// </summary>
    protected void SpawnAffectedTileGraphic(AbstractTile tile) {

        if (affectedTileGraphicPrefab == null) {
            
            return;

        }

        GameObject affectGraphic = Instantiate(affectedTileGraphicPrefab) as GameObject;

        affectGraphic.transform.SetParent(tile.tileModelTransform);

        affectGraphic.transform.localPosition = Vector3.zero;

    }

    /// <summary>
    /// Builds four moves to random offsets within shakeAmount of the start position, e.g. up to
    /// 0.05 units with the default, looped forever; the caller must kill the returned sequence.
    /// </summary>
    protected Sequence VibrateTargetTile (AbstractTile tile) {
        
        float unitDuration = vibrateTime;
        
        Vector3 localPos = tile.tileModelTransform.localPosition;
                    
        Sequence shakeSequence = DOTween.Sequence();
                                                    
        shakeSequence.Append(tile.tileModelTransform.DOLocalMove(localPos + Random.insideUnitSphere * shakeAmount, unitDuration, false));
        shakeSequence.Append(tile.tileModelTransform.DOLocalMove(localPos + Random.insideUnitSphere * shakeAmount, unitDuration, false));
        shakeSequence.Append(tile.tileModelTransform.DOLocalMove(localPos + Random.insideUnitSphere * shakeAmount, unitDuration, false));
        shakeSequence.Append(tile.tileModelTransform.DOLocalMove(localPos + Random.insideUnitSphere * shakeAmount, unitDuration, false));

        shakeSequence.SetLoops(-1);

        shakeSequence.Play();

        return shakeSequence;

    }

    /// <summary>
    /// Checks every second entry of neighbors, from index 0, and destroys blocker tiles with
    /// hasColateralHits; when auxPiece itself holds a blocker, no neighbor is hit.
    /// </summary>
    protected void TryToColateralHitBlockers(Match3BoardPiece auxPiece) {

        if(auxPiece != null) {
                
            for(int i =0; i < auxPiece.neighbors.Length; i+=2) {
                                    
                if (auxPiece.neighbors[i] != null &&
                    auxPiece.neighbors[i].Tile != null &&
                    auxPiece.neighbors[i].Tile is BlockerTile) {
                                    
                    // Special Case when a LightTile affects a Blocker that is on top of it
                    if(auxPiece.Tile != null && auxPiece.Tile is BlockerTile){
                                        
                        continue;
                                        
                    }
                                    
                    if((auxPiece.neighbors[i].Tile as BlockerTile).hasColateralHits) {
                                            
                        auxPiece.neighbors[i].Tile.destroyedBy = destroyEffectType;
                        auxPiece.neighbors[i].Tile.Destroy();

                    }
                                    
                }
                            
            }

        }

    }

    /// <summary>
    /// Raises the static event only when it has subscribers, since invoking a null event would
    /// throw.
    /// </summary>
    protected void RaiseOnTriggerCreatedByDestroyEffect (TriggerTile newTile) {

        if (OnTriggerCreatedByDestroyEffect != null) {
                
            OnTriggerCreatedByDestroyEffect(newTile);

        }

    }

}
