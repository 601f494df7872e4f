/*
 * Runs a list of child actions one after another as a single action, optionally looping, and keeps
 * their editable data nested inside its own data. Deserialize fills editorData, and InitData
 * copies it into the runtime data and builds one child GameObject per child data; after that,
 * OnEnter starts the first child. Each child's OnFinishAction event routes back to
 * HandleOnFinishActionsGroup, which exits that child and calls NextActionInActionGroup, so control
 * passes from child to child through events and coroutines rather than through a loop.
 * currentActionIndex is the position state that every stepping method reads and rewrites, and -1
 * means no child is selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ActionsGroup : AbstractAction
{
    /// <summary>
    /// Holds the group's settings: actionsDatas is the edited description of the children, and
    /// actions holds the live components that InitData creates from it.
    /// </summary>
    [Serializable]
    public class ActionsGroupData : AbstractActionData
    {
        public bool loop;
        public List<AbstractAction> actions;
        public List<AbstractActionData> actionsDatas;
        public Transform parent;

        public ActionsGroupData(string name, List<AbstractActionData> _actionsDatas, bool _loop = false) {
            actionName = name;
            // Copies the list, so later changes to the caller's list do not reach the group.
            actionsDatas = new List<AbstractActionData>(_actionsDatas); 
            loop = _loop;
        }

        public ActionsGroupData(ActionsGroupData other) : base(other) {
            // The copy gets its own list of the same child components, which is why InitData can
            // add children to Data.actions without touching editorData.actions.
            actions = new List<AbstractAction>(other.actions);
            loop = other.loop;
        }

        public ActionsGroupData() : base() {
            actions = new List<AbstractAction>();
        }

        public override void InitFlags() {
            base.InitFlags();
            showInLevelEditor = true;
            needAnimator = true;
        }

        public override void ShowingInEditor() {
            base.ShowingInEditor();
            foreach (var actionData in actionsDatas)
            {
                actionData.ShowingInEditor();
            }
        }

        public override string GetName() {
            string name = string.Empty;
            foreach (var actionData in actionsDatas)
            {
                // Keeps only the part of each child's name before its first '+': children named
                // 'Walk+Idle' and 'Shoot' give 'WalkShoot', and no children give an empty string.
                name += actionData.GetName().Split("+"[0])[0];
            }
            
            return name;
        }

        public override void SetAnimator(CharacterAnimator _animator) {
            base.SetAnimator(_animator);
            if (actionsDatas != null && actionsDatas.Count > 0) {
                foreach (var actionsData in actionsDatas) {
                    actionsData.SetAnimator(_animator);
                }
            }
        }

        public override Dictionary<string,object> Serialize(){
            Dictionary<string, object> dictionary = base.Serialize();
            dictionary.Add("loop", loop);

            List<Dictionary<string, object>> actions = new List<Dictionary<string, object>>();
            if (actionsDatas != null)
            {
                foreach(var action in actionsDatas) 
                {
                    Dictionary<string, object> actionsDictionary = new Dictionary<string, object>();
                    // Each child is wrapped in a one-entry dictionary keyed by its type's short
                    // name, so a nested ShootActionData class gives the key 'ShootActionData';
                    // Deserialize rebuilds the type from this key.
                    actionsDictionary.Add( action.GetType().Name, action.Serialize());
                    actions.Add(actionsDictionary);
                }
            }
            dictionary.Add("actionsDatas", actions.ToArray());

            return dictionary;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);

            Dictionary<string, object> dictionary = (Dictionary<string,object>) jsonData;
            loop = ObnoNex.Utils.StarWarsUtils.TryGetValue(dictionary, "loop" , false);
            Dictionary<string, object> [] actions = null;

            try
            {
                // A missing key or a value of another type lands in the catch; actions then stays
                // null, and actionsDatas keeps whatever it held before.
                actions = (Dictionary<string, object> []) dictionary["actionsDatas"];
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }

            if(actions != null) 
            {
                actionsDatas = new List<AbstractActionData>();
                foreach (var action in actions)
                {
                    var actionsData = action.ToList();
                    foreach (var subAction in actionsData)
                    {
                        string actionClass = subAction.Key;
                        
                        // The key must name a data class nested in its action class. For
                        // 'ActionsGroupData', every 'Data' is removed to give 'ActionsGroup', and
                        // 'ActionsGroup+ActionsGroupData' is the nested type name that
                        // Type.GetType resolves from the calling assembly or mscorlib.
                        string classRootName = actionClass.Replace("Data", String.Empty);
                        Type actionDataType = Type.GetType(classRootName + "+" + actionClass);

                        AbstractActionData data = actionDataType != null ? (AbstractActionData)Activator.CreateInstance(actionDataType) : null;
                        if (data != null)
                        {
                            data.Deserialize(subAction.Value);
                            // Flags are set after the values are read, and the animator is passed
                            // on only to children whose flags ask for it.
                            data.InitFlags();
                            if (data.needAnimator) {
                                data.SetAnimator(animtorController);
                            }                            
                            actionsDatas.Add(data);
                        } else 
                        {
                            // An unknown key is logged and that child is dropped; the remaining
                            // children still load.
                            Debug.LogError("ActionGroups - The type '" + actionDataType + "' not found.");
                        }
                    }
                }
            }
        }
    }

    public AbstractAction CurrentAction
    {
        // Returns null rather than throwing whenever the index is -1 or past the end, which every
        // caller relies on between children.
        get { return Data != null && Data.actions != null && Data.actions.Count > 0 && currentActionIndex >= 0 && currentActionIndex < Data.actions.Count ? Data.actions[currentActionIndex] : null; }
    }

    public string currentActionName = string.Empty;

    /// <summary>
    /// -1 means no child is selected; NextActionInActionGroup increments before reading, so -1
    /// leads to the first child.
    /// </summary>
    protected int currentActionIndex = -1;
    /// <summary>
    /// Counts completed passes over the children and is compared against each child's
    /// executeAfterLoops.
    /// </summary>
    protected int executedLoops;
    /// <summary>
    /// Counts children skipped in a row because their key was not set; it is reset whenever a child
    /// actually starts or the group ends.
    /// </summary>
    private int skippedByKey;

    protected ActionsGroupData Data
    {
        get { return (ActionsGroupData) this.data; }
    }

    public ActionsGroupData editorData = new ActionsGroupData();

    public void InitGroupData() {
        this.data = new ActionsGroupData( editorData );
    }

	public override void InitData()
    {
        InitGroupData();

        foreach (var actionData in editorData.actionsDatas)
        {
            // The component class is the part of the data type's full name before '+', so
            // 'ShootAction+ShootActionData' gives 'ShootAction'.
            string actionClass = actionData.GetType().ToString().Split(new char[]{'+'})[0];
            Type type = Type.GetType(actionClass);
            GameObject gameObject = new GameObject(type.ToString());

            AbstractAction action = (AbstractAction) gameObject.AddComponent(type);
            // Hands the new component the edited values as a dictionary, the same form that
            // loading uses, rather than the edited data object itself.
            Dictionary<string, object> jsonData =  actionData.Serialize();
            action.Deserialize(jsonData);
            action.transform.parent = transform;
            Data.actions.Add(action);
            // A nested group only copies its editorData into its runtime data here, while other
            // children run their own InitData.
            if (actionClass.Equals("ActionsGroup") == false)
            {
                action.InitData();
            } else {
                ((ActionsGroup)action).InitGroupData();
            }
        }
    }

    public override void InitComponent()
    {
        base.InitComponent();

        foreach(AbstractAction action in Data.actions) {
            action.InitComponent();
        }
    }

    public override void DestroyComponent()
    {
        if (Data != null && Data.actions != null)
        {
            // Children are torn down before the group's own DestroyComponent runs.
            foreach(AbstractAction action in Data.actions) {
                action.DestroyComponent();
            }
        }

        if (CurrentAction != null)
        {
            // Unhooks the running child, so a finish raised later no longer calls back into this
            // group.
            CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;
        }

        base.DestroyComponent();
    }

    public override void OnEnter()
    {
       // Selects and starts the first child before the base enter runs; the child may enter a
       // frame or more later if it cannot execute yet or has an enter delay.
       NextActionInActionGroup();       

        base.OnEnter();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (CurrentAction != null)
        {
            // A child still waiting in ExecuteNextAction is already current, so it receives
            // updates before its OnEnter.
            CurrentAction.OnUpdate();
        }
    }

    public override void ForcedStateExit() 
    {
        base.ForcedStateExit();
        if (CurrentAction != null)
        {
            CurrentAction.ForcedStateExit();
            CurrentAction.OnExit();     
            CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;        
        }
        // Resetting to -1 makes the next OnEnter begin again with the first child.
        currentActionIndex = -1;
    }

    public override void ForcedStateEnter()
    {
        base.ForcedStateEnter();
        CurrentAction.ForcedStateEnter();
    }


    public void NextActionInActionGroup() 
    {
        currentActionIndex ++;

        if (currentActionIndex >= Data.actions.Count) {
            // Past the last child, one full pass is counted. Without loop the group finishes with
            // no child current, so RaiseOnFinishAction takes its own branch and raises the group's
            // finish.
            currentActionIndex = -1;
            executedLoops ++;
            if (Data.loop == false) {
                skippedByKey = 0;
                this.RaiseOnFinishAction();
                return;
            } else {
                // Looping restarts at the first child within the same call.
                currentActionIndex = 0;
            }
        }        
        
        // A child keyed to a flag that is not set counts as finished straight away, so the group
        // moves on without running it; once every child was skipped so, the next step waits a
        // frame, so a looping group checks the flags each frame instead of recursing.
        if (string.IsNullOrEmpty(CurrentAction.data.executeOnKey) || GetTemporalData(CurrentAction.data.executeOnKey,false)) {
            // For example, executeAfterLoops 2 skips the child on passes 0 and 1 and runs it from
            // the third pass, while -1 runs it every pass. This skip recurses at once and does not
            // count toward skippedByKey.
            if (CurrentAction.data.executeAfterLoops > -1 && executedLoops < CurrentAction.data.executeAfterLoops) {
                NextActionInActionGroup();
            } else {
                skippedByKey = 0;
                StartCoroutine(ExecuteNextAction());
            }
        }
        else 
        {
          skippedByKey++;
          // With three children and no keys set, the first two skips step on at once; the third
          // brings the count to 3, and the step after it waits a frame.
          if (skippedByKey >= Data.actions.Count)
          {
              skippedByKey = 0;
              StartCoroutine(FinishSkippedNextFrame(CurrentAction));
          }
          else
          {
              HandleOnFinishActionsGroup();
          }
        }                        
    }

    private IEnumerator FinishSkippedNextFrame(AbstractAction skipped)
    {
        yield return null;
        // If ChangeState, a forced exit or another step moved the group during the wait, the
        // skipped child is no longer current and nothing happens.
        if (CurrentAction == skipped)
        {
            HandleOnFinishActionsGroup();
        }
    }

    IEnumerator ExecuteNextAction() 
    {
        // Waits frame by frame until the current child may run, reading CurrentAction fresh each
        // frame.
        while (CurrentAction.CanExecute == false)
        {
            yield return null;
        }

        System.Action callback = () =>
        {
            // CurrentAction is read when the callback runs, which may be after a delay, so if the
            // index was reset to -1 meanwhile nothing is entered. Subscribing before OnEnter means
            // a finish raised inside OnEnter still steps the group.
            if (CurrentAction != null)
            {
                CurrentAction.OnFinishAction += this.HandleOnFinishActionsGroup;

                CurrentAction.OnEnter();
            }
        };

        // With a positive delay the callback is handed to DoAfterSeconds; otherwise the child
        // enters at once.
        if (CurrentAction.data.enterAfterDelay > 0)
        {
            ObnoNex.Utils.StarWarsUtils.Instance.DoAfterSeconds(CurrentAction.data.enterAfterDelay,callback);
        }
        else 
        {
            callback();
        }
    }


    public override string GetName()
    {
        string name = base.GetName();
        foreach(AbstractAction action in Data.actions)
        {
            // Each child's name is appended after '+', so a group 'Attack' with children 'Walk'
            // and 'Shoot' gives 'Attack+Walk+Shoot'.
            name += "+" + action.GetName();
        }
        
        return name;
    }

    public override void RaiseOnFinishAction()
    {
        // With no child running, the group's own finish is raised. Otherwise the request goes to
        // the running child, whose finish event steps the group on to the next child instead.
        if (CurrentAction == null)
        {
            executing = true;
            base.RaiseOnFinishAction();
        } else 
        {
            CurrentAction.RaiseOnFinishAction();
        }
    }

    private void HandleOnFinishActionsGroup() 
    {
        if (CurrentAction != null)
        {
            CurrentAction.OnExit();
            CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;
            if (CurrentAction.data.destroyAfterExecute)
            {

                // Removing the child shifts the later ones down, so the index drops by one and the
                // increment in NextActionInActionGroup lands on the child that took its place.
                // With A, B, C and B destroyed, the index goes from 1 to 0, and the next step
                // picks C at index 1.
                CurrentAction.DestroyComponent();
                Data.actions.Remove(CurrentAction);
                currentActionIndex--;
            } 
            NextActionInActionGroup();
        }
    }



    /// <summary>
    /// Jumps to the child named stateName, exiting the running one first; setting the index to one
    /// before the target's place, taken after a destroyed child is removed, makes the next step land
    /// on the target.
    /// </summary>
    public void ChangeState(string stateName)
    {
        for(int i = 0; i < Data.actions.Count; i++ )
        {
            AbstractAction action = Data.actions[i];

            // A match counts only while a child is running; with none, the call does nothing.
            if (action != null  && action.data.actionName.Equals(stateName) && CurrentAction != null)
            {          
                CurrentAction.OnExit();     
                CurrentAction.OnFinishAction -= HandleOnFinishActionsGroup;
                CurrentAction.ForcedStateExit();
                if (CurrentAction.data.destroyAfterExecute)
                {
                    CurrentAction.DestroyComponent();
                    Data.actions.Remove(CurrentAction);
                    currentActionIndex--;
                } 
                // With children A, B, C, A running and set to destroyAfterExecute, and the target
                // C at i 2, A is removed and C moves to index 1. The index becomes 0 and the step
                // lands on C. If the target was the removed child itself, i - 1 is used.
                currentActionIndex = Data.actions.Contains(action) ? Data.actions.IndexOf(action) - 1 : i - 1;
                NextActionInActionGroup();
            }
        }
    }

    public override Dictionary<string,object> Serialize(){
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        // Wraps the runtime data under the group's class name, the same one-entry form that
        // CharacterActions.Deserialize reads back with Type.GetType.
        dictionary.Add(GetType().Name,Data.Serialize());
        return dictionary;
    }

    public override void Deserialize(object jsonData)
    {
        // Only editorData is filled here; the running data appears when InitGroupData or InitData
        // copies it.
        editorData = new ActionsGroupData();
        editorData.Deserialize(jsonData);
    }
}
