/*
 * Waits for a board event, either game start or a new move, to happen a set number of times, then
 * raises the finish event. Meanwhile a UI counter above the character shows how many events
 * remain. InitComponent subscribes to the event chosen in the data and to UI initialization. Once
 * the UI is ready, a counter is created from a Resources prefab and attached to the character's UI
 * transform as soon as that transform exists. Each counted event updates the counter, and on
 * reaching the target the count resets so the action can finish again later, while OnEnter and
 * OnExit show and hide the counter.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.UI;

public class WaitForBoardEventAction : AbstractAction, IUICounterOwner
{
    #region DataClass
    [System.Serializable]
    public class WaitForBoardEventActionData : AbstractAction.AbstractActionData
    {
        public BoardEvents eventType = BoardEvents.None;
        /// <summary>
        /// Events needed before finishing. A missing key deserializes as 0, which finishes on the
        /// first event.
        /// </summary>
        public int number = 1;
        /// <summary>
        /// Resources path of the counter prefab. An empty value falls back to defaultUI.
        /// </summary>
        public string uiPrefab = "UICounter";
        public string defaultUI = "UICounter";

        public WaitForBoardEventActionData(WaitForBoardEventAction.WaitForBoardEventActionData other) : base(other)
        {
            this.eventType = other.eventType;
            this.number = other.number;
            this.uiPrefab = other.uiPrefab;
        }
        public WaitForBoardEventActionData()
        {
            this.eventType = BoardEvents.None;
            this.number = 1;
            this.uiPrefab = defaultUI;
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictionary = base.Serialize();
            dictionary.Add("eventType", (int)this.eventType);
            dictionary.Add("number", this.number);
            dictionary.Add("uiPrefab", this.uiPrefab);
            return dictionary;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)jsonData;
            this.eventType = (BoardEvents)StarWarsUtils.TryGetValue<int>(dictionary, "eventType", 0);
            this.number = StarWarsUtils.TryGetValue<int>(dictionary, "number", 0);
            this.uiPrefab = StarWarsUtils.TryGetValue<string>(dictionary, "uiPrefab", defaultUI);
        }
    }
    #endregion

    #region Vars
    protected WaitForBoardEventActionData Data { get { return (WaitForBoardEventActionData)this.data; } }
    public WaitForBoardEventActionData editorData = new WaitForBoardEventActionData();
    private UICounter uiCounter;
    /// <summary>
    /// Makes OnEnter skip showing the counter on the first entry; from the second entry on, the
    /// counter is shown.
    /// </summary>
    private bool firstExecute = true;
    /// <summary>
    /// Events counted so far in this round; reset to 0 when the target is reached.
    /// </summary>
    private int localIterations = 0;
    #endregion

    #region LifeCicle
    public override void InitComponent()
    {
        base.InitComponent();
        // Which events are subscribed depends on Data.eventType, so InitData must have run first.
        // DestroyComponent reads the same value to remove the same handler. Other event types
        // subscribe nothing, so ManageEvent never runs for them.
        GameUiController.OnSWUiInitialized += OnSWUiInitialized; ;

        switch (Data.eventType)
        {
            case AbstractActionData.BoardEvents.OnGameStarted:
                Match3Logic.OnStartGame += Match3Logic_OnStartGame;
                break;
            case AbstractActionData.BoardEvents.OnNewMove:
                Match3TurnDirector.OnNewMove += Match3TurnDirector_OnNewMove;
                break;
            default:
                break;
        }
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
        GameUiController.OnSWUiInitialized -= OnSWUiInitialized;

        switch (Data.eventType)
        {
            case AbstractActionData.BoardEvents.OnGameStarted:
                Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
                break;
            case AbstractActionData.BoardEvents.OnNewMove:
                Match3TurnDirector.OnNewMove -= Match3TurnDirector_OnNewMove;
                break;
            default:
                break;
        }
    }
    #endregion
    #region PublicAPI
    public void SetCurrentTurns(int turns)
    {
        // Turns left are converted into events counted. With number 5 and 2 turns left, 3 events
        // are counted and the counter shows "2". More turns than number clamps the count to 0,
        // which shows "5".
        this.localIterations = Mathf.Clamp(Data.number - turns, 0, Data.number);
        UpdateUICounter();
    }

    public override void InitData()
    {
        this.data = new WaitForBoardEventActionData(editorData);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        if (!firstExecute)
        {
            this.uiCounter.SetVisible(true);
            BlockUI(false);
        }
        firstExecute = false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnExit()
    {
        base.OnExit();
        BlockUI(true);
    }

    public UICounter GetUICounter()
    {
        return this.uiCounter;
    }

    private void ManageEvent(AbstractActionData.BoardEvents eventType)
    {
        // Events that arrive while the action cannot execute are only logged, not counted.
        if (CanExecute)
        {
            localIterations++;
            // With number 3, the first two events show "2" and then "1". The third resets the
            // count and raises finish.
            if (Data.number <= localIterations)
            {
                localIterations = 0;
                // Passes a fixed current value of 3, so the counter shows number minus 3 here
                // rather than the reset count.
                UpdateUICounter(3, Data.number);
                RaiseOnFinishAction();
            }
            else
            {
                UpdateUICounter();
            }
        }
        else
        {
            Debug.Log("NEW MOVE WITHOUT CAN EXECUTE (NOT PLAYING IN THIS MOMENT)");
        }
    }
    private void Match3Logic_OnStartGame(int obj)
    {
        ManageEvent(AbstractActionData.BoardEvents.OnGameStarted);
    }

    private void Match3TurnDirector_OnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        ManageEvent(AbstractActionData.BoardEvents.OnNewMove);
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {this.GetType().Name, Data.Serialize()}
        };
    }
    

    public override void Deserialize(object jsonData)
    {
        editorData = new WaitForBoardEventActionData();
        editorData.Deserialize(jsonData);
    }
    #endregion
    #region PrivateMetods
    private void OnSWUiInitialized()
    {
        CreateUIPanel();
    }

    private void CreateUIPanel()
    {
        string uiPrefab = string.IsNullOrEmpty(Data.uiPrefab) ? Data.defaultUI : Data.uiPrefab;
        UICounter BP_uiCounter = Resources.Load<UICounter>(uiPrefab);
        uiCounter = SWGame.Instance.UI.CreateNewUICounter(BP_uiCounter);
        // Following has to wait for the character's UI transform, which may only appear later.
        StartCoroutine(SetTransformToFollowCoroutine());
        uiCounter.SetImage(null);
        // The counter is created hidden; OnEnter fades it in from the second entry onward.
        uiCounter.FadeOut();
        UpdateUICounter();
    }

    private IEnumerator SetTransformToFollowCoroutine()
    {
        while (Character.Animator.UITransform == null)
        {
            // Polls every 0.1 seconds until the transform exists.
            yield return new WaitForSeconds(0.1f);
        }
       this.uiCounter.SetTransformToFollow(Character.Animator.UITransform);
    }

    private void UpdateUICounter()
    {
        UpdateUICounter(localIterations, Data.number);
    }

    private void UpdateUICounter(int current, int number)
    {
        // Shows the remaining events, number minus current.
        this.uiCounter.SetText(string.Format("{0}", number - current));
    }

    /// <summary>
    /// True blocks the counter and fades it out; false unblocks it and fades it in. Nothing happens
    /// before the counter has been created.
    /// </summary>
    private void BlockUI(bool val)
    {
        if (uiCounter != null)
        {
            this.uiCounter.Block(val);
            if (val)
            {
                uiCounter.FadeOut();
            }
            else
            {
                uiCounter.FadeIn();
            }
            UpdateUICounter();
        }
    }
    #endregion
}
