/*
 * Forwards static game events to UnityEvents that designers wire in the Inspector. The forwarded
 * events cover level loaded, win, board state changes, score, goals, tile and blocker events, turn
 * changes, shuffles and extra moves. Awake starts a coroutine that waits until the game, the
 * active board and its win conditions exist. It then subscribes only to the static events whose
 * UnityEvent has persistent listeners. Each static event lands in a small handler that invokes the
 * matching UnityEvent with the same arguments. OnDestroy, and optionally a win, remove every
 * handler again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ElmeNex;
public class EventBoardListener : MonoBehaviour
{
    /// <summary>
    /// Set once in InitComponent: true when the matching UnityEvent had at least one
    /// Inspector-assigned listener, which decides whether the static event is subscribed at all.
    /// </summary>
    private bool checkOnLevelLoaded;
    private bool checkOnWinGame;
    private bool checkOnStableBoard;
    private bool checkOnEndBoard;
    private bool checkOnHideBoard;
    private bool checkOnShowBoard;
    private bool checkOnScoreUpdated;
    private bool checkOnGoalCompleted;
    private bool checkOnSpecificTileReachedUI;
    private bool checkOnHasBlockerRegenerated;
    private bool checkOnAnyTileDestroyed;
    private bool checkOnTurnChanged;
    private bool checkOnBoardShuffleRequired;
    private bool checkOnGotExtraMove;
    
    /// <summary>
    /// When true, the win handler unsubscribes from every static event right after raising
    /// OnWinGame, so nothing more is forwarded for the rest of this object's life.
    /// </summary>
    public bool desubscribeAllOnWin = false;
    
    public UnityEvent OnLevelLoaded;
    public UnityEvent OnWinGame;
    public UnityEvent OnStableBoard;
    public UnityEvent OnEndBoard;
    public OnHideBoardEvent OnHideBoard;
    public OnShowBoardEvent OnShowBoard;
    public UnityEvent OnScoreUpdated;
    public OnGoalCompletedEvent OnGoalCompleted;
    public OnAnyTileDestroyedEvent OnAnyTileDestroyed;
    public SendSpecificTileToUIEvent OnSpecificTileReachedUI;
    public OnHasBlockerRegeneratedEvent OnHasBlockerRegenerated;
    public OnTurnChangedEvent OnTurnChanged;
    public UnityEvent OnBoardShuffleRequired;
    public OnGotExtraMoveEvent OnGotExtraMove;

    /// <summary>
    /// These serializable subclasses give the generic UnityEvents a concrete type so Unity can show
    /// and store their listeners in the Inspector.
    /// </summary>
    [Serializable]
    public class OnHideBoardEvent : UnityEvent<float, float>
    {
    }

    [Serializable]
    public class OnShowBoardEvent : UnityEvent<float, float>
    {
    }

    [Serializable]
    public class SendSpecificTileToUIEvent : UnityEvent<SendSpecificTileToUI, AbstractTile>
    {
    }

    [Serializable]
    public class OnGoalCompletedEvent : UnityEvent<GoalFrame>
    {
    }

    [Serializable]
    public class OnHasBlockerRegeneratedEvent : UnityEvent<BlockerTile>
    {
    }

    [Serializable]
    public class OnAnyTileDestroyedEvent : UnityEvent<AbstractTile>
    {
    }

    [Serializable]
    public class OnTurnChangedEvent : UnityEvent<BattleController.TurnStates>
    {
    }

    [Serializable]
    public class OnGotExtraMoveEvent : UnityEvent<BattleController.TurnStates>
    {
    }

    /// <summary>
    /// Empty body, so the calls to it in the handlers produce no output.
    /// </summary>
    private void DebugLog(string message)
    {
    }

    public void AchoTioTest()
    {
        Debug.Log("ACHOOOO TIOOOOOOOO");
    }

    private void Awake()
    {
        // Subscription is deferred to a coroutine because the managers it checks may not be ready
        // during Awake.
        StartCoroutine(InitComponent());
    }

    /// <summary>
    /// Polls once per frame; if the game never finishes loading or no active board or win
    /// conditions appear, the loop never exits and nothing is subscribed. If the object is
    /// destroyed first, the coroutine stops with it and OnDestroy still runs.
    /// </summary>
    public IEnumerator InitComponent()
    {
        while (!Singleton<DordaTo>.Instance.sceneManager.IsGameLoaded
               || Singleton<Match3Manager>.Instance.ActiveBoard == null
               || Singleton<Match3Manager>.Instance.WinConditions == null)
        {
            yield return null;
        }

        // GetPersistentEventCount counts only listeners serialized in the Inspector, not ones
        // added at runtime with AddListener, so a UnityEvent filled only from code gets no
        // subscription. Example: two score listeners set in the Inspector give 2 > 0, so
        // ScoreSystem.OnScoreUpdated is subscribed; zero leaves it alone.
        checkOnLevelLoaded = OnLevelLoaded.GetPersistentEventCount() > 0;
        checkOnWinGame = OnWinGame.GetPersistentEventCount() > 0;
        checkOnStableBoard = OnStableBoard.GetPersistentEventCount() > 0;
        checkOnEndBoard = OnEndBoard.GetPersistentEventCount() > 0;
        checkOnHideBoard = OnHideBoard.GetPersistentEventCount() > 0;
        checkOnShowBoard = OnShowBoard.GetPersistentEventCount() > 0;
        checkOnScoreUpdated = OnScoreUpdated.GetPersistentEventCount() > 0;
        checkOnGoalCompleted = OnGoalCompleted.GetPersistentEventCount() > 0;
        checkOnSpecificTileReachedUI = OnSpecificTileReachedUI.GetPersistentEventCount() > 0;
        checkOnHasBlockerRegenerated = OnHasBlockerRegenerated.GetPersistentEventCount() > 0;
        checkOnAnyTileDestroyed = OnAnyTileDestroyed.GetPersistentEventCount() > 0;
        checkOnTurnChanged = OnTurnChanged.GetPersistentEventCount() > 0;
        checkOnBoardShuffleRequired = OnBoardShuffleRequired.GetPersistentEventCount() > 0;
        checkOnGotExtraMove = OnGotExtraMove.GetPersistentEventCount() > 0;


        // The engine is checked first so that a listener which starts after the level was already
        // loaded still fires its event; in that case it fires immediately and does not subscribe.
        if (checkOnLevelLoaded)
        {
            // The level may already have been loaded
            if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.isMatch3EngineInitialized)
            {
                HandleOnLevelLoaded();
            }
            else
            {
                Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
            }
        }

        if (checkOnWinGame)
        {
            Match3Logic.OnWinGame += HandleOnWinGame;
        }

        if (checkOnStableBoard)
        {
            Match3Logic.OnStableBoard += HandleOnStableBoard;
        }

        if (checkOnHideBoard)
        {
            Match3Logic.OnHideBoard += HandleOnHideBoard;
        }

        if (checkOnShowBoard)
        {
            Match3Logic.OnShowBoard += HandleOnShowBoard;
        }

        if (checkOnEndBoard)
        {
            Match3Logic.OnEndBoard += HandleOnEndBoard;
        }

        if (checkOnScoreUpdated)
        {
            ScoreSystem.OnScoreUpdated += ScoreSystem_OnScoreUpdated;
        }

        if (checkOnSpecificTileReachedUI)
        {
            SendSpecificTileToUI.OnSpecificTileReachedUI += SendSpecificTileToUI_OnSpecificTileReachedUI;
        }

        if (checkOnHasBlockerRegenerated)
        {
            BlockerTile.OnHasBlockerRegenerated += HandleOnHasBlockerRegenerated;
        }

        if (checkOnGoalCompleted)
        {
            GoalFrame.OnGoalCompleted += GoalFrame_OnGoalCompleted;
        }

        if (checkOnAnyTileDestroyed)
        {
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        }

        if (checkOnTurnChanged)
        {
            BattleController.OnTurnChanged += HandleOnTurnChanged;
        }
        
        if(checkOnBoardShuffleRequired)
        {
            BoardShuffleController.OnBoardShuffleRequired += HandleOnBoardShuffleRequired;
        }

        // A single flag covers both sides: player and enemy extra moves feed the same
        // OnGotExtraMove event, told apart by the TurnStates argument.
        if (checkOnGotExtraMove)
        {
            BattleController.OnPlayerGotExtraMove += HandleOnPlayerGotExtraMove;
            BattleController.OnEnemyGotExtraMove += HandleOnEnemyGotExtraMove;
        }
    }

    private void OnDestroy()
    {
        DesubscribeAll();
    }
    
    /// <summary>
    /// Removes every handler without consulting the check flags, so it also runs over handlers that
    /// were never added; it is called from OnDestroy and, when enabled, after a win.
    /// </summary>
    private void DesubscribeAll()
    {
        Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
        Match3Logic.OnWinGame -= HandleOnWinGame;
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
        Match3Logic.OnEndBoard -= HandleOnEndBoard;
        Match3Logic.OnHideBoard -= HandleOnHideBoard;
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
        BlockerTile.OnHasBlockerRegenerated -= HandleOnHasBlockerRegenerated;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        GoalFrame.OnGoalCompleted -= GoalFrame_OnGoalCompleted;
        ScoreSystem.OnScoreUpdated -= ScoreSystem_OnScoreUpdated;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= SendSpecificTileToUI_OnSpecificTileReachedUI;
        BattleController.OnTurnChanged -= HandleOnTurnChanged;
        BoardShuffleController.OnBoardShuffleRequired -= HandleOnBoardShuffleRequired;
        BattleController.OnPlayerGotExtraMove -= HandleOnPlayerGotExtraMove;
        BattleController.OnEnemyGotExtraMove -= HandleOnEnemyGotExtraMove;

    }
    
    /// <summary>
    /// Public, so it can also be called directly, which InitComponent does when the level is
    /// already loaded.
    /// </summary>
    public void HandleOnLevelLoaded()
    {
        DebugLog("HandleOnLevelLoaded");
        OnLevelLoaded.Invoke();
    }

    /// <summary>
    /// Listeners run before the optional unsubscribe, so they still see this win.
    /// </summary>
    public void HandleOnWinGame()
    {
        DebugLog("HandleOnWinGame");
        OnWinGame.Invoke();
        
        if (desubscribeAllOnWin)
        {
            DesubscribeAll();
        }
    }

    public void HandleOnStableBoard()
    {
        DebugLog("HandleOnStableBoard");
        OnStableBoard.Invoke();
    }

    /// <summary>
    /// Passes the delay and duration values through unchanged.
    /// </summary>
    public void HandleOnHideBoard(float delayedTime, float durationTime)
    {
        DebugLog("HandleOnHideBoard");
        OnHideBoard.Invoke(delayedTime, durationTime);
    }

    public void HandleOnShowBoard(float delayedTime, float durationTime)
    {
        DebugLog("HandleOnShowBoard");
        OnShowBoard.Invoke(delayedTime, durationTime);
    }

    public void HandleOnEndBoard()
    {
        DebugLog("HandleOnEndBoard");
        OnEndBoard.Invoke();
    }

    public void ScoreSystem_OnScoreUpdated()
    {
        DebugLog("ScoreSystem_OnScoreUpdated");
        OnScoreUpdated.Invoke();
    }

    public void GoalFrame_OnGoalCompleted(GoalFrame goalframe)
    {
        DebugLog("GoalFrame_OnGoalCompleted");
        OnGoalCompleted.Invoke(goalframe);
    }

    public void HandleOnHasBlockerRegenerated(BlockerTile blocker)
    {
        DebugLog("HandleOnHasBlockerRegenerated");
        OnHasBlockerRegenerated.Invoke(blocker);
    }

    // OnSpecificTileReachedUI has two params
    public void SendSpecificTileToUI_OnSpecificTileReachedUI(SendSpecificTileToUI arg1, AbstractTile arg2)
    {
        DebugLog("SendSpecificTileToUI_OnSpecificTileReachedUI");
        OnSpecificTileReachedUI.Invoke(arg1, arg2);
    }

    public void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        DebugLog("HandleOnAnyTileDestroyed");
        OnAnyTileDestroyed.Invoke(tile);
    }

    public void HandleOnTurnChanged(BattleController.TurnStates state)
    {
        DebugLog("HandleOnTurnChanged");
        OnTurnChanged.Invoke(state);
    }
    
    public void HandleOnBoardShuffleRequired()
    {
        DebugLog("OnBoardShuffleRequired");
        OnBoardShuffleRequired.Invoke();
    }

    /// <summary>
    /// The extra-move handlers fire only OnGotExtraMove, with the side that earned the move as the
    /// argument.
    /// </summary>
    protected void HandleOnPlayerGotExtraMove()
    {
        OnGotExtraMove.Invoke(BattleController.TurnStates.playerTurn);
    }

    protected void HandleOnEnemyGotExtraMove()
    {
        OnGotExtraMove.Invoke(BattleController.TurnStates.enemyTurn);
    }
}
