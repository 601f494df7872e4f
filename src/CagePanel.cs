/*
 * A board cover ("cage") sits over a rectangle of board pieces and freezes them and their tiles
 * until enough hits use up its lives, after which it restores what it froze and plays its death.
 * InitComponent loads a renderer prefab, and only in that load's callback does it size and place
 * the panel. The callback also spawns an auxiliary tile as the panel's target, caches and blocks
 * the covered pieces, and hooks listeners onto the border pieces. Hits come from 3+ matches next
 * to those listeners, from SW destroy effects that enter the trigger collider, from the auxiliary
 * tile being destroyed, and from HitCover. Static lists shared by every panel decide which panel
 * first claimed a piece or tile. They also tell which panel has the highest layer over a piece,
 * and which listeners are valid for a layer. HitCagePanel ignores hits until the init callback has
 * set isInit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.BoardElements;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

/// <summary>
/// BoardCoverer supplies coveredPieces, AddToCoverer and RemoveFromCoverer; this class overrides
/// HitCover and GetAISearchTarget on top of them.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class CagePanel : BoardCoverer
{
    /// <summary>
    /// Raised in OnDieAnimationOver after Destroy is requested; Unity defers the real destruction,
    /// so subscribers still get a usable reference during that frame.
    /// </summary>
    public static System.Action<CagePanel> OnDie;

    /// <summary>
    /// Gets the renderer's sprite centre in UpdateRenderer and the tile pair in
    /// InstantiateUICounter, then is handed to the counter.
    /// </summary>
    public UICounterPanelData uiCounterPanelData;
    public GameObject uiCounterPanelPrefab;
    /// <summary>
    /// The tile prefab must carry an AbstractTile that is an AuxiliarTile, and the piece prefab an
    /// AbstractBoardPiece that is a Match3BoardPiece, because SpawnAuxiliarTileAndPlaceIt casts to
    /// both.
    /// </summary>
    public GameObject auxiliarTilePrefab;
    public GameObject auxiliarBoardPiecePrefab;
    /// <summary>
    /// Replaced in UpdateRenderer by the component on the freshly instantiated renderer asset.
    /// </summary>
    public CagePanelRenderer cagePanelRenderer;
    /// <summary>
    /// Lowercased into the bundle name; namePrefab followed by the variant number gives the asset
    /// name, e.g. prefix "cage" with variant 2 gives "cage2".
    /// </summary>
    public string rendererName;
    public string namePrefab;
    [HideInInspector]
    public AbstractTile auxiliarTile;
    [HideInInspector]
    public AbstractBoardPiece auxiliarBoardPiece;

    /// <summary>
    /// Shared by all panels: only the first panel to reach a tile or piece caches and blocks it, so
    /// a later overlapping panel never caches the already-blocked state as the one to restore.
    /// </summary>
    public static List<AbstractTile> alreadyBlockedTiles = new List<AbstractTile>();
    public static List<Match3BoardPiece> alreadyBlockedPieces = new List<Match3BoardPiece>();

    /// <summary>
    /// Static registry of listeners with the layer of the panel that added them;
    /// EvaluateIsValidListener(listener, layer) gates every listener-driven hit and the re-enabling
    /// of targeting.
    /// </summary>
    public static ListenersCollection listenersCollection = new ListenersCollection();
    /// <summary>
    /// Tiles whose destruction costs a life even outside a 3+ match; an entry is removed once it
    /// has counted, and the whole list is cleared on a stable board.
    /// </summary>
    public static List<AbstractTile> tilesToCountOutOfMatch = new List<AbstractTile>();
    
    //Variables
    private GameObject uiCounterPanelInstance;
    private UICounterPanel counter;
    /// <summary>
    /// Only the pieces this panel claimed first, each with the state cached before blocking, which
    /// UnblockAllAfectedTilesAndPieces restores.
    /// </summary>
    private List<PanelCachedPieceProperties> affectedPieces;
    private List<NeighbourMatchesListener> listeners;
    /// <summary>
    /// Cached state of the tiles this panel blocked; ResetTile puts it back on unblock.
    /// </summary>
    private List<CachedTileProperties> trapedTiles;
    /// <summary>
    /// Whole matched groups already counted since the last stable board, so a match touching
    /// several listeners costs a single life.
    /// </summary>
    private List<AbstractTile> matchedTiles;
    /// <summary>
    /// Effects subscribed and not yet finished, plus their owner tiles; the owners let
    /// IsEffectRedundant drop a second effect from the same tile or its swap partner.
    /// </summary>
    private List<DestroyEffect> effects;
    private List<AbstractTile> effectsTileOwners;
    private BoxCollider panelCollider;
    /// <summary>
    /// Maps a collider's instance id to the DestroyEffect found in its parents, null included, so
    /// each collider is searched only once.
    /// </summary>
    private Dictionary<int, DestroyEffect> collideEffects = new Dictionary<int, DestroyEffect>();
    /// <summary>
    /// Higher layer means the panel sits on top; sortingOrder is (layer+1)*10 while alive and
    /// (layer+1)*100 once dying.
    /// </summary>
    private int lives, layer, sortingOrder;
    /// <summary>
    /// pendingDestruction is set when a CageDestroyer takes over and stops further hits; blocked
    /// records that BlockShuffle was called, so OnDestroy knows to call UnblockShuffle.
    /// </summary>
    private bool pendingDestruction, isInit, isMagnetPriority, isDead, blocked;
    /// <summary>
    /// Filled in Awake and emptied in OnDestroy; CanEffectHitPanel scans it to find the top layer
    /// over a piece.
    /// </summary>
    public static List<CagePanel> allCagePanels = new List<CagePanel>();

    public UICounterPanel Counter { get { return counter; } }
    public int SortingOrder { get { return sortingOrder; } }
    public int Layer { get { return layer; } }
    public int Lives { get { return lives; } }
    public bool IsDead { get { return isDead; } }
    public bool IsInit { get { return isInit; } }
    /// <summary>
    /// Panel size in board cells, copied from the configuration in the init callback.
    /// </summary>
    private int horizontalSize;
    private int verticalSize;
    public int HorizontalSize { get { return horizontalSize; } }
    public int VerticalSize { get { return verticalSize; } }

    //Const
    private const string BUNDLE_PREFIX = "tiles/{0}/{1}";

    /// <summary>
    /// The lists are created here so they exist before InitComponent and before any trigger
    /// callback.
    /// </summary>
    public override void Awake()
	{
        base.Awake ();

		affectedPieces = new List<PanelCachedPieceProperties> ();
		listeners = new List<NeighbourMatchesListener> ();
        trapedTiles = new List<CachedTileProperties> ();
        matchedTiles = new List<AbstractTile> ();
		effects = new List<DestroyEffect> ();
		effectsTileOwners = new List<AbstractTile> ();

		panelCollider = GetComponent<BoxCollider> ();
		allCagePanels.Add(this);
	}

	/// <summary>
	/// Makes restoring happen once: DestroyCagePanel sets it when it unblocks, otherwise OnDestroy
	/// unblocks as a fallback.
	/// </summary>
	private bool unblockedAffectedTiles = false; 
	void OnDestroy()
	{
		// The null checks let teardown proceed even when the manager or its shuffle controller is
		// already gone.
		if(blocked && Singleton<Match3Manager>.Instance != null && Singleton<Match3Manager>.Instance.boardShuffleController != null)
		{
			Singleton<Match3Manager>.Instance.boardShuffleController.UnblockShuffle(this);
		}

		// The counter was instantiated without a parent, so it does not go away with the panel and
		// is destroyed here.
		if(counter !=  null ) Destroy ( counter.gameObject );

		if(!unblockedAffectedTiles)
		{
			unblockedAffectedTiles = true;
			UnblockAllAfectedTilesAndPieces();
			Debug.LogWarning(" UNBLOCK ON DESTROY!");
		}

        // After RemoveAllListeners the list is empty; otherwise listeners whose objects were
        // already destroyed compare equal to null and are skipped.
        foreach ( NeighbourMatchesListener listener in listeners ) 
		{
			if(listener != null)
			{
            	listener.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
				listenersCollection.Remove(listener);
			}
        }
		allCagePanels.Remove(this);

		// These are static events, so leaving the handlers attached would keep calling into a
		// destroyed panel.
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		StopAllCoroutines();
    }

    /// <summary>
    /// The cache lookup runs first; on a miss the effect is resolved from the collider's parents
    /// and stored, even when it is null.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
		if(!enabled)
		{
			return;
		}

        DestroyEffect tmpEffect = null;
        if (collideEffects.TryGetValue(other.GetInstanceID(), out tmpEffect))
        {
            EvaluateAndSubscribeToEffect(tmpEffect);
        }
        else
        {
            tmpEffect = other.GetComponentInParent<DestroyEffect>();
            collideEffects.Add(other.GetInstanceID(), tmpEffect);
            EvaluateAndSubscribeToEffect(tmpEffect);
        }
    }

    /// <summary>
    /// Retries every effect that is not yet subscribed with isStay set, which drops the row, column
    /// and radius filters, so an overlapping effect rejected on enter can still hit.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
		if(!enabled)
		{
			return;
		}

        DestroyEffect tmpEffect = null;
        if (collideEffects.TryGetValue(other.GetInstanceID(), out tmpEffect))
        {
            if (tmpEffect != null)
            {
                if (!effects.Contains(tmpEffect))
                {
                    EvaluateAndSubscribeToEffect(tmpEffect, true);
                }
            }
        }
        else
        {
            tmpEffect = other.GetComponentInParent<DestroyEffect>();
            collideEffects.Add(other.GetInstanceID(), tmpEffect);
            EvaluateAndSubscribeToEffect(tmpEffect, true);
        }
    }

    /// <summary>
    /// Only SW effects that can hit panels, are not already subscribed and are not redundant
    /// qualify; the life is taken later, when the effect reports it finished, and the break keeps
    /// it to one subscription per effect.
    /// </summary>
    private void EvaluateAndSubscribeToEffect(DestroyEffect effect, bool isStay = false)
    {
        if (effect != null && effect is SWDestroyEffect)
        {   
           if((effect as SWDestroyEffect).canHitPanels && !effects.Contains(effect) && !IsEffectRedundant(effect))
           {
                if (effect is SWDestroyEffect_Directional)
                {
                    DirectionalDestroyTile colllidedTile = null;
                    colllidedTile = (effect as SWDestroyEffect_Directional).ownerTile as DirectionalDestroyTile;

                    BoardCoord piecePosition;
                    Direction effectDirection = (effect as SWDestroyEffect_Directional).dir;

                    // An owner tile without a board piece leaves the effect unsubscribed.
                    if(colllidedTile.BoardPiece != null)
                    {
                        piecePosition = colllidedTile.BoardPiece.BoardPosition;

                        AbstractTile neighborTile = null;
                        Match3BoardPiece neighborMatch3BoardPiece = null;

                        foreach (NeighbourMatchesListener listener in listeners)
                        {
                            if (listener == null)
                            {
                                Singleton<ObnoNex.AppManager.DordaTo>.Instance.apteligentController.SendBreadCrum("CagePanel : listener is null");
                                continue;
                            }
                            // A listener lives either on a tile or on a tile-less piece (see
                            // CollectAffectedBoardPieces), so the piece is found from whichever
                            // one is present.
                            neighborTile = listener.GetComponent<AbstractTile>();
                            if (neighborTile == null)
                            {
                                neighborMatch3BoardPiece = listener.GetComponent<Match3BoardPiece>();
                            }
                            else
                                neighborMatch3BoardPiece = neighborTile.BoardPiece as Match3BoardPiece;

                            // The whole test reduces to a listener piece having been found.
                            if ((neighborTile != null && neighborMatch3BoardPiece != null) || neighborMatch3BoardPiece != null)
                            {

                                // On enter, a horizontal effect only counts listener pieces in its
                                // own row and a vertical one only those in its column; e.g. an
                                // effect from row 4 accepts a listener on row 4 and skips row 5.
                                // Any other direction skips every listener unless isStay.
                                if( (effectDirection != Direction.Horizontal || neighborMatch3BoardPiece.BoardPosition.row != piecePosition.row )
                                    && 
                                    (effectDirection != Direction.Vertical || neighborMatch3BoardPiece.BoardPosition.col != piecePosition.col)) 
                                {
                                    if(!isStay)
                                    {
                                        continue;
                                    }
                                }
                                
                                // Only the topmost panel covering that listener's piece subscribes
                                // to the effect.
                                if (CanEffectHitPanel(neighborMatch3BoardPiece))
                                {
									effect.OnEffectFinished += HandleOnCollidedEffectFinished;
									effects.Add(effect);

									effectsTileOwners.Add(effect.ownerTile);
                                    break;
                                }
                            }
                        }
                    }
                    
                }
                else if (effect is SWDestroyEffect_Bomb)
                {
                    AbstractTile colllidedTile = null;
                    colllidedTile = (effect as SWDestroyEffect_Bomb).ownerTile as BombTile;
                    BoardCoord piecePosition;
                    int numNeighborLayersToExplode = (effect as SWDestroyEffect_Bomb).numNeighborLayersToExplode;

                    // Falls back to the raw owner tile when the owner is not a BombTile.
                    if (colllidedTile == null)
                        colllidedTile = (effect as SWDestroyEffect_Bomb).ownerTile;

                    if (colllidedTile != null && colllidedTile.BoardPiece != null)
                    {
                        piecePosition = colllidedTile.BoardPiece.BoardPosition;

                        AbstractTile neighborTile = null;
                        Match3BoardPiece neighborMatch3BoardPiece = null;

                        foreach (NeighbourMatchesListener listener in listeners)
                        {
                            if (listener == null)
                                continue;
                            neighborTile = listener.GetComponent<AbstractTile>();
                            if (neighborTile == null)
                                neighborMatch3BoardPiece = listener.GetComponent<Match3BoardPiece>();
                            else
                                neighborMatch3BoardPiece = neighborTile.BoardPiece as Match3BoardPiece;

                            if ((neighborTile != null && neighborMatch3BoardPiece != null) || neighborMatch3BoardPiece != null)
                            {
                                // Square reach check: with numNeighborLayersToExplode 1 and the
                                // bomb at (3,3), a listener at (4,5) has a column gap of 2 > 1 and
                                // is skipped on enter.
                                if (Mathf.Abs(neighborMatch3BoardPiece.BoardPosition.row - piecePosition.row) > numNeighborLayersToExplode
                                    || Mathf.Abs(neighborMatch3BoardPiece.BoardPosition.col - piecePosition.col) >  numNeighborLayersToExplode)
                                {
                                    if(!isStay)
                                    {
                                        continue;
                                    }
                                }
                                
                                if (CanEffectHitPanel(neighborMatch3BoardPiece))
                                {
					                effect.OnEffectFinished += HandleOnCollidedEffectFinished;
					                effects.Add(effect);

									effectsTileOwners.Add(effect.ownerTile);
                                    break;
                                }
                            }
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the effect's owner, or the tile that owner was switched with, already owns
    /// a subscribed effect; a null effect or owner is logged and treated as not redundant.
    /// </summary>
    private bool IsEffectRedundant(DestroyEffect effect)
    {
        if (effect == null)
        {
            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("IsEffectRedundant effect == null");
            return false;
        }
        if (effect.ownerTile == null)
        {
            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("IsEffectRedundant effect.ownertile == null");
            return false;
        }

        foreach (AbstractTile ot in effectsTileOwners)
        {
            if(effect.ownerTile.theOtherTileSwitched == ot || effect.ownerTile == ot)
            {
                return true;
            }
            
        }

        return false;
    }

    /// <summary>
    /// Finds the highest layer among all panels covering the piece, this one included, and accepts
    /// only if this panel reaches it. E.g. with layers 0 and 2 over a piece, only layer 2 gets
    /// true. With no covering panel the maximum stays -1, so any layer passes, and equal layers
    /// both pass.
    /// </summary>
    private bool CanEffectHitPanel( Match3BoardPiece piece )
    {
        int maxEffectedPanel = -1;
        foreach(CagePanel cagePanel in allCagePanels)
        {
            foreach(Match3BoardPiece boardPiece in cagePanel.coveredPieces)
            {
                if(piece == boardPiece && maxEffectedPanel < cagePanel.layer)
                {
                    maxEffectedPanel = cagePanel.layer;
                }
            }
        }
        if(layer >= maxEffectedPanel )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A destroyed neighbour costs one life in two cases. The first is a 3+ match whose group has
    /// not yet been counted. The second is a tile listed in tilesToCountOutOfMatch, which is then
    /// removed. Both cases need the listener to be valid for this panel's layer.
    /// </summary>
    void HandleOnNeighborTileDestroy (NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
	{
        if (tile != null && tile.IsMatched && tile.matchedWithTiles.Count >= 3 && !matchedTiles.Contains(tile) && CagePanel.listenersCollection.EvaluateIsValidListener(listener, layer) )
        {
            matchedTiles.AddRange(tile.matchedWithTiles);
            HitCagePanel();
        }
        else if (tile != null &&  !matchedTiles.Contains(tile) && CagePanel.listenersCollection.EvaluateIsValidListener(listener, layer) && tilesToCountOutOfMatch.Contains(tile) )
        {
            matchedTiles.AddRange(tile.matchedWithTiles);
            HitCagePanel();
            tilesToCountOutOfMatch.Remove(tile);
        }
	}

    /// <summary>
    /// Resets the per-turn match records; targeting of the auxiliary tile is re-enabled only when
    /// every listener is valid for this layer, and otherwise is left as it was. With no listeners
    /// the check passes.
    /// </summary>
    void HandleOnStableBoard()
    {
        matchedTiles.Clear();          
        
        if( tilesToCountOutOfMatch.Count > 0 )
        {
            tilesToCountOutOfMatch.Clear();
        }

        bool haveValidNeighbor = true;

        foreach(NeighbourMatchesListener listener in listeners)
        {
           if(!CagePanel.listenersCollection.EvaluateIsValidListener(listener, layer))
           {
               haveValidNeighbor = false;
               break;
           }
        }


       if( haveValidNeighbor )
       {
           auxiliarTile.cantBeTarget = false;
       }
    }

    /// <summary>
    /// Removing the owner afterwards lets a later effect from the same tile hit again.
    /// </summary>
    void HandleOnCollidedEffectFinished(DestroyEffect _effect)
    {
        HitCagePanel ();
        _effect.OnEffectFinished -= HandleOnCollidedEffectFinished;
        effects.Remove(_effect);
        effectsTileOwners.Remove(_effect.ownerTile);
    }

    /// <summary>
    /// The hit is not applied right away: it is passed to the turn director's LockDestroyTurn with
    /// this panel as owner and runs in the callback.
    /// </summary>
    void HandleOnAnyTileDestroyed (AbstractTile tile)
    {
        if(tile == auxiliarTile )
        {
			Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0,
                () =>
                {
                    OnAnyTileDestroyed(tile);
                }
            );
        }
    }

    /// <summary>
    /// A replacement auxiliary tile appears only while lives remain; the last life leaves none.
    /// </summary>
    void OnAnyTileDestroyed (AbstractTile tile )
    {
        HitCagePanel ();
        if(lives > 0 )
		{
            SpawnAuxiliarTileAndPlaceIt();
		}
    }

    public void ShowUICounter()
    {
        StartCoroutine( InstantiateUICounter() );
    }
    
    /// <summary>
    /// Reuses an existing counter instance. It waits for SWGame.Instance.UI before building the
    /// tile pair, which reads lives at that moment, and initialising the counter.
    /// </summary>
    protected IEnumerator InstantiateUICounter()
    {
        if( uiCounterPanelInstance == null )
        {
            uiCounterPanelInstance = GameObject.Instantiate(uiCounterPanelPrefab);
        }

        counter = uiCounterPanelInstance.GetComponentInChildren<UICounterPanel>();

        yield return new WaitUntil(() => {return SWGame.Instance.UI != null;});

        uiCounterPanelData.tilePair = new DestroyTilesPair(0, false, 0, lives, lives, null);
        counter.InitComponent( uiCounterPanelData );

        counter.transform.localScale = Vector3.one;
    }

    private void SetSortingOrder(int _sortingOrder)
    {
        sortingOrder = _sortingOrder;
        cagePanelRenderer.SetSortingOrder(sortingOrder);
    }

    /// <summary>
    /// Picks one of three paths. For an excluded bundle it uses Resources.Load with the asset name,
    /// on a restart a synchronous bundle load, and otherwise an asynchronous load. E.g. renderer
    /// "Cage" on map "MapA" reads bundle "tiles/mapa/cage". If no asset is found the callback never
    /// runs, so the panel never finishes initialising.
    /// </summary>
    private void LoadRenderer(string rendererName, int variant, Action callback)
    {
			
		string bundleName = string.Format( BUNDLE_PREFIX, Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower(), rendererName.ToLower() );
        string assetName = namePrefab + variant;

		bool isPrefabExcluded = Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded( bundleName );
        if ( isPrefabExcluded )
        {
            GameObject goToLoad = Resources.Load<GameObject>(assetName);
            if ( goToLoad != null ) UpdateRenderer(goToLoad, callback);
        }
        else if (Singleton<BlackBoard>.Instance.isRestart)
        {
            GameObject goToLoad = Singleton<RenneZoUtils>.Instance.GetAssetFromBundleSync<GameObject>( bundleName, assetName );
            if (goToLoad != null)
                UpdateRenderer(goToLoad, callback);
        }
		else
		{
            Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundleName, assetName, 
                (GameObject go) =>
                {
                    if(go != null)
                        UpdateRenderer(go, callback);
                }
            );
        }
    }

    /// <summary>
    /// The renderer is parented to the panel at its origin, and its sprite centre becomes both the
    /// counter's panel transform and follow target.
    /// </summary>
    private void UpdateRenderer(GameObject resource, Action callback)
    {
        cagePanelRenderer = Instantiate(resource, transform).GetComponent<CagePanelRenderer>();
        cagePanelRenderer.transform.localPosition = Vector3.zero;
        uiCounterPanelData.panelUiTransform = cagePanelRenderer.GetSpriteCenter();
        uiCounterPanelData.trasnformToFollow = cagePanelRenderer.GetSpriteCenter();       

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Setup happens inside the renderer callback, so on the asynchronous path it completes in a
    /// later frame; isInit is set last, so hits before then are ignored.
    /// </summary>
    public void InitComponent( CagePanelConfiguration conf )
	{
        if (!Match3Manager.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData[conf.originRow, conf.originColumn] == null)
        {
            Debug.Log("The cage panel can not be configured with this coords", Debug.Priority.HIGH);
            return;
        }

        

        LoadRenderer(rendererName, conf.variant, () => 
        {
            Match3BoardPiece initPiece = Singleton<Match3Manager>.Instance.boardData[conf.originRow, conf.originColumn] as Match3BoardPiece;
            // Offsets half a tile left and half a tile up from the origin piece's centre, placing
            // the panel at that cell's upper-left corner.
            transform.position = new Vector3(initPiece.transform.position.x - Match3BoardRenderer.halfHorizTileDistance,
                                                initPiece.transform.position.y + Match3BoardRenderer.halfVertTileDistance,
                                                initPiece.transform.position.z);

            horizontalSize = conf.horizontalSize;
            verticalSize = conf.verticalSize;
            // Scales the prefab's one-cell collider by the panel size; e.g. a 1×1 size with a 3×2
            // panel becomes 3×2, and a centre x of 0.5 becomes 1.5.
            panelCollider.size = new Vector3(panelCollider.size.x * conf.horizontalSize,
                                                panelCollider.size.y * conf.verticalSize,
                                                panelCollider.size.z);


            panelCollider.center = new Vector3(panelCollider.center.x * conf.horizontalSize,
                                                panelCollider.center.y * conf.verticalSize,
                                                panelCollider.center.z);

            cagePanelRenderer.SetDimensions(panelCollider, conf.horizontalSize, conf.verticalSize);
            this.lives = conf.lives;
            this.layer = conf.layer;
            // E.g. layer 1 gives sorting order 20.
            SetSortingOrder((layer+1) * 10);
            this.isMagnetPriority = conf.isMagnetPriority;

            // Blocking reads the affectedPieces filled by CollectAffectedBoardPieces, so the two
            // calls must stay in this order; the board events are hooked only after both.
            SpawnAuxiliarTileAndPlaceIt();

            CollectAffectedBoardPieces(conf);
            BlockAllAffectedTilesAndPieces();

            Match3Logic.OnStableBoard += HandleOnStableBoard;
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;

            this.isInit = true;
        });
        
		

	}

	/// <summary>
	/// Walks rows from originRow and columns from originColumn over the panel size, adding each
	/// piece to the coverer and claiming pieces no other panel holds. If a cell is missing, it
	/// clears affectedPieces and returns without adding listeners, so nothing gets blocked.
	/// </summary>
	private void CollectAffectedBoardPieces( CagePanelConfiguration conf )
	{
		BoardData boardData = null ;
		bool foundListener;
		List<Match3BoardPiece> affectedTilesNoCopy = new List<Match3BoardPiece>();
		List<PanelCachedPieceProperties> neighborBoardPieces = new List<PanelCachedPieceProperties>();
		NeighbourMatchesListener listener = null;


		if (Match3Manager.IsInstanceValid)
		{
			boardData = Singleton<Match3Manager>.Instance.boardData;
		}

		// Get all panel pieces 
		for( int r = conf.originRow; r < (conf.originRow + conf.verticalSize); r++ )
		{
			for( int c = conf.originColumn; c < (conf.originColumn + conf.horizontalSize); c++ )
			{
				if(boardData[r, c] != null)
				{
                    AddToCoverer(boardData[r, c]);

					neighborBoardPieces.Add (new PanelCachedPieceProperties (boardData[r,c] as Match3BoardPiece) );
					
					if(!alreadyBlockedPieces.Contains(boardData[r,c] as Match3BoardPiece))
					{
						affectedPieces.Add( new PanelCachedPieceProperties( boardData[r, c] as Match3BoardPiece ) );
						alreadyBlockedPieces.Add(boardData[r,c] as Match3BoardPiece);
					}
				}
				else
				{
					Debug.Log("This panel is out of bounds", Debug.Priority.HIGH);
					affectedPieces.Clear();
					return;
				}
			}
		}

		// Convert to board pieces since panel collection doesn't allow contains search
		foreach( PanelCachedPieceProperties a in neighborBoardPieces )
		{
			affectedTilesNoCopy.Add( a.piece );
		}

        // Subscribe_piece neighbor pieces to add listeners to tiles that aren't going to be destroyed by the trap
        foreach( PanelCachedPieceProperties regularPieceNeighborCheck in neighborBoardPieces )
        {
            foundListener = false;

            // Checks only neighbour indices 0, 2, 4 and 6. A piece gets one listener as soon as
            // one of those neighbours is outside the panel or missing. In a 3×3 panel the centre
            // piece, whose neighbours all lie inside, gets none.
            for( int i = 0; i < 8; i += 2 )
            {
				if( !affectedTilesNoCopy.Contains(regularPieceNeighborCheck.piece.neighbors[i]) && !foundListener )
				{                   
                    // The listener goes on the tile when there is one; the else branch's condition
                    // always holds, so otherwise it goes on the piece itself.
                    if(regularPieceNeighborCheck.piece.Tile != null )
                    {
                        listener = regularPieceNeighborCheck.piece.Tile.gameObject.AddComponent<NeighbourMatchesListener>();
                        listeners.Add(listener);
						listenersCollection.Add(listener, layer );
                        foundListener = true;
                    }
                    else if( ( regularPieceNeighborCheck.piece.IsEmpty || (!regularPieceNeighborCheck.piece.IsEmpty && regularPieceNeighborCheck.piece.Tile == null )) )
                    {
                        listener = regularPieceNeighborCheck.piece.gameObject.AddComponent<NeighbourMatchesListener>();
                        listeners.Add(listener);
						listenersCollection.Add(listener, layer );
                        foundListener = true;
                    }
				}
            }
        }

        // Handlers are attached only after all listeners exist, to every listener in the list.
        foreach( NeighbourMatchesListener li in listeners )
        {
            li.OnNeighborTileDestroy += HandleOnNeighborTileDestroy;
        }
	}

	/// <summary>
	/// Claimed pieces stop letting tiles fall and are marked blocked. Each tile not already claimed
	/// is cached, then made unmatchable, indestructible, unmovable, untargetable, unshuffleable and
	/// free of gravity; blocker tiles also lose collateral hits.
	/// </summary>
	private void BlockAllAffectedTilesAndPieces()
	{	
        foreach( PanelCachedPieceProperties affectedPiece in affectedPieces )
        {
            affectedPiece.piece.AllowTileFalling = false;
            affectedPiece.piece.IsBlocked = true;

			//Block all tiles
			if( affectedPiece.piece.Tile != null && !alreadyBlockedTiles.Contains (affectedPiece.piece.Tile))
			{
                trapedTiles.Add( new CachedTileProperties( affectedPiece.piece.Tile ) );
                alreadyBlockedTiles.Add( affectedPiece.piece.Tile );
                affectedPiece.piece.Tile.CanBeMatched = false;
                affectedPiece.piece.Tile.isDestructible = false;
                affectedPiece.piece.Tile.IsUserMoveable = false;
                affectedPiece.piece.Tile.cantBeTarget = true;
                affectedPiece.piece.Tile.canBeShuffled = false;
                affectedPiece.piece.Tile.gravity.AffectsGravity = false;

                if(affectedPiece.piece.Tile is BlockerTile )
                    (affectedPiece.piece.Tile as BlockerTile).hasColateralHits = false;
			}
		}
	}
	
	/// <summary>
	/// All piece flags are restored in a first pass, so every UpdateLinks call in the second pass
	/// sees its neighbours already restored. Tiles are then reset and released from the shared
	/// list, and finally the board is asked to check for stability.
	/// </summary>
	private void UnblockAllAfectedTilesAndPieces()
	{
        foreach (PanelCachedPieceProperties regularPiece in affectedPieces)
        {
            if (regularPiece != null)
            {
                if (regularPiece.piece != null)
                {
                    regularPiece.piece.AllowTileFalling = regularPiece.allowTileFalling;
                    regularPiece.piece.IsBlocked = regularPiece.isBlocked;
                    
                }
            }
        }

		foreach( PanelCachedPieceProperties regularPiece in affectedPieces )
		{
			if( regularPiece != null ) 
			{
				if( regularPiece.piece != null ) 
				{
					regularPiece.piece.UpdateLinks();
					alreadyBlockedPieces.Remove(regularPiece.piece);
					RemoveFromCoverer(regularPiece.piece);
				}
			}
		}			

		foreach( CachedTileProperties trap in trapedTiles )
		{
			if( trap != null )
			{
				if( trap.tile != null )
				{
					trap.ResetTile();
				}
			}
		}

		foreach( CachedTileProperties trap in trapedTiles )
		{
			if( trap != null )
			{
				if( trap.tile != null )
				{					
					alreadyBlockedTiles.Remove(trap.tile);
				}
			}
		}

        if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
        {
            Match3Manager.Instance.logic.TryCheckStableBoard();
        }
	}
	

	
	/// <summary>
	/// forceDestroy skips the life count and destroys the panel with unblocking.
	/// </summary>
	public override void HitCover(bool forceDestroy = false)
	{
		if(forceDestroy)
		{
			DestroyCagePanel(true);
		}
		else
		{
			HitCagePanel();		
		}
	}

	/// <summary>
	/// Returns no target when there is no auxiliary tile or it is marked untargetable.
	/// </summary>
	public override AISearchController.AISearchTarget GetAISearchTarget()
	{	
		return auxiliarTile != null && !auxiliarTile.cantBeTarget ? new AISearchController.AISearchTarget(auxiliarTile) : null;
	}
	
	/// <summary>
	/// Takes one life per call. With 2 lives, the first hit leaves 1 and plays "Hit"; the second
	/// reaches 0, marks the panel dead and untargetable. If a CageDestroyer is available, it then
	/// takes over with pendingDestruction set; otherwise DestroyCagePanel runs directly.
	/// </summary>
	public void HitCagePanel()
	{
		if(!isInit)
		{
			Debug.LogWarning("[CagePanel] HIT CAGE CANCELED FOR LAYER "+ Layer);
			return;
		}

        if (pendingDestruction || lives <= 0)
            return;

        lives--;

		if(counter == null)
		{
            Debug.LogWarning("[CagePanel] Counter UI is null. layer: " + Layer);
        }
		else
		{
			counter.SetCurrentDestroyTiles(lives);
		}

        if ( lives <= 0 )
        {
			isDead = true;
			auxiliarTile.cantBeTarget = true;
     
            CageDestroyer cageDestroyer = Singleton<RenneZoUtils>.Instance.GetAvailableCageDestroyer();
            if(cageDestroyer == null)
            {
                DestroyCagePanel();
            }
            else
            {               
                cagePanelRenderer.SetTrigger( "Hit" );              
                pendingDestruction = true;

                cageDestroyer.DoDestroy(this);
            }

			if(counter != null)
			{
            	counter.FinishPanelUI();
			}
		}
        else
        {
            cagePanelRenderer.SetTrigger( "Hit" );
        }
    }
	
	public int GetLivesLeft()
	{
		return lives;
	}

	/// <summary>
	/// Holds a shuffle block that OnDestroy releases. It optionally restores the frozen pieces and
	/// drops the listeners so no further hits arrive. It then plays "Die" and raises the sorting
	/// order, e.g. from 20 to 200 for layer 1.
	/// </summary>
	public void DestroyCagePanel(bool unblockAffectedTiles = true)
	{
		if(!blocked)
		{
		  	blocked = true;
			Singleton<Match3Manager>.Instance.boardShuffleController.BlockShuffle(this);
		}

		if(unblockAffectedTiles)
		{
			unblockedAffectedTiles = true;
			UnblockAllAfectedTilesAndPieces();
			Debug.LogWarning(" UNBLOCK ON NORMAL");
		}

		RemoveAllListeners();
		
		if(counter != null)
		{
        	counter.SetCurrentDestroyTiles(0);
		}

        cagePanelRenderer.SetTrigger( "Die" );
        cagePanelRenderer.UnlinkAndEmitParticles(transform);

        SetSortingOrder((layer + 1) * 100);
    }

    /// <summary>
    /// this != null uses Unity's equality, which reports an already destroyed object as null.
    /// </summary>
    public void OnDieAnimationOver()
    {
        if (this != null)
            GameObject.Destroy(gameObject);
        if (OnDie != null)
            OnDie(this);
    }

    /// <summary>
    /// Clearing the list leaves OnDestroy nothing to unhook.
    /// </summary>
    private void RemoveAllListeners()
    {
        foreach( NeighbourMatchesListener eachListener in listeners )
        {
            eachListener.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
            Destroy(eachListener);
        }

        listeners.Clear();
    }
	
    /// <summary>
    /// Each call creates a fresh auxiliary tile at the sprite centre and adds a magnet target
    /// component only when the panel has magnet priority. The board piece is created at
    /// cornerCenter on the first call only and marked empty, and the new tile is assigned to it.
    /// </summary>
    private void SpawnAuxiliarTileAndPlaceIt()
    {
        GameObject auxTile = GameObject.Instantiate(auxiliarTilePrefab);
        auxTile.transform.SetParent(transform);
        auxTile.transform.position = cagePanelRenderer.GetSpriteCenter().position; 
        auxiliarTile = auxTile.GetComponent<AbstractTile>();
        auxiliarTile.cantBeTarget = false;
        (auxiliarTile as AuxiliarTile).panel = this;


        ManualTargetForMagnet manualTarget = null;

        if(isMagnetPriority)
            manualTarget = auxiliarTile.gameObject.AddComponent<ManualTargetForMagnet>();

		bool isFirstTime = auxiliarBoardPiece == null;
		if( isFirstTime )
		{
        	//Create a new board piece 
        	GameObject auxPiece = GameObject.Instantiate(auxiliarBoardPiecePrefab);       
        	auxPiece.transform.SetParent(transform);
        	auxPiece.transform.position = cagePanelRenderer.cornerCenter.transform.position;
        	auxiliarBoardPiece = auxPiece.GetComponent<AbstractBoardPiece>();
        	auxiliarBoardPiece.IsEmpty = true;
		}

        //Add the new auxiliar tile to the panel compoents
        (auxiliarBoardPiece as Match3BoardPiece).Tile = auxiliarTile;

		if( !isFirstTime && manualTarget != null )
		{
			manualTarget.LoadOwnerTile();	// Sets the state to cageDisabled
		}
    }

    public int GetPanelLayer()
    {

        return layer;
    }

    //return true if the topPanel is completely covered by the bottomPanel 
    public static bool IsPanelCoveredByPanel(CagePanel bottomPanel, CagePanel topPanel)
    {
        // Returns true when each of topPanel's edges is within half a tile of bottomPanel's
        // matching corner or lies at or beyond it: left x no greater, right x no smaller, top y no
        // smaller, bottom y no greater. Any exception is logged and reported as true.
        try
        {
            if ((Vector3.Distance(bottomPanel.cagePanelRenderer.cornerUpLeft.position, topPanel.cagePanelRenderer.cornerUpLeft.position) <= Match3BoardRenderer.halfHorizTileDistance ||
                topPanel.cagePanelRenderer.cornerUpLeft.position.x <= bottomPanel.cagePanelRenderer.cornerUpLeft.position.x))
            {
                if ((Vector3.Distance(bottomPanel.cagePanelRenderer.cornerUpRight.position, topPanel.cagePanelRenderer.cornerUpRight.position) <= Match3BoardRenderer.halfHorizTileDistance ||
                    topPanel.cagePanelRenderer.cornerUpRight.position.x >= bottomPanel.cagePanelRenderer.cornerUpRight.position.x))
                {
                    if ((Vector3.Distance(bottomPanel.cagePanelRenderer.cornerUpLeft.position, topPanel.cagePanelRenderer.cornerUpLeft.position) <= Match3BoardRenderer.halfVertTileDistance ||
                    topPanel.cagePanelRenderer.cornerUpLeft.position.y >= bottomPanel.cagePanelRenderer.cornerUpLeft.position.y))
                    {
                        if ((Vector3.Distance(bottomPanel.cagePanelRenderer.cornerDownLeft.position, topPanel.cagePanelRenderer.cornerDownLeft.position) <= Match3BoardRenderer.halfVertTileDistance ||
                            topPanel.cagePanelRenderer.cornerDownLeft.position.y <= bottomPanel.cagePanelRenderer.cornerDownLeft.position.y))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to check if IsPanelCoveredByPanel " + e);
            return true;
        }

        return false;
    }
	
}
