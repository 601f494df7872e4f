/*
 * Chooses a board target, either a tile or a board piece, for AI-driven actions. When the board
 * renderer reports that setup is finished, it builds one search per active win condition. It also
 * builds a priority-sorted list of tile searches from the tile types in every renderer's prefabs.
 * GetTarget asks the win-condition searches first, then the level searches in priority order, then
 * a fresh normal-tile search, and stops at the first non-empty candidate set. The candidates then
 * pass through optional filters from the search data, and the first one left is marked so that
 * later searches reject it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Searches are created by name or by win-condition type and reach this controller through Init;
/// the lists below are filled once, at board setup, and afterwards only through AddLevelAISearch.
/// </summary>
public class AISearchController : MonoBehaviour
{
    public AbstractTile OwnerTile { get; set; }

    [SerializeField]
    protected List<string> debugWinCondAISearchs = new List<string>();

    [SerializeField]
    protected List<AISearchPriority> priorityAISearch = new List<AISearchPriority>();

    /// <summary>
    /// One search per win condition, in the order the multiple win condition returns them;
    /// GetWinConditionTarget walks this order.
    /// </summary>
    private List<AbstractWinConditionAISearch> winConditionsAISearch = new List<AbstractWinConditionAISearch>();

    private void Awake()
    {
        // Static event: the handler unsubscribes itself on its first call, so setup runs once per
        // controller.
        AbstractBoardRenderer.OnBoardFinishedSetup += Match3BoardRenderer_OnBoardFinishedSetup;
    }

    /// <summary>
    /// Maps a tile name or family name to a fresh, uninitialised search with a fixed priority,
    /// where lower numbers are searched earlier; unknown names give null. Basic and Normal both
    /// build NormalTileAISearch, and duplicates are rejected by type, so whichever is registered
    /// first keeps its priority.
    /// </summary>
    public AISearchPriority GetDefaultAISearch(string stringName)
    {
        if (stringName.Equals("Collect")) return new AISearchPriority(0, new CollectRecipeAISearch());
        if (stringName.Equals("Dropper")) return new AISearchPriority(1, new DropTileAISearch());
        if (stringName.Equals("Coins")) return new AISearchPriority(2, new CoinTileAISearch());
        if (stringName.Equals("Character")) return new AISearchPriority(3, new CharacterAISearch());
        if (stringName.Equals("Auxiliar Panel")) return new AISearchPriority(4, new AuxiliarPanelAISearch());
        if (stringName.Equals("Hidden")) return new AISearchPriority(5, new HiddenTileAISearch());
        if (stringName.Equals("Illuminable")) return new AISearchPriority(6, new IlluminableAISearch());
        if (stringName.Equals("Pipe")) return new AISearchPriority(7, new PipeTileAISearch());
        if (stringName.Equals("PipeSpawner")) return new AISearchPriority(8, new PipeSpawnerTileAISearch());
        if (stringName.Equals("QuickSand")) return new AISearchPriority(9, new QuickSandAISearch());
        if (stringName.Equals("Blocker")) return new AISearchPriority(10, new BlockerTileAISearch());
        if (stringName.Equals("Trigger")) return new AISearchPriority(11, new TriggerTileAISearch());
        if (stringName.Equals("Basic")) return new AISearchPriority(12, new NormalTileAISearch());
        if (stringName.Equals("Normal")) return new AISearchPriority(13, new NormalTileAISearch());

        return null;
    }

    /// <summary>
    /// Tests the runtime type in this order, so a condition that matches several checks gets the
    /// first one; any other condition falls back to a score search, so this never returns null.
    /// </summary>
    public AbstractWinConditionAISearch GetWinConditionAISearch(AbstractWinCondition winCondition)
    {
        if (winCondition is SWBattleModeWinCondition) return new BattleModeWinConditionAISearch();
        if (winCondition is DropWinCondition) return new DropperWinConidtionAISearch();
        if (winCondition is SWWinScore) return new ScoreWinConditionAISearch();
        if (winCondition is WinDestroyTiles) return new DestroyTilesWinConditionAISearch();
        if (winCondition is WinCollectTiles) return new CollectTilesWinConditionAISearch();
        if (winCondition is WinIlluminablesOn) return new IlluminableWinConditionAISearch();
        if (winCondition is WinFindSymbols) return new HiddenTilesWinConditionAISearch();

        return new ScoreWinConditionAISearch();
    }

    private void Match3BoardRenderer_OnBoardFinishedSetup(AbstractBoardRenderer sender)
    {
        AbstractBoardRenderer.OnBoardFinishedSetup -= Match3BoardRenderer_OnBoardFinishedSetup;

        // Expects the manager's win conditions to be a multiple win condition; each condition
        // inside it gets its own search.
        var winConditionListeners = Match3Manager.Instance.WinConditions as SWMultipleWinCondition;
        var winConditions = winConditionListeners.GetWinConditions().ToList();

        foreach (var winCondition in winConditions)
        {
            var winConditionAISearch = GetWinConditionAISearch(winCondition);
            if (winConditionAISearch != null)
            {
                winConditionAISearch.Init(winCondition, this);
                winConditionsAISearch.Add(winConditionAISearch);
                debugWinCondAISearchs.Add(winConditionAISearch.GetTypeName());
            }
        }

        // Reads the prefab lists of every renderer in the scene, not the tiles on the board, so a
        // search is registered for each tile type the level can spawn.
        var rendererInstances = FindObjectsOfType<Match3BoardRenderer>().ToList();
        if (rendererInstances != null && rendererInstances.Count > 0)
        {
            foreach (var rendererInstance in rendererInstances)
            {
                var tilesPrefabs = rendererInstance.tilesPrefabs;
                foreach (var tilePrefab in tilesPrefabs)
                {
                    var tile = tilePrefab.GetComponent<AbstractTile>();
                    if (tile != null)
                    {
                        // Set only when the tile's own name adds a new search; otherwise its
                        // family name is tried. Example: a Coins prefab adds CoinTileAISearch and
                        // skips the family, while an unlisted name, or a second Coins prefab whose
                        // search type already exists, falls through to its family.
                        bool usingFamily = false;

                        var tileName = Match3Manager.Instance.tileTypeAsset.GetNameByIndex(tile.tileType);
                        if (!string.IsNullOrEmpty(tileName))
                        {
                            var aiSearchPriority = GetDefaultAISearch(tileName);
                            // Rejected when this search type is already registered, for example by
                            // an earlier prefab of the same tile type.
                            if (aiSearchPriority != null && aiSearchPriority.aiSearch != null && !this.ExistAISearchInPriority(aiSearchPriority.aiSearch))
                            {
                                priorityAISearch.Add(aiSearchPriority);
                                usingFamily = true;
                            }
                        }

                        if (!usingFamily)
                        {
                            var tileFamily = Match3Manager.Instance.tileTypeAsset.GetTileFamily(tile.tileType);
                            if (!string.IsNullOrEmpty(tileFamily))
                            {
                                var aiSearchPriority = GetDefaultAISearch(tileFamily);
                                if (aiSearchPriority != null && aiSearchPriority.aiSearch != null && !this.ExistAISearchInPriority(aiSearchPriority.aiSearch))
                                {
                                    priorityAISearch.Add(aiSearchPriority);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Priorize
        if (priorityAISearch.Count > 0)
        {
            // Sorting happens before Init, so searches are initialised in priority order.
            this.SortPriorityList();

            foreach (var priority in priorityAISearch)
            {
                if (priority.aiSearch != null)
                {
                    priority.aiSearch.Init(this);
                }
            }
        }
    }

    /// <summary>
    /// Tries searches named by the caller, in list order, and ignores the level's registered
    /// searches; the first name with candidates decides. Returns null when the list is null or
    /// empty, and uses the generic normal search when no name yields candidates.
    /// </summary>
    public AISearchTarget GetTarget(List<string> priorityAI, AbstractAISearch.AISearchData searchData = null)
    {
        AISearchTarget target = null;
        if (priorityAI != null && priorityAI.Count > 0)
        {
            foreach (var priorityName in priorityAI)
            {
                // Each call builds new search instances from the names; the initialised instances
                // held in priorityAISearch are not used here.
                AISearchPriority priority = GetDefaultAISearch(priorityName);
                if (priority != null)
                {
                    var result = priority.aiSearch.GetCandidates();
                    if (result != null && result.Count > 0)
                    {
                        target = this.GetTargetFromResult(result, searchData);
                        break;
                    }
                }
            }

            if (target == null)
            {
                target = GetGenericNormalTarget(searchData);
            }
        }

        return target;
    }

    /// <summary>
    /// Win-condition searches come first, then level searches. GetDefaultTarget already falls back
    /// to the generic normal search, so the result is null only when that search also gives no
    /// target.
    /// </summary>
    public AISearchTarget GetTarget(AbstractAISearch.AISearchData searchData = null)
    {
        Log("------- AI SEARCH -----------");

        AISearchTarget target = this.GetWinConditionTarget(searchData);

        if (target == null)
        {
            target = this.GetDefaultTarget(searchData);
        }

        return target;
    }

    /// <summary>
    /// Default Target(Tile/BoardPiece) founded with aiSearchNames order. 
    /// If no aiSearchNames has been founded a target uses the normal default ai search type
    /// </summary>
    /// <returns>The target.</returns>
    protected AISearchTarget GetDefaultTarget(AbstractAISearch.AISearchData searchData = null)
    {
        AISearchTarget target = null;

        // Registered searches in sorted priority order. The first one with any candidates decides,
        // even if the filters then leave none, and in that case the generic normal search is used.
        var aiSearchs = GetLevelAISearchs();

        foreach (var aiSearch in aiSearchs)
        {
            var result = aiSearch.GetCandidates();
            // Logs zero when a search returns null.
            Log("------ DEFAULT: " + (result != null ? result.Count : 0) + " founded by Default '" + aiSearch.GetTypeName() + "'");
            if (result != null && result.Count > 0)
            {
                target = GetTargetFromResult(result, searchData);
                break;
            }
        }

        if (target == null)
        {
            target = this.GetGenericNormalTarget(searchData);
        }

        return target;
    }

    public AISearchTarget GetGenericNormalTarget(AbstractAISearch.AISearchData searchData = null)
    {
        AISearchTarget target = null;

        // A fresh NormalTileAISearch is built on each call, independent of the registered
        // searches.
        var gobalAISearch = new NormalTileAISearch();
        var result = gobalAISearch.GetCandidates();
        if (result != null && result.Count > 0)
        {
            target = this.GetTargetFromResult(result, searchData);

            Log(" --- DEFAULT AI SEARCH, FORCING NORMAL AI SEARCH, FOUND:  " + result.Count);
        }

        return target;
    }

    /// <summary>
    /// winconditions Target(Tile/BoardPiece) founded
    /// </summary>
    /// <returns>The target.</returns>
    protected AISearchTarget GetWinConditionTarget(AbstractAISearch.AISearchData searchData = null)
    {
        AISearchTarget target = null;

        //Get all the target
        foreach (var aiSearch in winConditionsAISearch)
        {
            var result = aiSearch.GetCandidates();
            Log("------ WIN CONIDITION: " + result.Count + " founded by Win Condition '" + aiSearch.GetTypeName() + "'");

            //If some found exit
            if (result.Count > 0)
            {
                target = this.GetTargetFromResult(result, searchData);
                break;
            }
        }

        return target;
    }

    /// <summary>
    /// Filters run in a fixed order: possible-match preference, then the tile-type whitelist, then
    /// family ordering. Each step returns a new result, so the caller's lists are not changed. When
    /// both tiles and pieces exist, tiles take precedence.
    /// </summary>
    private AISearchTarget GetTargetFromResult(AISearchResult result, AbstractAISearch.AISearchData searchData = null)
    {
        AISearchTarget target = null;
        if (result!=null)
        {
            // With no search data, the first candidate is taken unfiltered.
            if (searchData != null)
            {
                if (searchData.priorizeMatches)
                {
                    result = this.PriorizeByPosibbleMatches(result);
                }

                if (searchData.validTileTypes != null && searchData.validTileTypes.Count > 0)
                {
                    result = this.RemoveInvalidTileTypes(result, searchData.validTileTypes);
                }

                if (searchData.familiesPriorities != null && searchData.familiesPriorities.Count > 0)
                {
                    result = this.PriorizeByFamilies(result, searchData.familiesPriorities);
                }
            }

            if (result.Tiles!=null && result.Tiles.Count>0)
            {
                var tile = result.Tiles[0];
                // Marks the chosen tile so that IsValidTarget in AbstractAISearch rejects it in
                // later searches.
                tile.cantBeTarget = true;
                target = new AISearchTarget(tile);
            }
            else if(result.Pieces!=null && result.Pieces.Count>0)
            {
                // Pieces are cast to Match3BoardPiece, because the cantBeTarget flag lives on that
                // subclass.
                var piece = result.Pieces[0] as Match3BoardPiece;
                piece.cantBeTarget = true;
                target = new AISearchTarget(piece);
            }
        }

        return target;
    }

    /// <summary>
    /// Keeps only entries whose tile type is in validTileType. If the result has tiles, its pieces
    /// are ignored, and pieces with no tile are dropped. Null or empty input gives an empty result,
    /// which GetTargetFromResult turns into a null target.
    /// </summary>
    public AISearchResult RemoveInvalidTileTypes(AISearchResult result, List<int> validTileType)
    {
        var resultRemoved = new AISearchResult();
        if (result != null && result.Count > 0 && validTileType != null && validTileType.Count > 0)
        {
            if (result.Tiles != null && result.Tiles.Count > 0)
            {
                var tilesFiltered = new List<AbstractTile>();
                foreach(var tile in result.Tiles)
                {
                    if(validTileType.Contains(tile.GetTileType()))
                    {
                        tilesFiltered.Add(tile);
                    }
                }
                resultRemoved.Add(tilesFiltered);
            }
            else if (result.Pieces != null && result.Pieces.Count > 0)
            {
                var piecesFiltered = new List<AbstractBoardPiece>();

                foreach (var piece in result.Pieces)
                {
                    var tile = piece.Tile;
                    if (tile != null && validTileType.Contains(tile.GetTileType()))
                    {
                        piecesFiltered.Add(piece);
                    }
                }

                resultRemoved.Add(piecesFiltered);
            }
        }
        return resultRemoved;
    }

    /// <summary>
    /// Groups candidates by tile family and emits the groups in the order of familiesPriorities;
    /// families not listed are dropped. Example: priorities [A, B] with tiles A1, C1, B1, A2 give
    /// A1, A2, B1, so A1 becomes the target.
    /// </summary>
    public AISearchResult PriorizeByFamilies(AISearchResult result, List<string> familiesPriorities)
    {
        var resultPriorized = new AISearchResult();
        if (result != null && result.Count > 0 && familiesPriorities != null && familiesPriorities.Count > 0)
        {
            if (result.Tiles != null && result.Tiles.Count > 0)
            {
                var tilesFamilies = new Dictionary<string, List<AbstractTile>>();
                foreach (var tile in result.Tiles)
                {
                    var tileFamily = Match3Manager.Instance.tileTypeAsset.GetTileFamily(tile.tileType);
                    if (!tilesFamilies.ContainsKey(tileFamily))
                    {
                        tilesFamilies.Add(tileFamily, new List<AbstractTile>());
                    }
                    tilesFamilies[tileFamily].Add(tile);
                }

                foreach (var familyName in familiesPriorities)
                {
                    if (tilesFamilies.ContainsKey(familyName))
                    {
                        resultPriorized.Add(tilesFamilies[familyName]);
                    }
                }
            }
            else if (result.Pieces != null && result.Pieces.Count > 0)
            {
                var piecesFiltered = new List<AbstractBoardPiece>();
                var piecesFamilies = new Dictionary<string, List<AbstractBoardPiece>>();

                foreach (var piece in result.Pieces)
                {
                    var tile = piece.Tile;
                    if (tile != null)
                    {
                        var tileFamily = Match3Manager.Instance.tileTypeAsset.GetTileFamily(tile.tileType);
                        if (!piecesFamilies.ContainsKey(tileFamily))
                        {
                            piecesFamilies.Add(tileFamily, new List<AbstractBoardPiece>());
                        }
                        piecesFamilies[tileFamily].Add(piece);
                    }
                    else
                    {
                        // Pieces with no tile are grouped under this key, so callers keep them by
                        // listing EmptyPieces among the priorities.
                        string tileFamily = "EmptyPieces";

                        if (!piecesFamilies.ContainsKey(tileFamily))
                        {
                            piecesFamilies.Add(tileFamily, new List<AbstractBoardPiece>());
                        }
                        piecesFamilies[tileFamily].Add(piece);
                    }
                }

                foreach (var familyName in familiesPriorities)
                {
                    if (piecesFamilies.ContainsKey(familyName))
                    {
                        resultPriorized.Add(piecesFamilies[familyName]);
                    }
                }
            }
        }
        return resultPriorized;
    }

    /// <summary>
    /// Starts from a copy of the result. For each possible match on the board, it gathers the
    /// candidates that are among that match's matchable tiles, and if there are at least three, it
    /// replaces the output with just those. Later matches overwrite earlier ones, and when no match
    /// reaches three the copy is returned unchanged.
    /// </summary>
    public AISearchResult PriorizeByPosibbleMatches(AISearchResult result)
    {
        var resultPriorized = new AISearchResult(result);
        if (result != null && result.Count>0)
        {
            var posibbleMatches = new List<PossibleMatch>();
            Match3Manager.Instance.matchesController.FindPossibleMatches(ref posibbleMatches, true);
            foreach (var match in posibbleMatches)
            {
                if (result.Tiles != null && result.Tiles.Count > 0)
                {
                    var tilesPriorized = new List<AbstractTile>();
                    var tilesList = new List<AbstractTile>(result.Tiles);

                    // Walks backwards so that RemoveAt does not shift indices still to be visited;
                    // the gathered tiles therefore come out in reverse of their candidate order.
                    for (int i = result.Tiles.Count - 1; i >= 0; i--)
                    {
                        if (tilesList[i] != null && match.matcheableTiles.Contains(tilesList[i]))
                        {
                            tilesPriorized.Add(tilesList[i]);
                            tilesList.RemoveAt(i);
                        }
                    }

                    // Fewer than three candidates in one match leaves the output as it was.
                    if (tilesPriorized != null && tilesPriorized.Count >= 3)
                    {
                        resultPriorized = new AISearchResult(tilesPriorized);
                    }
                }
                else if (result.Pieces != null && result.Pieces.Count > 0)
                {
                    var piecesPriorized = new List<AbstractBoardPiece>();
                    var piecesList = new List<AbstractBoardPiece>(result.Pieces);

                    for (int i = result.Pieces.Count - 1; i >= 0; i--)
                    {
                        // A piece counts when one of the match's matchable tiles sits on it.
                        if (piecesList[i] != null && this.ContainsPieceInTile(match.matcheableTiles, piecesList[i]))
                        {
                            piecesPriorized.Add(piecesList[i]);
                            piecesList.RemoveAt(i);
                        }
                    }

                    if (piecesPriorized != null && piecesPriorized.Count >= 3)
                    {
                        resultPriorized = new AISearchResult(piecesPriorized);
                    }
                }
            }
        }
        return resultPriorized;
    }

    private bool ContainsPieceInTile(List<AbstractTile> tiles, AbstractBoardPiece piece)
    {
        foreach (var tile in tiles)
        {
            if (tile.BoardPiece == piece)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a new list in the current priority order, skipping entries with no search.
    /// </summary>
    public List<AbstractAISearch> GetLevelAISearchs()
    {
        var aiSearchs = new List<AbstractAISearch>();

        foreach (var priority in priorityAISearch)
        {
            if (priority != null && priority.aiSearch != null)
            {
                aiSearchs.Add(priority.aiSearch);
            }
        }

        return aiSearchs;
    }

    /// <summary>
    /// Adds and initialises a search by name at runtime, then re-sorts; unknown names and types
    /// already registered are ignored.
    /// </summary>
    public void AddLevelAISearch(string aiSearchName)
    {
        var aiSearchPriority = GetDefaultAISearch(aiSearchName);

        if (aiSearchPriority != null && !ExistAISearchInPriority(aiSearchPriority.aiSearch))
        {
            priorityAISearch.Add(aiSearchPriority);
            aiSearchPriority.aiSearch.Init(this);
            this.SortPriorityList();
        }
    }

    /// <summary>
    /// Compares by concrete type rather than by instance, because GetDefaultAISearch always builds
    /// new objects.
    /// </summary>
    private bool ExistAISearchInPriority(AbstractAISearch aiSearch)
    {
        bool exist = false;
        if(aiSearch != null)
        {
            foreach(var aiSearchPriority in priorityAISearch)
            {
                if(aiSearchPriority.aiSearch.GetType().Equals(aiSearch.GetType()))
                {
                    exist = true;
                    break;
                }
            }
        }

        return exist;
    }

    private void SortPriorityList()
    {
        // OrderBy is stable and builds a new list, so entries with equal priority keep their
        // insertion order and the field receives a new list instance.
        priorityAISearch = priorityAISearch.OrderBy(x => x.priority).ToList();
    }

    public void Log(string text)
    {
    }

    /// <summary>
    /// Serializable so that priorityAISearch can be shown in the Inspector; debugName records the
    /// search's type name at construction.
    /// </summary>
    [Serializable]
    public class AISearchPriority
    {
        public AISearchPriority(int _priority, AbstractAISearch _aiSearch)
        {
            priority = _priority;
            aiSearch = _aiSearch;
            debugName = this.aiSearch.GetType().ToString();
        }

        public int priority;
        public AbstractAISearch aiSearch;
        public string debugName = string.Empty;
    }

    /// <summary>
    /// Holds a tile or a piece, depending on the constructor used; IsNull is true for the
    /// parameterless form.
    /// </summary>
    [Serializable]
    public class AISearchTarget
    {
        public AISearchTarget()
        {
        }

        public AISearchTarget(AbstractTile _tile)
        {
            this.tile = _tile;
        }

        public AISearchTarget(AbstractBoardPiece _piece)
        {
            this.piece = _piece;
        }

        private AbstractTile tile;
        public AbstractTile Tile { get { return this.tile; } }
        private AbstractBoardPiece piece;
        public AbstractBoardPiece Piece { get { return this.piece; } }

        public bool IsNull { get { return this.Tile == null && this.Piece == null; } }
    }

    /// <summary>
    /// Only the parameterless and copy constructors create both lists. The list constructors store
    /// the caller's list as it is and leave the other list null. The target-list constructor
    /// creates a list only when some target supplies an entry for it. Count therefore checks both
    /// lists for null.
    /// </summary>
    [Serializable]
    public class AISearchResult
    {
        protected List<AbstractTile> tiles;
        protected List<AbstractBoardPiece> pieces;

        public AISearchResult()
        {
            this.tiles = new List<AbstractTile>();
            this.pieces = new List<AbstractBoardPiece>();
        }

        public AISearchResult(List<AISearchTarget> _targets)
        {
            if (_targets != null && _targets.Count > 0)
            {
                foreach (var target in _targets)
                {
                    if (target.Tile != null)
                    {
                        if (tiles == null)
                        {
                            tiles = new List<AbstractTile>();
                        }
                        tiles.Add(target.Tile);
                    }
                    if (target.Piece != null)
                    {
                        if (pieces == null)
                        {
                            pieces = new List<AbstractBoardPiece>();
                        }
                        pieces.Add(target.Piece);
                    }
                }
            }
        }

        public AISearchResult(List<AbstractTile> _tiles)
        {
            this.tiles = _tiles;
        }

        public AISearchResult(List<AbstractBoardPiece> _pieces)
        {
            this.pieces = _pieces;
        }

        /// <summary>
        /// Copies the lists, so later changes to this result leave the other result's lists
        /// untouched.
        /// </summary>
        public AISearchResult(AISearchResult other)
        {
            this.tiles = other.Tiles != null ? new List<AbstractTile>(other.Tiles) : new List<AbstractTile>();
            this.pieces = other.Pieces != null ? new List<AbstractBoardPiece>(other.Pieces) : new List<AbstractBoardPiece>();
        }

        public List<AbstractTile> Tiles { get { return tiles; } }
        public List<AbstractBoardPiece> Pieces { get { return pieces; } }
        public int Count
        {
            get
            {
                int count = 0;
                if (this.tiles != null)
                {
                    count += this.tiles.Count;
                }
                if (this.pieces != null)
                {
                    count += this.pieces.Count;
                }
                return count;
            }
        }

        public void Add(AbstractTile tile)
        {
            this.tiles.Add(tile);
        }

        public void Add(AbstractBoardPiece piece)
        {
            this.pieces.Add(piece);
        }

        public void Add(AISearchResult other)
        {
            if (other != null)
            {
                if(other.Tiles != null && other.Tiles.Count>0)
                {
                    this.tiles.AddRange(other.Tiles);
                }
                if (other.Pieces != null && other.Pieces.Count > 0)
                {
                    this.pieces.AddRange(other.Pieces);
                }
            }
        }

        public void Add(List<AbstractTile> tilesList)
        {
            if (tilesList != null && tilesList.Count > 0)
            {
                this.tiles.AddRange(tilesList);
            }
        }

        public void Add(List<AbstractBoardPiece> piecesList)
        {
            if (piecesList != null && piecesList.Count>0)
            {
                this.pieces.AddRange(piecesList);
            }
        }
    }
}
