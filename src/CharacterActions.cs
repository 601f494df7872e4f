/*
 * Drives a character's top-level list of actions in an endless cycle, stepping through them like
 * ActionsGroup but wrapping back to the first action instead of finishing. InitController prepares
 * every action and waits for the level-loaded event; a coroutine then waits for the character's
 * renderer before NextAction starts the first action. From then on, each action's OnFinishAction
 * calls HandleOnFinishAction, which picks the next one. LogicData is a shared key/value store that
 * gates actions through their executeOnKey, and Update drives the current action until a win or
 * lose event ends the game and the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterActions : CharacterController
{
    public List<AbstractAction> actions;

    public string CharacterName
    {
        get { return MyCharacter != null ? MyCharacter.characterName : string.Empty; }
    }

    public AbstractAction CurrentAction
    {
        get { return actions != null && actions.Count > 0 && currentActionIndex >= 0 && currentActionIndex < actions.Count ? actions[currentActionIndex] : null; }
    }

    public Dictionary<string, object> LogicData;
    private Dictionary<string, List<AbstractAction>> cachedActions = new Dictionary<string, List<AbstractAction>>();

    public bool isChangeStateLock;

    /// <summary>
    /// Holds -1 before the first step; NextAction increments before reading.
    /// </summary>
    protected int currentActionIndex = -1;
    protected int executedLoops;
    private int skippedActions;

    private bool initAndReady;
    private bool gameEnded;

    public override void InitController(Character _character)
    {
        base.InitController(_character);

        Match3Logic.OnWinGame += this.Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame += this.Match3Logic_OnEndGame;

        // LogicData exists only from here on, and the key checks in NextAction read it.
        this.LogicData = new Dictionary<string, object>();

        foreach (AbstractAction action in actions)
        {
            action.InitComponent();
        }

        Match3Logic.OnLevelLoaded += Match3Logic_OnLevelLoaded;
    }

    void Match3Logic_OnLevelLoaded ()
    {
        // Unsubscribes itself so the sequence is started only once.
        Match3Logic.OnLevelLoaded -= Match3Logic_OnLevelLoaded;

        initAndReady = true;

        StartCoroutine(this.NextActionWhenRendererIsReady());
    }

    IEnumerator NextActionWhenRendererIsReady ()
    {
        // Polls each frame until the animator reports its renderer ready, so the first action
        // never enters before that.
        while (MyCharacter.Animator.wasRendererInitializated == false)
        {
            yield return null;
        }
       
        this.NextAction();
    }

    public override void DestroyController()
    {
        Match3Logic.OnWinGame -= this.Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame -= this.Match3Logic_OnEndGame;

        foreach (AbstractAction action in actions)
        {
            action.DestroyComponent();
        }

        // Stops pending coroutines such as ExecuteNextAction and the deferred skip.
        base.StopAllCoroutines();
    }

    public void NextAction()
    {
        currentActionIndex ++;
        // Wraps to the first action, so the list repeats forever; with no actions, CurrentAction
        // stays null and nothing starts.
        if (currentActionIndex >= actions.Count) {
            currentActionIndex = 0;
        }

        if (CurrentAction != null)
        {
            if (string.IsNullOrEmpty(CurrentAction.data.executeOnKey) || GetTemporalData(CurrentAction.data.executeOnKey,false)) {
                if (CurrentAction.data.executeAfterLoops > -1 && executedLoops < CurrentAction.data.executeAfterLoops) {
                    SkipAction();
                } else {
                    // An action that is not yet IsInitiated is neither started nor skipped, and
                    // this call schedules no further step.
                    if (CurrentAction != null && CurrentAction.IsInitiated) {
                        skippedActions = 0;
                        StartCoroutine(ExecuteNextAction());
                    }
                }
            }
            else 
            {
                SkipAction();
            }            
        } 
    }

    private void SkipAction()
    {
        // Counts skips in a row; once every action has been skipped in one run (the 4th skip with
        // 4 actions), the next step waits a frame instead of recursing at once.
        if (++skippedActions >= actions.Count)
        {
            skippedActions = 0;
            StartCoroutine(SkipActionNextFrame(CurrentAction));
        }
        else
        {
            HandleOnFinishAction();
        }
    }

    private IEnumerator SkipActionNextFrame(AbstractAction skipped)
    {
        yield return null;
        // Does nothing if the current action changed during the wait.
        if (CurrentAction == skipped)
        {
            HandleOnFinishAction();
        }
    }

    IEnumerator ExecuteNextAction() 
    {
        while (CurrentAction.CanExecute == false)
        {
            yield return null;
        }

        System.Action callback = () =>
        {
            if (CurrentAction != null)
            {
                // Subscribed before OnEnter, so a finish raised inside OnEnter still advances the
                // cycle.
                this.CurrentAction.OnFinishAction += this.HandleOnFinishAction;
                this.CurrentAction.OnEnter();
            }
        };

        if (CurrentAction.data.enterAfterDelay > 0)
        {            
            ObnoNex.Utils.StarWarsUtils.Instance.DoAfterSeconds(CurrentAction.data.enterAfterDelay,callback);
        }
        else 
        {
            callback();
        }                    
    }

    void HandleOnFinishAction () 
    {
        // Unity's == reports a destroyed component as null, so a finish arriving after this
        // controller was destroyed is ignored.
        if (this != null && CurrentAction != null)
        {
            CurrentAction.OnExit();
            CurrentAction.OnFinishAction -= this.HandleOnFinishAction;

            if (CurrentAction.data.destroyAfterExecute)
            {
                CurrentAction.DestroyComponent();
                actions.Remove(CurrentAction);
                // Keeps the next increment on the action that slid into the removed slot.
                currentActionIndex--;
            } 

            NextAction();
        }
    }

    void Match3Logic_OnEndGame ()
    {
        gameEnded = true;
    }
  
    public void Update() {
        if (initAndReady)
        {
            if (gameEnded) {
                // Once the game has ended, the whole character object is destroyed on the next
                // Update.
                Destroy(gameObject);
            } else 
            {
                if (Input.GetKeyUp(KeyCode.P))
                {
                    // Pressing P jumps to the action named 'ReceiveHit'.
                    ChangeState("ReceiveHit");
                }

                // The current action is updated only while it can execute.
                if (CurrentAction != null && CurrentAction.CanExecute)
                {
                    CurrentAction.OnUpdate();
                }
            }
        }
        
    }



    public string Serialize() {
        List<Dictionary<string,object>> actionsData = new List<Dictionary<string,object>>();
        foreach(AbstractAction action in actions) {
            // Each action returns a one-entry dictionary keyed by its class name, the form that
            // Deserialize expects.
            actionsData.Add(action.Serialize());
        }
        
        var jsonData = JsonFx.Json.JsonWriter.Serialize(actionsData);

        Debug.Log("---     CUSTOM     ---------------------------------------------------------");
        Debug.Log(jsonData);  
        Debug.Log("----------------------------------------------------------------------------");

        return jsonData;
    }

    public void Deserialize(string json) {
       Dictionary<string,object>[] list = (Dictionary<string,object>[])JsonFx.Json.JsonReader.Deserialize(json);

       if (list != null ) {
           actions = new List<AbstractAction>();
            foreach(Dictionary<string,object>  actionRaw in list ) {
                var jsonList = actionRaw.ToList();
                foreach(var jsonData in jsonList) {

                    // The key must be a component class name that Type.GetType can resolve; each
                    // action gets its own child GameObject named after it.
                    Type type = Type.GetType(jsonData.Key);
                    GameObject gameObject = new GameObject(jsonData.Key);

                    AbstractAction action = (AbstractAction) gameObject.AddComponent(type);
                    action.Deserialize(jsonData.Value);

                    action.transform.parent = transform;
                    actions.Add(action);
                }
            }
       }
    }

    /// <summary>
    /// Overwrites an existing key or adds it.
    /// </summary>
    public void SetTemporalData(string key, object value) {
        if (LogicData.ContainsKey(key))
        {
            LogicData[key] = value;
        }
        else
        {
            LogicData.Add(key,value);
        }     
    }

    public object GetTemporalData(string key) {
        object returnValue = null;
        if (LogicData.ContainsKey(key))
        {
            returnValue = LogicData[key];
        }

        return returnValue;
    }

    public T GetTemporalData<T>(string key, T value)
    {

        // Returns the given default when the key is missing or holds null. Otherwise the stored
        // object is cast to T, which throws if it is of another type, such as an int read as bool.
        T returnValue = value;
        if (LogicData.ContainsKey(key))
        {
             object lastValue = LogicData[key];
             if (lastValue != null)
             {
                returnValue = (T)lastValue;    
             }          
        }

        return returnValue;
    }


    public void ChangeState(string stateName)
    {
        for(int i = 0; i < actions.Count; i++ )
        {
            AbstractAction action = actions[i];

            if (action != null  && action.data.actionName.Equals(stateName) && CurrentAction != null)
            {          
                CurrentAction.OnExit();     
                CurrentAction.OnFinishAction -= HandleOnFinishAction;
                CurrentAction.ForcedStateExit();
                if (CurrentAction.data.destroyAfterExecute)
                {
                    // Removing a running action that sits before the target shifts the target down
                    // one: with A, B, C and A running and destroyed, target C moves from 2 to 1.
                    if (currentActionIndex < i) i--;
                    CurrentAction.DestroyComponent();
                    actions.Remove(CurrentAction);
                    currentActionIndex--;
                } 
                // Landing one before the target lets NextAction step onto it; ForcedStateEnter
                // then runs on whatever NextAction made current.
                currentActionIndex = i-1;
                NextAction(); 
                CurrentAction.ForcedStateEnter(); 
            }
        }
    }
}
