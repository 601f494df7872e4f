/*
 * Runs a turn-based battle on top of the match-3 board. After each player move it decides whether
 * the enemy acts, runs that action and any extra enemy moves, then hands the turn back.
 * InitComponent subscribes handlers to board, turn-director and animation events, and OnDestroy
 * removes them. A new move goes through the turn director's lock into NewMove, which starts
 * LogicChain; that coroutine calls TurnPassed, then CheckForEnemyActions (HasActionThisTurn,
 * ChangeTurnToEnemy), then ExecuteActions, and finally ChangeTurnToPlayer. Subclasses implement
 * DoAction and clear isActing through FinishAction or CancelAction, because the waits poll that
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.GameFlow;

public abstract class BattleController : AbstractBoardController
{
    #region events
    /// <summary>
    /// Raised by ChangeTurnToPlayer only when the turn really changed, but by ChangeTurnToEnemy
    /// every time it runs.
    /// </summary>
    public static event System.Action<TurnStates> OnTurnChanged;

    /// <summary>
    /// Raised from HandleOnTileCreated; the player's extra move is only flagged when this event has
    /// a subscriber, because the flag is set inside that null check.
    /// </summary>
    public static event System.Action OnPlayerGotExtraMove;
    public static event System.Action OnEnemyGotExtraMove;
    #endregion

    #region variables
    /// <summary>
    /// Added to turnsBeforeActing for the first action only: with a delay of 2 and one turn between
    /// actions, the first action comes after 3 passed turns and later ones come after every turn.
    /// </summary>
    [Tooltip("No hace su accion hasta que han pasado los turnos especificados")]
    public int initialTurnsDelay = 0;

    [Tooltip("Cada cuantos turnos hace su accion")]
    public int turnsBeforeActing = 1;

    [Tooltip("Permite turnos extra al crearse triggers por caida libre")]
    public bool canFreeFallCreationGiveExtraMoves = false;

    [Tooltip("Retraso del lanzamiento de la accion en segundos")]
    public float delayBeforeAction = 1;

    /// <summary>
    /// With a value of 2, LogicChain runs at most two extra enemy actions per turn, and
    /// HandleOnTileCreated grants no more once currentEnemyExtraMoves reaches 2; -1 removes the
    /// cap.
    /// </summary>
    [Space(5)]
    [Tooltip("Numero maximo de extra movimientos que puede tener el enemigo (-1 para maximo infinito) (Primer movimiento no incluido)")]
    public int maxEnemyExtraMoves = -1;

    //Equipo rojo o equipo azul
    [HideInInspector]
    public TurnStates turn = TurnStates.playerTurn;

    //Si el actor ha perdido el juego
    bool hasLost = false;

    //Si el jugador tiene turno extra
    bool playerHasExtraMove = false;
    //Si el enemigo tiene turno extra
    bool enemyHasExtraMove = false;
    //Numero de extra movimientos actuales del enemigo
    int currentEnemyExtraMoves = 0;

    /// <summary>
    /// Set once an extra move is granted, so several triggers from one move grant only one extra
    /// move; NewMove clears it when the next move is processed.
    /// </summary>
    bool isBlockingExtraMovesEventLaunch = false;

    /// <summary>
    /// Holds trigger tiles made by the color bomb destroy effect; HandleOnTileCreated removes each
    /// one when it sees that tile, so it is skipped once and not counted as an extra move.
    /// </summary>
    List<AbstractTile> tilesToIgnoreForExtraTurns;

    //Si se esta bloqueando el escenario de derrota por un extra turno para el jugador
    bool isLockingLose = false;
    //Si se esta realizando una animacion de swaping
    bool isSwaping = false;
    //Si esta bloqueando los inputs del jugador
    bool isBlockingInput = false;
    #endregion

    #region start variables
    /// <summary>
    /// True from StartAction until FinishAction or CancelAction. ExecuteActions and
    /// ExecuteExtraEnemyAction poll it every frame, so an action that never clears it leaves
    /// LogicChain waiting.
    /// </summary>
    [HideInInspector]
    public bool isActing = false;

    /// <summary>
    /// Counts passed turns since the last action; HasActionThisTurn resets it to zero whenever it
    /// returns true.
    /// </summary>
    protected int turnsCounter = 0;

    /// <summary>
    /// Set in InitComponent to the first BattleController on the active board, which may be this
    /// same component.
    /// </summary>
    protected BattleController battleController;

    bool hasPassedInitialTurnDelay = false;
    #endregion

    #region methods
    /// <summary>
    /// Resets all state so the player holds the turn with nothing pending; the ignore list is
    /// created here and must exist before any tile-created event arrives.
    /// </summary>
    protected virtual void Awake()
    {
        hasLost = false;

        playerHasExtraMove = false;
        enemyHasExtraMove = false;
        currentEnemyExtraMoves = 0;
        isBlockingExtraMovesEventLaunch = false;
        tilesToIgnoreForExtraTurns = new List<AbstractTile>();
        isLockingLose = false;
        isSwaping = false;
        isBlockingInput = false;

        turnsCounter = 0;
        isActing = false;
        hasPassedInitialTurnDelay = false;
    }

    /// <summary>
    /// Limpieza del componente, se desuscribe de los eventos de control del juego
    /// </summary>
    protected virtual void OnDestroy()
    {
        Match3Logic.OnWinGame -= HandleOnWinGame;

        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3TurnDirector.OnTileCreated -= HandleOnTileCreated;

        AbstractSWDestroyEffect_ColorBomb.OnTriggerCreatedByDestroyEffect -= HandleOnTriggerCreatedByDestroyEffect;

        BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
        BoardAnimations.OnUserTilesSwitchReturned -= HandleOnUserTilesSwitchReturned;
        BoardAnimations.OnUserPerformedNewMove -= HandleOnUserPerformedNewMove;

        // Clears the enemy-turn flag that ChangeTurnToEnemy set on the lose condition, so it does
        // not stay set after this component is gone.
        if (Match3Manager.IsInstanceValid && Match3Manager.Instance.LoseCondition != null && (Match3Manager.Instance.LoseCondition as LoseMoves).isEnemyTurn)
        {
            (Match3Manager.Instance.LoseCondition as LoseMoves).isEnemyTurn = false;
        }

        // Stops LogicChain together with any nested wait it started.
        StopAllCoroutines();
    }

    /// <summary>
    /// Comprueba su turno para ejecutar su accion
    /// </summary>
    public virtual void StartAction()
    {
        // isActing is set before DoAction, so an action that calls FinishAction synchronously
        // inside DoAction leaves it false.
        isActing = true;

        DoAction();
    }

    public virtual void FinishAction()
    {
        isActing = false;
    }

    public virtual void CancelAction()
    {
        isActing = false;
    }
    #endregion

    #region IComponent
    /// <summary>
    /// The subscriptions are made before the board check, so the handlers stay registered even when
    /// the check logs an error and returns.
    /// </summary>
    public override void InitComponent()
    {
        Match3TurnDirector.OnNewMove += HandleOnNewMove;
        Match3Logic.OnWinGame += HandleOnWinGame;
        Match3TurnDirector.OnTileCreated += HandleOnTileCreated;

        AbstractSWDestroyEffect_ColorBomb.OnTriggerCreatedByDestroyEffect += HandleOnTriggerCreatedByDestroyEffect;

        BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
        BoardAnimations.OnUserTilesSwitchReturned += HandleOnUserTilesSwitchReturned;
        BoardAnimations.OnUserPerformedNewMove += HandleOnUserPerformedNewMove;

        if (Match3Manager.IsInstanceValid == false || Match3Manager.Instance.ActiveBoard == null)
        {
            Debug.LogError("Couldn't init AbstractBattleActor correctly");
            return;
        }
        foreach (AbstractBoardController comp in Match3Manager.Instance.ActiveBoard.abstractBoardControllers)
        {
            if (comp is BattleController)
            {
                battleController = comp as BattleController;
                break;
            }
        }
    }
    #endregion

    #region handlers
    void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        // NewMove runs under a Basic lock from the turn director and releases it with
        // UnlockMoveTurn at its end.
        Match3Manager.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate { NewMove(arg1, arg2); });
    }

    /// <summary>
    /// Looks at the count as it will be after this move: with 1 remaining, this move is the last
    /// one and hasLost is set. A later count above 1 clears hasLost again.
    /// </summary>
    void NewMove(AbstractTile arg1, AbstractTile arg2)
    {
        //Si ha perdido
        if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves - 1 == 0)
        {
            hasLost = true;
        }
        else if (hasLost && (Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves - 1 > 0)
        {
            hasLost = false;
        }

        //Si ha acabado el turno del jugador
        if (turn == TurnStates.playerTurn)
        {
            //Realiza la accion de cada actor en la cadena logica neceserria
            StartCoroutine(LogicChain());
        }

        // Lets triggers created by this new move grant an extra move again.
        isBlockingExtraMovesEventLaunch = false;

        Match3Manager.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
    }

    /// <summary>
    /// Non-trigger tiles and plusShape triggers never grant an extra move; they only leave the
    /// ignore list if they are in it.
    /// </summary>
    void HandleOnTileCreated(AbstractTile tile)
    {
        if (tile.isTrigger == false || tile.tileType == TileType.plusShape)
        {
            if (tilesToIgnoreForExtraTurns.Contains(tile))
            {
                tilesToIgnoreForExtraTurns.Remove(tile);
            }
            return;
        }

        // Skips triggers from destroy effects, and also triggers the player did not create unless
        // canFreeFallCreationGiveExtraMoves is set.
        if (tilesToIgnoreForExtraTurns.Contains(tile) || (canFreeFallCreationGiveExtraMoves == false && tile.isCreatedByPlayer == false))
        {
            if (tilesToIgnoreForExtraTurns.Contains(tile))
            {
                tilesToIgnoreForExtraTurns.Remove(tile);
            }
            return;
        }

        if (turn == TurnStates.playerTurn)
        {
            if (isBlockingExtraMovesEventLaunch == false && OnPlayerGotExtraMove != null)
            {
                Debug.Log("+1 TURNO PARA EL JUGADOR", Color.cyan);

                playerHasExtraMove = true;
                OnPlayerGotExtraMove.Invoke();

                isBlockingExtraMovesEventLaunch = true;

                // With no moves left, input was blocked by the last move; enabling it here lets
                // the player use the extra move.
                if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves == 0)
                {
                    Match3Manager.Instance.tileSwitchInput.EnableInput(this);
                }
            }
        }
        else if (turn == TurnStates.enemyTurn && isBlockingExtraMovesEventLaunch == false)
        {
            // Grants an enemy extra move only below the cap: with a cap of 1 and one extra already
            // run, a new trigger is ignored.
            if (maxEnemyExtraMoves == -1 || currentEnemyExtraMoves < maxEnemyExtraMoves)
            {
                if (OnEnemyGotExtraMove != null)
                {
                    Debug.Log("+1 TURNO PARA EL ENEMIGO", Color.red);

                    enemyHasExtraMove = true;
                    OnEnemyGotExtraMove.Invoke();

                    isBlockingExtraMovesEventLaunch = true;
                }
            }
        }
    }

    /// <summary>
    /// On a win during the enemy turn, the turn returns to the player and NewMove is no longer
    /// reached. The running action and all coroutines are stopped in every case.
    /// </summary>
    void HandleOnWinGame()
    {
        if (turn == TurnStates.enemyTurn)
        {
            ChangeTurnToPlayer();
            Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        }
        CancelAllActions();
    }

    /// <summary>
    /// Marks the tile so that its creation event is not counted as an extra move.
    /// </summary>
    void HandleOnTriggerCreatedByDestroyEffect(TriggerTile tile)
    {
        tilesToIgnoreForExtraTurns.Add(tile);
    }

    /// <summary>
    /// Input and power-ups are blocked from the start of a swap; the flag keeps the block from
    /// being applied twice.
    /// </summary>
    void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
    {
        if (isBlockingInput == false)
        {
            Match3Manager.Instance.tileSwitchInput.DisableInput(this);
            SWGame.Instance.UI.DeactivateAllPowerUps();
            isBlockingInput = true;
        }
        isSwaping = true;
    }

    /// <summary>
    /// A swap that returned without a match undoes the block. After a real move, the block stays
    /// until LogicChain or a turn change releases it.
    /// </summary>
    void HandleOnUserTilesSwitchReturned(AbstractTile arg1, AbstractTile arg2)
    {
        if (isSwaping)
        {
            if (isBlockingInput)
            {
                Match3Manager.Instance.tileSwitchInput.EnableInput(this);
                SWGame.Instance.UI.ActivateAllPowerUps();
                isBlockingInput = false;
            }
            isSwaping = false;
        }
    }

    /// <summary>
    /// Clears the swap flag after a real move, so a later return event cannot reopen input while
    /// the turn is resolving.
    /// </summary>
    void HandleOnUserPerformedNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        if (isSwaping)
        {
            isSwaping = false;
        }
    }
    #endregion

    #region logic
    /// <summary>
    /// Runs once per player move. Without an extra move it locks the lose condition once, so
    /// running out of moves is held off while the enemy resolves; ChangeTurnToPlayer releases that
    /// lock.
    /// </summary>
    IEnumerator LogicChain()
    {
        if (playerHasExtraMove == false)
        {
            if (isLockingLose == false)
            {
                (Match3Manager.Instance.LoseCondition as LoseMoves).Lock(this);
                isLockingLose = true;
            }
        }

        if (playerHasExtraMove == false)
        {
            if (hasLost == false || isLockingLose)
            {
                SWGame.Instance.UI.DisablePowerUpsInput(this);
            }
        }

        // Waits for the board to settle unless both sides have an extra move pending.
        while (Match3Manager.Instance.logic.IsBoardStable == false && (playerHasExtraMove == false || enemyHasExtraMove == false))
        {
            yield return null;
        }
        
        // A normal end of turn: counts a passed turn, lets the enemy act if its action is due,
        // then runs the enemy's extra moves.
        if (playerHasExtraMove == false && (hasLost == false || isLockingLose))
        {
            ActorTurnPasser();

            yield return StartCoroutine(CheckForEnemyActions());

            if (turn == TurnStates.enemyTurn)
            {
                yield return StartCoroutine(ExecuteActions());
            }

            // The flag is cleared before each extra action, so a trigger made by that action can
            // set it again. With a cap of 2 this gives at most two extra actions; a flag left over
            // is dropped below and the counter resets.
            while (enemyHasExtraMove && (maxEnemyExtraMoves == -1 || currentEnemyExtraMoves < maxEnemyExtraMoves))
            {
                enemyHasExtraMove = false;

                yield return StartCoroutine(ExecuteExtraEnemyAction());
            }

            if (enemyHasExtraMove && currentEnemyExtraMoves >= maxEnemyExtraMoves)
            {
                enemyHasExtraMove = false;
            }
            currentEnemyExtraMoves = 0;

            // The board must read as stable on two checks 0.1 seconds apart before the turn goes
            // back, so cascades from the enemy action finish first.
            if (turn == TurnStates.enemyTurn)
            {
                while (true)
                {
                    yield return null;

                    if (Match3Manager.Instance.logic.IsBoardStable)
                    {
                        yield return new WaitForSeconds(0.1f);

                        if (Match3Manager.Instance.logic.IsBoardStable)
                        {
                            break;
                        }
                    }
                }
            }
            // Without an enemy action this turn the player keeps it, and what the move blocked is
            // released here too.
            ChangeTurnToPlayer();
        }
        else
        {
            // On an extra move the player keeps the turn: input and power-ups reopen and the flag
            // is used up, and the turn counter does not advance.
            if (isBlockingInput)
            {
                Match3Manager.Instance.tileSwitchInput.EnableInput(this);
                SWGame.Instance.UI.ActivateAllPowerUps();
                isBlockingInput = false;
            }

            //Cuando se pueda hacer otro movimiento de power up,lo activo
            SWGame.Instance.UI.EnablePowerUpsInput(this);

            playerHasExtraMove = false;
        }
    }
    #endregion

    #region actions
    /// <summary>
    /// Comprueba si cada actor tiene acciones que realizar
    /// </summary>
    IEnumerator CheckForEnemyActions()
    {
        // Waits one frame first. If the action is due, hints stop, the board must read as stable
        // twice 0.1 seconds apart, and then the turn passes to the enemy; otherwise the player
        // keeps it.
        bool hasActions = false;

        yield return null;

        if (HasActionThisTurn())
        {
            hasActions = true;
        }

        if (hasActions)
        {
            Match3Manager.Instance.hintsController.StopHintTiles(this, true);

            while (true)
            {
                yield return null;

                if (Match3Manager.Instance.logic.IsBoardStable)
                {
                    yield return new WaitForSeconds(0.1f);

                    if (Match3Manager.Instance.logic.IsBoardStable)
                    {
                        break;
                    }
                }
            }

            ChangeTurnToEnemy();
        }
    }

    /// <summary>
    /// Ejecuta todas las acciones de los actores
    /// </summary>
    IEnumerator ExecuteActions()
    {
        StartAction();

        while (isActing)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The extra move is counted before acting, so the cap checks in LogicChain and
    /// HandleOnTileCreated see it; the coroutine then waits for the action and for the board to
    /// settle.
    /// </summary>
    IEnumerator ExecuteExtraEnemyAction()
    {
        StartAction();
        currentEnemyExtraMoves++;

        while (isActing)
        {
            yield return null;
        }

        while (Match3Manager.Instance.logic.IsBoardStable == false)
        {
            yield return null;
        }
    }
    #endregion

    #region turns
    void ActorTurnPasser()
    {
        TurnPassed();
    }

    /// <summary>
    /// Clears isActing through CancelAction, then stops LogicChain and its nested waits.
    /// </summary>
    void CancelAllActions()
    {
        CancelAction();
        StopAllCoroutines();
    }

    void ChangeTurnToPlayer()
    {

        Debug.Log("TURNO DEL JUGADOR", Color.cyan);

        // Read before the assignment so that OnTurnChanged fires only on a real change.
        bool turnChanged = turn != TurnStates.playerTurn;
        turn = TurnStates.playerTurn;

        if (Match3Manager.Instance.tileSwitchInput != null && isBlockingInput)
        {
            Match3Manager.Instance.tileSwitchInput.EnableInput(this);
            SWGame.Instance.UI.ActivateAllPowerUps();
            isBlockingInput = false;
        }

        if (Match3Manager.Instance.hintsController != null)
        {
            Match3Manager.Instance.hintsController.ShowHint(this, true);
        }

        (Match3Manager.Instance.LoseCondition as LoseMoves).isEnemyTurn = false;

        // Releases the lock taken in LogicChain, so the lose condition can again act on the move
        // count.
        if (isLockingLose)
        {
            (Match3Manager.Instance.LoseCondition as LoseMoves).Unlock(this);
            isLockingLose = false;
        }

        // Drops any enemy extra move that is still pending.
        enemyHasExtraMove = false;

        SWGame.Instance.UI.EnablePowerUpsInput(this);
        if (turnChanged && OnTurnChanged != null)
        {
            OnTurnChanged.Invoke(turn);
        }
    }

    void ChangeTurnToEnemy()
    {

        Debug.Log("TURNO DEL ENEMIGO", Color.red);

        turn = TurnStates.enemyTurn;

        (Match3Manager.Instance.LoseCondition as LoseMoves).isEnemyTurn = true;

        // Clears the player's grant so it does not carry into the next LogicChain.
        playerHasExtraMove = false;

        if (Match3Manager.Instance.tileSwitchInput != null)
        {
            if (isBlockingInput == false)
            {
                Match3Manager.Instance.tileSwitchInput.DisableInput(this);
                SWGame.Instance.UI.DeactivateAllPowerUps();

                isBlockingInput = true;
            }
        }

        if (OnTurnChanged != null)
        {
            OnTurnChanged.Invoke(turn);
        }
    }

    public enum TurnStates
    {
        playerTurn,
        enemyTurn,
        none
    }
    #endregion

    /// <summary>
    /// Pasa un turno y cambia el estado
    /// </summary>
    public void TurnPassed()
    {
        turnsCounter++;
    }
    /// <summary>
    /// Comprueba si en este turno tiene que realizar su accion
    /// </summary>
    public bool HasActionThisTurn()
    {
        // Has a side effect: returning true resets the counter, so it is called once per turn.
        // With turnsBeforeActing 2 and initialTurnsDelay 1, the first true comes at counter 3
        // through the second branch, and after that every 2 turns.
        if (turnsCounter >= turnsBeforeActing && hasPassedInitialTurnDelay)
        {
            turnsCounter = 0;
            return true;
        }
        else if (turnsCounter >= (turnsBeforeActing + initialTurnsDelay) && hasPassedInitialTurnDelay == false)
        {
            turnsCounter = 0;
            hasPassedInitialTurnDelay = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Implementations must end by calling FinishAction or CancelAction, or the waits on isActing
    /// never end.
    /// </summary>
    public abstract void DoAction();
}
