using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swaps randomly de manera automatica los tiles de la grilla
/// </summary>
public class SWAutoMatcherTesterForDatAcquisition : MonoBehaviour
{
    /// <summary>
    /// Upper bound on total test swaps; Init overwrites this with int.MaxValue, so in practice the
    /// seconds limit decides when the test may end.
    /// </summary>
    [Tooltip("Cantidad de SWITCHES DE TESTEO que hace antes de permitir que se gane o pierda el tablero")]
    public int switchesBeforeTheGameCanBeEnded = 100000;
    [Tooltip("Cantidad de SWITCHES DE TESTEO que hace antes de pararse para permitir la estabilizacion del tablero")]
    public int switchesBeforeStoppingForStableBoard;
    [Tooltip("Cantidad de SEGUNDOS que deben pasar antes de permitir que se gane o pierda el tablero")]
    public float secondsBeforeTestCanFinish = 180;
    [Tooltip("Tiempo entre el lanzamiento de SWITCHES DE TESTEO y el siguiente lanzamiento de SWITCHES DE TESTEO")]
    public float timeBetweenSwitchesGroup =0.1f;
    [Tooltip("Permite ganar cuando haya hecho todos los SWITCHES DE TESTEO")]
    public bool canWinOnTestEnd;
    [Tooltip("Permite perder cuando haya hecho todos los SWITCHES DE TESTEO")]
    public bool canLoseOnTestEnd;
    [Tooltip("Numero maximo de SWITCHES DE TESTEO que puede lanzar a la vez")]
    public int maxSwitchesAtTheSameTime;
    /// <summary>
    /// Checked first on each swap: a roll above 100 minus this value makes a random neighbour swap,
    /// and the match-chance logic is skipped for that swap.
    /// </summary>
    [Tooltip("La posibilidad de que el SWITCH DE TESTEO que intente hacer sea uno fallido (Si ocurre switch falso, el resto de posibilidades se ignoran)"), Range(0,100)]
    public float chanceToDoFailSwitch;
    [Tooltip("La posibilidad de que los matches que intente hacer involucren trigger tiles"), Range(0, 100)]
    public float chanceToIncludeTriggers;
    [Tooltip("Velocidad del juego (Usar para testeos mas rapidos)")]
    public float forcedTimeScale = 1;
    [Tooltip("Si es marcado pone a prueba el collider del tile a swaper")]
    public bool testColliderOfTileToSwap;
    [Tooltip("Si es marcado pone a prueba los colliders de todos los tiles cuando se estabiliza el tablero")]
    public bool testCollidersOfAllTilesOnStableBoard;
    [Tooltip("Si es marcado deshabilita todos las mascaras de los spawners")]
    public bool disableSpawnersMasks;

    private List<PossibleMatch> chosenPossibleMatches;
    private int currentSwitchesSinceStableBoard;
    private int currentTotalSwitches;
    private float initialTimeOnStart;
    private float currentTotalSeconds;
    private bool isDoingSwitches;
    private float originalTimeScale;
    private bool IsRunning;
    
    /// <summary>
    /// Started normally
    /// </summary>
    public void Init()
    {
        // Init ends with int.MaxValue in the switch limit, so the inspector value is never used
        // when Init runs.
        IsRunning = true;
        switchesBeforeTheGameCanBeEnded = 1;
        switchesBeforeTheGameCanBeEnded = int.MaxValue;

        chosenPossibleMatches = new List<PossibleMatch>();
        currentSwitchesSinceStableBoard = 0;
        isDoingSwitches = false;
        currentTotalSwitches = 0;
        currentTotalSeconds = 0;
        originalTimeScale = Time.timeScale;
        // Stable-board handling is only hooked once the board is shown, so no swaps start before
        // that point.
        Match3Logic.OnShowBoard += HandleOnShowBoard;
    }

    /// <summary>
    /// Terminates the activity of SW test
    /// </summary>
    public void Terminate()
    {
        IsRunning = false;

        // Stops the swap loop before the time scale is restored, so no further swaps run at the
        // forced speed.
        StopAllCoroutines();

        Time.timeScale = originalTimeScale;

        // Unsubscribing when already unsubscribed does nothing, so this is fine even if LogicChain
        // already detached.
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
        Match3Logic.OnShowBoard -= HandleOnShowBoard;

        
    }
    
    /// <summary>
    /// Cuando el tablero se estabiliza lanza la siguiente tanda de switches de testeo
    /// </summary>
    private void HandleOnStableBoard()
    {
        // A new swap batch starts on every stable board, so with this handler attached the bot
        // keeps playing until LogicChain detaches it.
        StartCoroutine(LogicChain());

        if(testCollidersOfAllTilesOnStableBoard)
        {
            TestAllTileColliders();
        }
    }

    /// <summary>
    /// Logica de inicio de SWTest
    /// </summary>
    /// <param name="arg1"></param>
    /// <param name="arg2"></param>
    private void HandleOnShowBoard(float arg1, float arg2)
    {
        if (Match3Manager.IsInstanceValid)
        {
            // Win and lose are locked with this tester as the key, so the board cannot end while
            // the test still runs.
            Match3Manager.Instance.WinConditions.Lock(this);
            Match3Manager.Instance.LoseCondition.Lock(this);
        }

        // Unscaled time, so the seconds limit counts real time no matter what forcedTimeScale is
        // set.
        initialTimeOnStart = Time.unscaledTime;

        // Saved here so Terminate can put the game speed back after the forced speed below.
        originalTimeScale = Time.timeScale;

        // incrementa la velocidad del juego si la velocidad forzada es superior a la velocidad original.
        if(forcedTimeScale > 1)
        {
            Application.targetFrameRate = int.MaxValue;// Maxima cantidad de fps posible, no dependientes de vertical sync.
        }

        Time.timeScale = forcedTimeScale;
        Match3Logic.OnStableBoard += HandleOnStableBoard;
    }

    /// <summary>
    /// Coroutine que se mete en el bucle del lanzamiento de swaps/switches
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator LogicChain()
    {
        // Waits until input opens, since swaps sent while the board is still resolving would be
        // refused.
        while(!Match3Manager.Instance.tileSwitchInput.IsInputEnabled())
        {
            yield return null;
        }

        currentSwitchesSinceStableBoard = 0;
        // Real seconds since the board was shown, for example 200 when unscaledTime is 260 and the
        // start was 60.
        currentTotalSeconds = Time.unscaledTime - initialTimeOnStart;

        // ahora si testea, si no solo desbloquea la victoria
        if(currentTotalSwitches < switchesBeforeTheGameCanBeEnded && currentTotalSeconds < secondsBeforeTestCanFinish)
        {
            StartCoroutine(SwitcherControl());
        }
        else
        {
            WinLoseUnlockerControl();

            Match3Logic.OnStableBoard -= HandleOnStableBoard; // Aca se deslinkea del evento porque al parecer se puede generar otro cambio despues del WIN
        }
    }

    /// <summary>
    /// Coroutine que controla el lanzamiento de swaps/switches
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator SwitcherControl()
    {
        List<PossibleMatch> allPossibleMatches = GenericListPool<PossibleMatch>.GetList();

        isDoingSwitches = true;

        // The upper end of Random.Range for ints is exclusive, so +1 gives
        // 1..maxSwitchesAtTheSameTime swaps per group.
        int ammountOfSwitchesForThisIteration = Random.Range(1, maxSwitchesAtTheSameTime + 1);

        while (currentSwitchesSinceStableBoard < switchesBeforeStoppingForStableBoard)
        {
            // lanza ammountOfSwitchesForThisIteration con las reglas de probabilidad necesarias
            for (int i = 0; i < ammountOfSwitchesForThisIteration; i++)
            {
                // A roll in 0..100 beats 100 - chance about chance% of the time; with chance 0
                // this almost never happens.
                if(Random.Range(0f, 100f) > 100f - chanceToDoFailSwitch)
                {
                    LaunchRandomSwitch();
                }
                else
                {
                    if (Match3Manager.IsInstanceValid)
                    {
                        // With no valid manager the list keeps its last contents, so stale matches
                        // may be tried.
                        Match3Manager.Instance.matchesController.FindPossibleMatches(ref allPossibleMatches, true);
                    }

                    if (allPossibleMatches == null)
                    {
                        continue;
                    }

                    bool allright = false;
                    // Keeps trying candidates until one swap is accepted; each one is removed so
                    // it is not picked again.
                    while (!allright)
                    {
                        var currentPosibleMatch = PossibleMatchChooser(allPossibleMatches);

                        if (currentPosibleMatch == null)
                        {
                            break;
                        }

                        allright = LaunchMatchSwitch(currentPosibleMatch);

                        // lo quita de la lista para el proximo chequeo de posibles
                        allPossibleMatches.Remove(currentPosibleMatch);
                    }
                }
            }

            // Matches claimed in this group are forgotten, because after the wait the board has
            // changed.
            chosenPossibleMatches.Clear();

            yield return new WaitForSeconds(timeBetweenSwitchesGroup);

            // fixedTime is scaled game time, unlike the unscaledTime used in LogicChain, so under
            // forcedTimeScale this value grows faster than real time.
            currentTotalSeconds = Time.fixedTime - initialTimeOnStart; //contempla los tiempos en los que se realizaron Switches
            // rompe el bucle si se alcanzaron los limites
            if (currentTotalSwitches >= switchesBeforeTheGameCanBeEnded && currentTotalSeconds >= secondsBeforeTestCanFinish)
            {
                break;
            }
        }

        isDoingSwitches = false;
    }

    /// <summary>
    /// Una vez llegado al numero de switches que marca el fin de la corrida automatica, controla si desbloquea o no el win-lose
    /// </summary>
    private void WinLoseUnlockerControl()
    {
        if (!Match3Manager.IsInstanceValid)
        {
            return;
        }

        if (canWinOnTestEnd)
        {
        }

        if (canLoseOnTestEnd)
        {
        }
    }

    /// <summary>
    /// Shuffles the possible matches and chooses one
    /// </summary>
    /// <returns></returns>
    private PossibleMatch PossibleMatchChooser(List<PossibleMatch> possibleMatchesCollection)
    {
        // Splits candidates into trigger and non-trigger groups, drops those that overlap matches
        // already launched in this group, then picks one at random.
        bool hasTriggers = false;
        PossibleMatch testPossibleMatch = null;
        PossibleMatch chosenPossibleMatch = null;
        List<PossibleMatch> possibleMatchesWithNoTrigger = new List<PossibleMatch>();
        List<PossibleMatch> possibleMatchesWithTriggers = new List<PossibleMatch>();
        bool chosenPossibleMatchStillValid = false;

        // chequea posibles matches que tengan triggers y que no tengan triggers
        for (int i = 0; i < possibleMatchesCollection.Count; i++)
        {
            testPossibleMatch = possibleMatchesCollection[i];
            hasTriggers = false;

            foreach (AbstractTile tileOfCurrentEvaluatedMatch in testPossibleMatch.matcheableTiles)
            {
                if (tileOfCurrentEvaluatedMatch is TriggerTile)
                {
                    hasTriggers = true;
                }
            }

            if (hasTriggers)
            {
                possibleMatchesWithTriggers.Add(testPossibleMatch);
            }
            else
            {
                possibleMatchesWithNoTrigger.Add(testPossibleMatch);
            }
        }

        // si ya había matches lanzados y siguen estando disponibles, los quita de la lista
        foreach (PossibleMatch chosenMatch in chosenPossibleMatches)
        {
            if (possibleMatchesWithTriggers.Contains(chosenMatch))
            {
                possibleMatchesWithTriggers.Remove(chosenMatch);
            }

            if (possibleMatchesWithNoTrigger.Contains(chosenMatch))
            {
                possibleMatchesWithNoTrigger.Remove(chosenMatch);
            }

            // Walks backwards so RemoveAt does not skip the element that moves into the freed
            // index.
            for(int i = possibleMatchesWithTriggers.Count -1; i >= 0; i--) 
            {
                if (possibleMatchesWithTriggers[i] == null || PossibleMatchesShareTiles(chosenMatch,possibleMatchesWithTriggers[i]))
                {
                    possibleMatchesWithTriggers.RemoveAt(i);
                }
            }

            for (int i = possibleMatchesWithNoTrigger.Count - 1; i >= 0; i--)
            {
                if (possibleMatchesWithNoTrigger[i] == null || PossibleMatchesShareTiles(chosenMatch, possibleMatchesWithNoTrigger[i]))
                {
                    possibleMatchesWithNoTrigger.RemoveAt(i);
                }
            }
        }
        
        // elige un posible match
        while (!chosenPossibleMatchStillValid)
        {
            // With no trigger candidates this falls through to the non-trigger list, so
            // chanceToIncludeTriggers is a preference and not a guarantee.
            if(Random.Range(0f, 100f) > 100f - chanceToIncludeTriggers && possibleMatchesWithTriggers.Count > 0)
            {
                chosenPossibleMatch = possibleMatchesWithTriggers[Random.Range(0, possibleMatchesWithTriggers.Count)];
            }
            else if (possibleMatchesWithNoTrigger.Count > 0)
            {
                chosenPossibleMatch = possibleMatchesWithNoTrigger[Random.Range(0, possibleMatchesWithNoTrigger.Count)];
            }
            else if (possibleMatchesWithTriggers.Count > 0)
            {
                chosenPossibleMatch = possibleMatchesWithTriggers[Random.Range(0, possibleMatchesWithTriggers.Count)];
            }
            else
            {
                Debug.Log("There are no possible matches right now");
                return null;
            }
            
            // An invalid pick is removed from both lists, so it is not chosen again.
            chosenPossibleMatchStillValid = CheckIfPossibleMatchIsStillValid(chosenPossibleMatch);//chequeo de que no me haya dado null
            if (!chosenPossibleMatchStillValid)
            {
                possibleMatchesWithTriggers.Remove(chosenPossibleMatch);
                possibleMatchesWithNoTrigger.Remove(chosenPossibleMatch);
            }
        }

        chosenPossibleMatches.Add(chosenPossibleMatch);
        return chosenPossibleMatch;
    }

    /// <summary>
    /// Check if the possible matches are containing at least one tile that's the same as the other one
    /// </summary>
    /// <param name="pMatchA"></param>
    /// <param name="pMatchB"></param>
    /// <returns></returns>
    private bool PossibleMatchesShareTiles(PossibleMatch pMatchA, PossibleMatch pMatchB)
    {
        List<AbstractTile> tilesOfPMatchA = new List<AbstractTile>();
        List<AbstractTile> tilesOfPMatchB = new List<AbstractTile>();

        tilesOfPMatchA.AddRange(pMatchA.matcheableTiles);
        // The tile at the destination is counted as well, because the swap moves it too.
        tilesOfPMatchA.Add(GetDestinationTile(pMatchA));

        tilesOfPMatchB.AddRange(pMatchB.matcheableTiles);
        tilesOfPMatchB.Add(GetDestinationTile(pMatchB));

        foreach (AbstractTile tileA in tilesOfPMatchA)
        {
            foreach(AbstractTile tileB in tilesOfPMatchB) 
            {
                if(tileA == tileB) 
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks that the possible match and all of its tiles still exist
    /// </summary>
    /// <param name="pMatch"></param>
    /// <returns></returns>
    private bool CheckIfPossibleMatchIsStillValid(PossibleMatch pMatch)
    {
        if(pMatch == null)
        {
            return false;
        }
        
        foreach(AbstractTile tile in pMatch.matcheableTiles)
        {
            // Unity's overloaded == makes destroyed tiles compare equal to null, so removed tiles
            // are caught here.
            if(tile == null)
            {
                return false;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Launches a random swap between two neighbours
    /// </summary>
    void LaunchRandomSwitch()
    {
        if(!Match3Manager.IsInstanceValid)
        {
            Debug.LogError("Can't launch random switches");
            return;
        }

        AbstractTile tileOrigin = null;
        AbstractTile tileEnd = null;
        List<AbstractTile> allTilesSorted = null;

        allTilesSorted = Match3Manager.Instance.boardData.GetAllTilesInBoard();

        // verificacion & limpieza de lista
        for (int i = allTilesSorted.Count -1; i >=0; i-- )
        {
            // Keeps only tiles the player could swap themselves, so random swaps stay legal moves.
            if(allTilesSorted[i].CanBeMatched == false || allTilesSorted[i].IsUserMoveable == false || allTilesSorted[i].canHaveColor == false || allTilesSorted[i].BoardPiece == null)
            {
                allTilesSorted.RemoveAt(i);
            }
        }
        
        // Tries random origins until one swap is accepted; a rejected origin is removed on the
        // next pass, so the loop ends when the list runs out.
        while (tileEnd == null)
        {
            if (tileOrigin != null)
            {
                allTilesSorted.Remove(tileOrigin);
            }

            if (allTilesSorted.Count == 0)
            {
                break;
            }

            tileOrigin = allTilesSorted[Random.Range(0, allTilesSorted.Count)];
            tileEnd = GetValidNeighbour(tileOrigin);
            
            if (!Match3Manager.Instance.boardAnimations.TryToMoveTile(tileOrigin, tileEnd))
            {
                tileEnd = null;
            }
            else if (testColliderOfTileToSwap)
            {
                if(tileOrigin != null)
                {
                    TestTileCollider(tileOrigin);
                }

                if (tileEnd != null)
                {
                    TestTileCollider(tileEnd);
                }
            }
        }
        
        // Counted even when no swap was made because no tile was left, so both counters can go
        // past the number of real swaps.
        currentSwitchesSinceStableBoard++;
        currentTotalSwitches++;
    }
       
    /// <summary>
    /// Swap that launches a swap between two matcheable tiles
    /// </summary>
    /// <param name="possibleMatch"></param>
    /// <returns></returns>
    bool LaunchMatchSwitch(PossibleMatch possibleMatch)
    {
        // Defino cuales son los tiles origen y destino
        AbstractTile originTile = null;

        originTile = possibleMatch.toMoveTile;
        
        // probando el collider
        if(testColliderOfTileToSwap && originTile != null)
        {
            TestTileCollider(originTile);
        }

        bool switchResult;
        // The board animation API takes a different direction enum, so the match direction is
        // converted first.
        TileMoveDirection trueDirectionToMoveTo = ConvertDirectionToMoveTileToTileMoveDirection(possibleMatch.directionToMove);
        switchResult = Match3Manager.Instance.boardAnimations.TryToMoveTile(originTile, trueDirectionToMoveTo);
        
        if (switchResult)
        {
            currentSwitchesSinceStableBoard++;
            currentTotalSwitches++;
        }

        return switchResult;
    }

    /// <summary>
    /// Gets the destination tile of the possible match
    /// </summary>
    /// <param name="possibleMatch"></param>
    /// <returns></returns>
    AbstractTile GetDestinationTile(PossibleMatch possibleMatch)
    {
        AbstractTile destinationTile = null;

        switch (possibleMatch.directionToMove)
        {
            case DirectionToMoveTile.Up:
                // Throws if the piece has no neighbour in that direction; the finder is assumed to
                // return only moves that have a destination.
                destinationTile = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Top.Tile;
                break;
            case DirectionToMoveTile.Right:
                destinationTile = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Right.Tile;
                break;
            case DirectionToMoveTile.Down:
                destinationTile = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Bottom.Tile;
                break;
            case DirectionToMoveTile.Left:
                destinationTile = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Left.Tile;
                break;
        }

        return destinationTile;
    }

    /// <summary>
    /// Converts the direction to move tile
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    TileMoveDirection ConvertDirectionToMoveTileToTileMoveDirection( DirectionToMoveTile dir )
    {
        switch (dir)
        {
            case DirectionToMoveTile.Up:
                return TileMoveDirection.Top;
            case DirectionToMoveTile.Right:
                return TileMoveDirection.Right;
            case DirectionToMoveTile.Down:
                return TileMoveDirection.Bottom;
            case DirectionToMoveTile.Left:
                return TileMoveDirection.Left;
            default:
                // Unknown values fall back to Top.
                return TileMoveDirection.Top;
        }
    }

    /// <summary>
    /// Test all tiles colliders in the scene calling TestTileCollider(AbstractTile tileToTest) for each one
    /// </summary>
    void TestAllTileColliders()
    {
        if (!Match3Manager.IsInstanceValid)
        {
            Debug.LogError("Failed test of all tiles colliders");
            return;
        }

        List<AbstractTile> tilesInBoard = Match3Manager.Instance.boardData.GetAllTilesInBoard();

        foreach (AbstractTile tileToTest in tilesInBoard)
        {
            if (tileToTest != null)
            {
                TestTileCollider(tileToTest);
            }
        }
    }

    /// <summary>
    /// Cast a ray backwards from a tile and check if it can find the original tile. If it can't the tile has an error in his collider, which could make it unselectable
    /// </summary>
    /// <param name="tile"></param>
    void TestTileCollider(AbstractTile tile)
    {
        // Starts 10 units in front of the tile on z, where the cameras sit, so the ray follows the
        // same path as a player's tap.
        Vector3 origin = new Vector3(tile.transform.position.x, tile.transform.position.y, tile.transform.position.z - 10); //las camaras se ponene a 10 de z
        Ray tileRay = new Ray(origin, Vector3.forward);
        RaycastHit tileRayCol;
        tileRayCol = new RaycastHit();

        Debug.DrawRay(origin, Vector3.forward * 500, Color.yellow, .5f);

        // With no hit, tileRayCol stays default and its collider is null, so the checks below find
        // nothing.
        if(!Physics.Raycast(tileRay, out tileRayCol, 500))
        {
            Debug.LogError("RayCast is not hitting tiles");
        }

        AbstractTile tileHit = null;
        if (tileRayCol.collider != null && tileRayCol.collider.gameObject != null)
        {
            tileHit = tileRayCol.collider.gameObject.GetComponent<AbstractTile>();
        }

        // Inmoviliza el test en caso de encontrar un tile equivocado
        if (tileHit != null && tileHit != tile)
        {
            // Excepcion para tiles no hijos de Trigger (eran los 2 tiles que originaron el trigger) 
            if (tile.isTrigger && !tile.isDestroying && !(tile as TriggerTile).isTriggerCombined 
                && tileHit.isTrigger && !tileHit.isDestroying && !(tileHit as TriggerTile).isTriggerCombined)
            {
                Debug.LogError("ERROR DE COLLIDER. El collider del trigger es inaccesible y deberia serlo. Tile objetivo: " + tile + ", tile encontrado: " + tileHit);
            }
            else if (!tile.isTrigger)
            {
                Debug.LogError("ERROR DE COLLIDER. El collider del tile es inaccesible y deberia serlo. Tile objetivo: " + tile + ", tile encontrado: " + tileHit);
            }
        }
    }

    /// <summary>
    /// Gets a valid neighbour for a tile
    /// </summary>
    /// <param name="srcTile"></param>
    /// <returns></returns>
    AbstractTile GetValidNeighbour(AbstractTile srcTile)
    {
        Match3BoardPiece piece = srcTile.BoardPiece as Match3BoardPiece;

        List<AbstractTile> validNeighbours = new List<AbstractTile>();

        // Uses the even indices 0, 2, 4 and 6 of neighbors; these are taken as the orthogonal
        // neighbours, leaving out the diagonals.
        for (int i = 0; i <= 6; i+= 2)
        {
            if (piece.neighbors[i] != null && piece.neighbors[i].Tile != null && piece.neighbors[i].Tile.CanBeMatched 
                && piece.neighbors[i].Tile.IsUserMoveable && piece.neighbors[i].Tile.canHaveColor && piece.neighbors[i].Tile.BoardPiece != null)
            {
                validNeighbours.Add(piece.neighbors[i].Tile);
            }
        }

        if (validNeighbours.Count > 0)
        {
            return validNeighbours[Random.Range(0, validNeighbours.Count)];
        }

        return null;
    }
}
