/*
 * Turns a group of board pieces into one caged block that counts down hits and frees its pieces
 * when the count reaches zero. InitComponent reads the configuration, collects the covered pieces
 * into a bounding grid, blocks only the pieces and tiles no other panel has claimed, builds one
 * cover graphic per piece and subscribes to board events. Hits come from match listeners on edge
 * pieces, from destruction of the panel's auxiliary tile and from bomb or directional effects
 * crossing a cover collider, and each one goes through HitCagePanel. The static lists and
 * listenersCollection are shared by every panel, and the layer value decides which overlapping
 * panel takes a hit. At zero lives the cached piece and tile properties are restored, the
 * listeners are removed and the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class IrregularCagePanel : MonoBehaviour {

   [Header("UI Counter Panel")]
   public UICounterPanelData uiCounterPanelData;
   [Space( 5 )]
   public GameObject uiCounterPanelPrefab;
   /// <summary>
   /// Added to the first covered piece's position to place uiTransformRef; InitComponent overwrites
   /// it from the configuration.
   /// </summary>
   public Vector3    uiCounterPositionOffset;   
   /// <summary>
   /// Anchor for the counter, and the spot where each auxiliary tile is placed.
   /// </summary>
   public Transform  uiTransformRef;

   [Header("Cage Panel")]
   public GameObject pieceGraphicCoverPrefab;
   public GameObject auxiliarTilePrefab;
   /// <summary>
   /// Optional: without it, hits skip the Hit trigger and destruction finishes at once.
   /// </summary>
   public Animator   myAnimator;

   // SAVE DATA
   [HideInInspector]
   public List< AbstractTile >       coveredTiles;
   /// <summary>
   /// Every piece inside this panel's shape, including pieces another panel blocked first; index 0
   /// sets the panel position.
   /// </summary>
   [HideInInspector]
   public List< AbstractBoardPiece > allCoveredPieces;
   /// <summary>
   /// Destroying this tile costs one life, and a fresh instance replaces it after each such hit.
   /// </summary>
   [HideInInspector]
   public AbstractTile               auxiliarTile;

   // OTHER THINGS
   private GameObject       uiCounterPanelInstance;
   /// <summary>
   /// Set only by InstantiateUICounter, yet HitCagePanel writes to it on every hit, so
   /// ShowUICounter has to run first.
   /// </summary>
   private UICounterPanel   counter;
   /// <summary>
   /// Only the pieces this panel claimed first in alreadyBlockedPieces; these are the ones it
   /// blocks and later restores.
   /// </summary>
   private List< PanelCachedPieceProperties >  affectedPieces;
   /// <summary>
   /// Match listeners this panel added to its edge pieces or to their tiles.
   /// </summary>
   private List< NeighbourMatchesListener   >  listeners;
   /// <summary>
   /// Original properties of the tiles this panel blocked, used to reset them when the panel is
   /// destroyed.
   /// </summary>
   private List< CachedTileProperties >        trapedTiles;
   /// <summary>
   /// Tiles of matches already counted since the last stable board, so one match costs only one
   /// life.
   /// </summary>
   private List< AbstractTile >                matchedTiles;

   /// <summary>
   /// Hits remaining; HitCagePanel destroys the panel when this reaches 0.
   /// </summary>
   private int    lives;
   /// <summary>
   /// Stacking order: higher layers take hits ahead of lower ones and sit further toward negative
   /// z.
   /// </summary>
   private int    layer;
   private bool   pendingDestruction;
   private bool   isInit       = false;

   /// <summary>
   /// World z distance per layer step; layer 2 with 0.5 moves the panel 1 unit toward negative z.
   /// </summary>
   public float offsetBetweenIrregularCagePanels = 0.5f;

   private List< GameObject >    allCoverGraphics;
   private List< BoxCollider >   allCoversColliders;
   private List< DestroyEffect > effectsHitBy;
   /// <summary>
   /// Bounding grid of the panel shape, indexed [row - minRow, col - minCol], true where a covered
   /// piece lies.
   /// </summary>
   private bool[ , ]             cells;
   /// <summary>
   /// Sentinels, so the first zone always replaces them when the bounds are computed.
   /// </summary>
   private int                   minRow = 999;
   private int                   maxRow = -1;
   private int                   minCol = 999;
   private int                   maxCol = -1;

   //NO GUARDAR
   public static List< AbstractTile > alreadyBlockedTiles = new List< AbstractTile >();
   /// <summary>
   /// Shared by all panels: a listed piece or tile is already blocked by some panel, so a later
   /// overlapping panel neither blocks nor restores it.
   /// </summary>
   public static List< Match3BoardPiece > alreadyBlockedPieces = new List< Match3BoardPiece >();

   /// <summary>
   /// Holds the layer of every registered listener and decides which overlapping panel a neighbour
   /// event belongs to.
   /// </summary>
   public static ListenersCollection listenersCollection = new ListenersCollection();
   /// <summary>
   /// Tiles that count as a hit even outside a match of three; every stable board empties the list.
   /// </summary>
   public static List< AbstractTile > tilesToCountOutOfMatch = new List< AbstractTile >();
   /// <summary>
   /// Every live panel: Awake adds it and OnDestroy removes it, and CanEffectHitPanel compares
   /// layers across the list.
   /// </summary>
   public static List< IrregularCagePanel > allCagePanels = new List< IrregularCagePanel >();

   public int Layer
   {
      get
      {
         return layer;
      }
   }

   public int Lives
   {
      get
      {
         return lives;
      }
   }

   public bool IsInit
   {
      get
      {
         return isInit;
      }
   }

   /// <summary>
   /// Raised from OnDieAnimationOver after destruction of the GameObject has been requested.
   /// </summary>
   public static event Action< IrregularCagePanel > OnIrregularCagePanelDestroyed;

   

   /// <summary>
   /// The lists are created here and not in InitComponent, so OnDestroy can iterate them even when
   /// the panel was never configured.
   /// </summary>
   void Awake()
   {
      affectedPieces = new List< PanelCachedPieceProperties >();
      listeners      = new List< NeighbourMatchesListener   >();
      trapedTiles    = new List< CachedTileProperties >();

      matchedTiles     = new List< AbstractTile >();
      coveredTiles     = new List< AbstractTile >();
      allCoveredPieces = new List< AbstractBoardPiece >();

      allCoverGraphics  = new List< GameObject >();
      allCoversColliders= new List< BoxCollider >();
      effectsHitBy      = new List< DestroyEffect >();

      allCagePanels.Add( this );
   }

   /// <summary>
   /// Unsubscribes from every static event; otherwise those events would keep calling into a
   /// destroyed panel.
   /// </summary>
   void OnDestroy()
   {
      if( counter != null )
      {
         Destroy( counter.gameObject );
      }

      foreach ( var item in listeners )
      {
         if( item != null )
         {
            item.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
            IrregularCagePanel.listenersCollection.Remove(item);
         }
      }

      allCagePanels.Remove( this );
      Match3Logic.OnStableBoard -= HandleOnStableBoard;
      Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;

      IrregularPanelTriggerListener.OnIrregularPanelTriggerEnter -= HandleOnIrregularPanelTriggerEnter;
      StopAllCoroutines();
   }

   /// <summary>
   /// Only panels on the highest layer present take effect hits. With panels on layers 0 and 1, the
   /// layer 0 panel gets false and the layer 1 panel gets true, because it does not exceed itself.
   /// </summary>
   private bool CanEffectHitPanel()
   {
      foreach (var item in IrregularCagePanel.allCagePanels)
      {
         if(item.layer > this.layer )
         {
            return false;
         }
      }

      return true;
   }

   /// <summary>
   /// The first branch counts a match of three or more once: all its tiles go into matchedTiles, so
   /// the other tiles of that match are ignored until the next stable board. The second branch
   /// counts one tile listed in tilesToCountOutOfMatch and removes it so it counts only once. Both
   /// branches require this panel's layer to own the listener.
   /// </summary>
   private void HandleOnNeighborTileDestroy( NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile )
   {
      if( tile != null && tile.IsMatched && tile.matchedWithTiles.Count >= 3 && !matchedTiles.Contains( tile ) && IrregularCagePanel.listenersCollection.EvaluateIsValidListener(listener, layer))
      {
         matchedTiles.AddRange( tile.matchedWithTiles );
         HitCagePanel();
      }
      else if ( tile != null && !matchedTiles.Contains( tile ) && IrregularCagePanel.listenersCollection.EvaluateIsValidListener(listener, layer) && IrregularCagePanel.tilesToCountOutOfMatch.Contains(tile))
      {
         matchedTiles.AddRange(tile.matchedWithTiles);
         HitCagePanel();
         IrregularCagePanel.tilesToCountOutOfMatch.Remove(tile);
      }
   }

   private void HandleOnStableBoard()
   {
      // Once the board settles, a new cascade can count again; every panel also clears the shared
      // list below.
      matchedTiles.Clear();

      if(IrregularCagePanel.tilesToCountOutOfMatch.Count > 0)
         IrregularCagePanel.tilesToCountOutOfMatch.Clear();

      // The auxiliary tile becomes targetable only if no higher-layer panel registered a listener
      // on the same object as any of this panel's listeners; with no listeners it becomes
      // targetable.
      bool canSpawnAuxTile = true;

      foreach ( var item in listeners )
      {
         if(!IrregularCagePanel.listenersCollection.EvaluateIsValidListener(item, layer))
         {
            canSpawnAuxTile = false;
            break;
         }
      }

      if(canSpawnAuxTile)
         auxiliarTile.cantBeTarget = false;
   }

   /// <summary>
   /// Each bomb or directional effect costs one life when it finishes, however many cover colliders
   /// it touched.
   /// </summary>
   private void HandleOnCollidedEffectFinished( DestroyEffect _effect )
   {
      HitCagePanel();
      _effect.OnEffectFinished -= HandleOnCollidedEffectFinished;
      effectsHitBy.Remove( _effect );
   }

   /// <summary>
   /// The static event fires for every tile, but only this panel's auxiliary tile counts. The hit
   /// and the respawn run in the callback passed to LockDestroyTurn instead of running here.
   /// </summary>
   private void HandleOnAnyTileDestroyed( AbstractTile tile )
   {
      if( tile == auxiliarTile )
      {
         Singleton< Match3Manager >.Instance.match3TurnDirector.
                                     LockDestroyTurn( this
                                                    , Match3TurnDirector.TurnStates.Basic,
                                                      0
                                                    , () =>
                                                      {
                                                         OnAnyTileDestroyed( tile );
                                                      } );
      }
   }

   /// <summary>
   /// The replacement tile stays untargetable until HandleOnStableBoard allows it.
   /// </summary>
   private void OnAnyTileDestroyed( AbstractTile tile )
   {
      HitCagePanel();
      SpawnAuxiliarTileAndPlaceIt();
   }

   /// <summary>
   /// The event is static, so every panel hears every cover trigger; checking allCoversColliders
   /// keeps only this panel's covers. The DestroyEffect is read from the parent of the entering
   /// collider, and effectsHitBy stops one effect from subscribing twice.
   /// </summary>
   private void HandleOnIrregularPanelTriggerEnter( IrregularPanelTriggerListener arg1, Collider arg2 )
   {
      if( allCoversColliders.Contains(arg1.boxCollider) && CanEffectHitPanel())
      {
         DestroyEffect _tileDestroyEffect = arg2.transform.parent.GetComponent< DestroyEffect >();
         if( _tileDestroyEffect != null && !effectsHitBy.Contains( _tileDestroyEffect ) )
         {
            // Only bomb and directional effects count; other effects pass through without a hit.
            if( _tileDestroyEffect is SWDestroyEffect_Bomb || _tileDestroyEffect is SWDestroyEffect_Directional )
            {
               _tileDestroyEffect.OnEffectFinished += HandleOnCollidedEffectFinished;
               effectsHitBy.Add( _tileDestroyEffect );
            }
         }
      }
   }

   public void ShowUICounter()
   {
      StartCoroutine( InstantiateUICounter( ) );
   }

   /// <summary>
   /// Creates the counter instance only once, waits until the game UI exists, then initialises the
   /// counter with a pair built from the current lives.
   /// </summary>
   protected IEnumerator InstantiateUICounter()
   {
      if( uiCounterPanelInstance == null )
      {
         uiCounterPanelInstance        = GameObject.Instantiate( uiCounterPanelPrefab );
      }
      
      counter                       = uiCounterPanelInstance.GetComponentInChildren< UICounterPanel >();

      yield return new WaitUntil( () => Singleton< SWGame >.Instance.UI != null ); // Wait for UIM to be initialized.
      
      uiCounterPanelData.tilePair   = new DestroyTilesPair( 0, false, 0, lives, lives, null );
      counter.InitComponent( uiCounterPanelData );
      counter.transform.localScale  = Vector3.one;
   }

   /// <summary>
   /// Order matters: CollectAffectedBoardPieces fills the lists and bounds that blocking,
   /// positioning and InitializeGraphics read, and allCoveredPieces[0] needs at least one covered
   /// piece. Events are subscribed after setup, so no hit reaches a half-built panel.
   /// </summary>
   public void InitComponent( IrregularCagePanelConfiguration conf )
   {
      if( !Singleton<Match3Manager>.IsInstanceValid )
      {
         Debug.Log( "The cage panel can not be configured with this coords", Debug.Priority.HIGH );
         return;
      }

      lives             = conf.lives;
      layer             = conf.layer;
      uiCounterPositionOffset = conf.uiCounterPositionOffset;

      SpawnAuxiliarTileAndPlaceIt();

      CollectAffectedBoardPieces( conf );
      BlockAllAffectedTilesAndPieces();

      // The panel and the counter anchor take the first covered piece's position.
      transform.position    = allCoveredPieces[ 0 ].transform.position;
      uiTransformRef.position = allCoveredPieces[ 0 ].transform.position + uiCounterPositionOffset;

      InitializeGraphics();

      Match3Logic.OnStableBoard             += HandleOnStableBoard;        
      Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;   
      IrregularPanelTriggerListener.OnIrregularPanelTriggerEnter += HandleOnIrregularPanelTriggerEnter;

      isInit = true;
      // This runs after InitializeGraphics, so the child covers move with the panel; layer 2 with
      // the default 0.5 shifts z by -1.
      transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - layer * offsetBetweenIrregularCagePanels);
   }

   /// <summary>
   /// Places one cover on each covered piece and gives it neighbour flags from the cells grid, so
   /// the cover can choose edge or joined corner sprites. Colliders are stored in
   /// allCoversColliders in the same order.
   /// </summary>
   private void InitializeGraphics()
   {
      int _totalCoveredPieces = this.allCoveredPieces.Count;

      GameObject _coverGraphic;
      for ( int i = 0; i < _totalCoveredPieces; i++ )
      {
         _coverGraphic  = SpawnCoverGraphic( this.allCoveredPieces[i].transform.position );
         
         // The board position is turned into grid coordinates relative to minRow and minCol.
         bool[] _aux   = GetNeighbors( this.allCoveredPieces[i].BoardPosition.row - minRow, this.allCoveredPieces[i].BoardPosition.col - minCol );
         IrregularPanelTriggerListener _triggerListener = _coverGraphic.GetComponent< IrregularPanelTriggerListener >();
         _triggerListener.SetGraphicConfiguration( _aux );

         allCoverGraphics.Add( _coverGraphic );
         allCoversColliders.Add( _coverGraphic.GetComponent< BoxCollider >() );
      }
   }

   /// <summary>
   /// Flag i is true when the neighbour in LinkSense value i is covered by this panel.
   /// </summary>
   private bool[] GetNeighbors( int row, int col )
   {
      bool[] _neighbors = new bool[ 8 ];
      for ( int i = 0; i < 8; i++ )
      {
         BoardPieceRenderer.LinkSense _aux = ( BoardPieceRenderer.LinkSense )Enum.ToObject( typeof( BoardPieceRenderer.LinkSense ), i );
         _neighbors[ i ] = FindNearPiece( row, col, _aux );
      }

      return _neighbors;
   }

   /// <summary>
   /// Offsets the cell by the sense direction, with x as row and y as col, and reads cells only
   /// inside the grid. A neighbour outside the grid, such as a negative offset from cell (0,0),
   /// counts as absent.
   /// </summary>
   protected bool FindNearPiece( int row, int col, BoardPieceRenderer.LinkSense sense )
   {
      bool _hasNeighbor = false;
      Vector2 _neighborCoords = new Vector2( row, col ) + BoardPieceRenderer.GetSenseDir( sense );

      if( _neighborCoords.x >= 0 && _neighborCoords.x < cells.GetLength( 0 ) && _neighborCoords.y >= 0 && _neighborCoords.y < cells.GetLength( 1 ) )
      {
         // The coordinates are whole numbers held as floats; FloorToInt turns them back into
         // indices.
         _hasNeighbor = cells[ Mathf.FloorToInt( _neighborCoords.x ), Mathf.FloorToInt( _neighborCoords.y ) ];
      }

      return _hasNeighbor;
   }

   public int GetLivesLeft( )
   {
      return this.lives;
   }

   /// <summary>
   /// Spawns the visual graphic for the cover piece.
   /// </summary>
   /// <param name="spawnPos">World position of the cover graphic.</param>
   private GameObject SpawnCoverGraphic( Vector3 spawnPos )
   {
      GameObject _coverGraphic = GameObject.Instantiate( pieceGraphicCoverPrefab );
      _coverGraphic.transform.SetParent( this.transform );
      _coverGraphic.transform.position = spawnPos;

      return _coverGraphic;
   }

   /// <summary>
   /// Collects the covered board pieces and sets up the neighbour listeners.
   /// </summary>
   private void CollectAffectedBoardPieces( IrregularCagePanelConfiguration conf )
   {
      BoardData _boardData                      = null;
      bool isRangePositionAssigned              = false;
      List< Match3BoardPiece > _pieceAssignator = new List< Match3BoardPiece >();
      List< PanelCachedPieceProperties > _panelCachedPieceProperties = new List< PanelCachedPieceProperties >();

      if( Singleton<Match3Manager>.IsInstanceValid )
      {
         _boardData  = Singleton<Match3Manager>.Instance.boardData;
      }
      
      if( conf.useZones )
      {
         // Bounding box over all zones: zones spanning rows 2-4 and 3-6 give minRow 2, maxRow 6
         // and five grid rows.
         for ( int i = 0; i < conf.zones.Count; i++ )
         {
            if( minRow >= conf.zones[ i ].rangeOriginRow )
            {
               minRow = conf.zones[ i ].rangeOriginRow;
            }

            if( maxRow <= conf.zones[ i ].rangeEndRow )
            {
               maxRow = conf.zones[ i ].rangeEndRow;
            }

            if( minCol >= conf.zones[ i ].rangeOriginCol )
            {
               minCol = conf.zones[ i ].rangeOriginCol;
            }

            if( maxCol <= conf.zones[ i ].rangeEndCol )
            {
               maxCol = conf.zones[ i ].rangeEndCol;
            }
         }

         cells = new bool[ maxRow + 1 - minRow, maxCol + 1 - minCol ];

         foreach ( BoardZone zone in conf.zones)
         {
            for( int row = zone.rangeOriginRow; row <= zone.rangeEndRow; row ++ )
            {
               for( int col = zone.rangeOriginCol; col <= zone.rangeEndCol; col ++ )
               {
                  // Contains skips a piece already taken from an overlapping zone.
                  if( _boardData[ row, col ] != null && !allCoveredPieces.Contains(  _boardData[ row, col ]) )
                  {
                     allCoveredPieces.Add( _boardData[ row, col ]);
                     cells[ row - minRow, col - minCol ] = true;

                     _panelCachedPieceProperties.Add( new PanelCachedPieceProperties( _boardData[ row, col ] as Match3BoardPiece ) );
                     if( _boardData[ row, col ].Tile != null )
                     {
                        coveredTiles.Add( _boardData[ row, col ].Tile );
                     }

                     // The first panel to list a piece claims it; later panels still cover it but
                     // leave its blocking to that owner.
                     if( !alreadyBlockedPieces.Contains( _boardData[row, col] as Match3BoardPiece ) )
                     {
                        affectedPieces.Add( new PanelCachedPieceProperties( _boardData[ row, col ] as Match3BoardPiece ));
                        alreadyBlockedPieces.Add( _boardData[row, col] as Match3BoardPiece );
                     }
                  }
                  else if( _boardData[ row, col ] == null )
                  {
                     Debug.Log( "This panel is out of bounds", Debug.Priority.HIGH );
                     this.affectedPieces.Clear();
                     return;
                  }
               }   
            }
         }    
      }
      else
      {
         minRow = conf.minRow;
         maxRow = conf.maxRow;
         minCol = conf.minCol;
         maxCol = conf.maxCol;

         cells = new bool[maxRow + 1 - minRow, maxCol + 1 - minCol];

         foreach ( AbstractBoardPiece piece in conf.pieces )
         {
            if( piece != null && !allCoveredPieces.Contains( piece ) )
            {
               allCoveredPieces.Add( piece );
               // The configured bounds must contain every piece, or this index falls outside the
               // grid.
               cells[ piece.BoardPosition.row - minRow, piece.BoardPosition.col - minCol ] = true;

               _panelCachedPieceProperties.Add( new PanelCachedPieceProperties( piece as Match3BoardPiece ) );
               if( piece.Tile != null )
               {
                  coveredTiles.Add( piece.Tile );
               }

               if( !alreadyBlockedPieces.Contains( piece as Match3BoardPiece ) )
               {
                  affectedPieces.Add( new PanelCachedPieceProperties( piece as Match3BoardPiece ));
                  alreadyBlockedPieces.Add( piece as Match3BoardPiece );
               }
            }
            else if( piece == null )
            {
               Debug.Log( "This panel is out of bounds", Debug.Priority.HIGH );
               this.affectedPieces.Clear();
               return;
            }
         }   
      }

      foreach ( PanelCachedPieceProperties item in _panelCachedPieceProperties )
      {
         _pieceAssignator.Add( item.piece );
      }

      // A piece is on the edge if any of its neighbours 0, 2, 4 or 6 is outside this panel, and a
      // null neighbour also counts. An edge piece gets a listener on its tile's GameObject or, if
      // it has no tile, on its own.
      foreach ( PanelCachedPieceProperties item in _panelCachedPieceProperties )
      {
         isRangePositionAssigned = false;

         for ( int i = 0; i < 8; i += 2 )
         {
            if( !_pieceAssignator.Contains( item.piece.neighbors[ i ] ) )
            {
               // Keeps it to one listener per piece even when several sides are open.
               if( isRangePositionAssigned ) continue;

               if( item.piece.Tile != null )
               {
                  NeighbourMatchesListener aux = item.piece.Tile.gameObject.AddComponent< NeighbourMatchesListener >();
                  listeners.Add( aux );
                  // Registered under this layer, so EvaluateIsValidListener can tell overlapping
                  // panels apart.
                  IrregularCagePanel.listenersCollection.Add(aux, this.layer);
                  isRangePositionAssigned = true;
               }
               else if ( item.piece.IsEmpty || ( !item.piece.IsEmpty && item.piece.Tile == null ) )
               {
                  NeighbourMatchesListener aux = item.piece.gameObject.AddComponent< NeighbourMatchesListener >();
                  listeners.Add( aux );
                  IrregularCagePanel.listenersCollection.Add(aux, this.layer);
                  isRangePositionAssigned = true;
               }
            }
         }
      }

      foreach ( var item in listeners )
      {
         item.OnNeighborTileDestroy += HandleOnNeighborTileDestroy;
      }
   }

   /// <summary>
   /// Blocks only the pieces this panel claimed, and skips a tile another panel already blocked, so
   /// each piece and tile is cached only by the panel that blocked it first.
   /// </summary>
   private void BlockAllAffectedTilesAndPieces()
   {
      foreach ( PanelCachedPieceProperties aux in affectedPieces )
      {
         aux.piece.AllowTileFalling = false;
         aux.piece.IsBlocked 	   = true;

         if( aux.piece.Tile != null && !IrregularCagePanel.alreadyBlockedTiles.Contains(aux.piece.Tile ) ) 
         {
            // The cache is taken before the flags change, so ResetTile can restore them.
            trapedTiles.Add( new CachedTileProperties(aux.piece.Tile) );
            IrregularCagePanel.alreadyBlockedTiles.Add(aux.piece.Tile );
            aux.piece.Tile.CanBeMatched = false;
            aux.piece.Tile.isDestructible = false;
            aux.piece.Tile.IsUserMoveable = false;
            aux.piece.Tile.cantBeTarget   = true;
            aux.piece.Tile.canBeShuffled  = false;
            aux.piece.Tile.gravity.AffectsGravity  = false;

            if(aux.piece.Tile is BlockerTile)
               ((BlockerTile)aux.piece.Tile).hasColateralHits = false;
         }
      }
   }

   /// <summary>
   /// Unblocks the affected tiles and pieces.
   /// </summary>
   private void UnblockAllAfectedTilesAndPieces()
   {
      foreach ( PanelCachedPieceProperties aux in affectedPieces )
      {
         if( aux != null && aux.piece != null )
         {
            aux.piece.AllowTileFalling = aux.allowTileFalling;
            aux.piece.IsBlocked 	   = aux.isBlocked;
         }
      }

      foreach ( PanelCachedPieceProperties aux in affectedPieces )
      {
         if(aux != null && aux.piece != null )
         {
            aux.piece.UpdateLinks();

            /* Removing blocked pieces array */
            IrregularCagePanel.alreadyBlockedPieces.Remove(aux.piece );
         }
      }
      Match3BoardRenderer.LaunchEventBordersNeedRecalculation();

      foreach ( CachedTileProperties item in trapedTiles )
      {
         if(item != null && item.tile != null )
         {
            item.ResetTile();
         }
      }      

      foreach ( CachedTileProperties item in trapedTiles )
      {
         if(item != null && item.tile != null )
         {
            IrregularCagePanel.alreadyBlockedTiles.Remove(item.tile );
         }
      }

      if(Singleton< Match3Manager >.IsInstanceValid && Singleton< Match3Manager >.Instance.logic != null )
      {
         Singleton< Match3Manager >.Instance.logic.TryCheckStableBoard();
      }
   }

   /// <summary>
   /// Hits the cage panel. (Does not destroy it)
   /// </summary>
   public void HitCagePanel()
   {
      if( pendingDestruction || lives <= 0 ) return;

      lives--;
      counter.SetCurrentDestroyTiles( lives );

      if ( lives <= 0 )
      {
         counter.FinishPanelUI();
         DestroyCagePanel();
      } 
      else if ( myAnimator != null )
      {
         myAnimator.SetTrigger( "Hit" );
      }
   }

   private void EmitParticles()
   {
   }

   /// <summary>
   /// Destroys the panel whatever lives remain.
   /// </summary>
   public void DestroyCagePanel( CageDestroyer destroyer )
   {
      DestroyCagePanel();
   }

   /// <summary>
   /// Destroy this instance.
   /// </summary>
   private void DestroyCagePanel()
   {   
      Singleton< Match3Manager >.Instance.boardShuffleController.BlockShuffle( this );
      this.UnblockAllAfectedTilesAndPieces();
      this.RemoveAllListeners();

      if( myAnimator != null )
      {
         myAnimator.SetTrigger( "Die" );
      }
      else
      {
         OnDieAnimationOver();
      }
      
      EmitParticles();
   }

   /// <summary>
   /// Unity's null check on this skips calls that arrive after the object was destroyed. Destroy
   /// takes effect at the end of the frame, so handlers of OnIrregularCagePanelDestroyed still see
   /// a live panel.
   /// </summary>
   public void OnDieAnimationOver()
   {
      if( this != null )
      {
         Singleton< Match3Manager >.Instance.boardShuffleController.UnblockShuffle( this );
         GameObject.Destroy( base.gameObject );

         if( OnIrregularCagePanelDestroyed != null )
         {
            OnIrregularCagePanelDestroyed( this );
         }
      }
   }

   /// <summary>
   /// Unsubscribes and destroys each listener component, then empties the list.
   /// </summary>
   private void RemoveAllListeners()
   {
      foreach( NeighbourMatchesListener item in listeners )
      {
         item.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
         GameObject.Destroy( item );
      }
      listeners.Clear();
   }
   
   /// <summary>
   /// Called at setup and after each auxiliary tile destruction. The new tile starts untargetable,
   /// and the back reference lets it reach this panel; the prefab must carry an AuxiliarTile.
   /// </summary>
   private void SpawnAuxiliarTileAndPlaceIt()
   {
      GameObject    _auxiliarTile = GameObject.Instantiate( auxiliarTilePrefab );
      
      _auxiliarTile.transform.SetParent( transform );
      _auxiliarTile.transform.position = uiTransformRef.position;
      auxiliarTile  = _auxiliarTile.GetComponent< AbstractTile >();
      auxiliarTile.cantBeTarget = true;
      ( auxiliarTile as AuxiliarTile ).irregularPanel = this;
   }
}
