/*
 * Runs a list of character state changes one entry per activation, through a cursor kept in the
 * runtime data. OnEnter reads the current entry and either changes this action's own character or
 * finds a named character in the scene. RaiseOnFinishAction advances the cursor before finishing,
 * and it fires OnFinishStates once the cursor has run past the end without looping. The data class
 * copies the editor list for each run and reads entries back either as dictionaries or as the
 * in-memory list that Serialize writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class ChangeStateAction : AbstractAction
{
    public ChangeStateActionData editorData;

    protected ChangeStateActionData Data { get { return (ChangeStateActionData)data;} }

    /// <summary>
    /// Raised from RaiseOnFinishAction when advancing leaves no current entry, so it never fires
    /// while loop is on and the list has entries.
    /// </summary>
    public event Action OnFinishStates;

    public ChangeStateAction()
    {

    }
    
    public override void InitComponent()
    {
        base.InitComponent();
    }
    
    public override void InitData()
    {
        data = new ChangeStateActionData(editorData);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // An empty list, or an entry with no state name, still finishes, and finishing advances
        // the cursor past that entry.
        if (Data.changeState != null && Data.changeState.Count > 0)
        {
            ChangeStateActionData.CharacterState state = Data.CurrentChangeState;
            if (state != null && !string.IsNullOrEmpty(state.stateName))
                ChangeState(state);
            else
                RaiseOnFinishAction();
        }
        else
            RaiseOnFinishAction();
    }

    public override void RaiseOnFinishAction()
    {
        // Advancing comes first. With two entries and loop off, the first finish moves the index
        // to 1 and the second to 2, where CurrentChangeState is null and the event fires.
        Data.ChangeToNextState();
        if (Data.CurrentChangeState == null && OnFinishStates != null)
            OnFinishStates();
        base.RaiseOnFinishAction();
    }

    /// <summary>
    /// The wait is checked every frame until the board is stable and the target character is not
    /// locked against state changes.
    /// </summary>
    private IEnumerator WaitForOtherCharacter(CharacterActions characterAction, ChangeStateActionData.CharacterState state)
    {
        while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable ||
               characterAction.isChangeStateLock)
            yield return null;
        // Records which character got which state, for example "A-Idle", in the owner's temporal
        // data. The finish below is raised right away, not after the state delay.
        string lastValue = characterAction.CharacterName + "-" + state.stateName;
        Character.Actions.SetTemporalData(changeStateKey, lastValue);
        Singleton<StarWarsUtils>.Instance.DoAfterSeconds(state.delay, () => characterAction.ChangeState(state.stateName));
        RaiseOnFinishAction();
    }

    private void ChangeState(ChangeStateActionData.CharacterState state)
    {
        // An empty character name means this action's own character. This branch schedules the
        // change and returns without raising the finish.
        if (state != null && string.IsNullOrEmpty(state.characterName))
        {
            Singleton<StarWarsUtils>.Instance.DoAfterSeconds(Data.CurrentChangeState.delay, () => Character.Actions.ChangeState(state.stateName));
			return;
        }
        // Only the first scene object whose CharacterName matches is used. If none matches, the
        // action finishes at once so the sequence can move on.
        List<CharacterActions> list = FindObjectsOfType<CharacterActions>().ToList();
        bool founded = false;
        if(list != null && list.Count > 0)
        {
            foreach(CharacterActions characterAction in list)
            {
                if (characterAction.CharacterName.Equals(state.characterName))
                {
                    founded = true;
                    StartCoroutine(WaitForOtherCharacter(characterAction, state));
                    break;
                }
            }
        }
        if (!founded)
            RaiseOnFinishAction();
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {GetType().Name, data.Serialize()}
        };
    }
    
    public override void Deserialize(object jsonData)
    {
        editorData = new ChangeStateActionData();
        editorData.Deserialize(jsonData);
    }

    [Serializable]
    public class ChangeStateActionData : AbstractActionData
    {
        [Serializable]
        public class CharacterState
        {
            public string characterName = string.Empty;
            public string stateName = string.Empty;
            public float delay = 0f;

            public CharacterState() { }

            public CharacterState(CharacterState _other)
            {
                characterName = _other.characterName;
                stateName = _other.stateName;
                delay = _other.delay;
            }

            public CharacterState(string _characterName, string _stateName, float _delay = 0f)
            {
                characterName = _characterName;
                stateName = _stateName;
                delay = _delay;
            }
        }

        /// <summary>
        /// The cursor into changeState. It is not serialized or copied, so each runtime copy starts
        /// at the first entry.
        /// </summary>
        private int index = 0;
        public bool loop = false;
        public List<CharacterState> changeState = new List<CharacterState>();

        public ChangeStateActionData()
        {
        }

        /// <summary>
        /// The list is copied, but the entries are shared with the editor data; index is not
        /// copied, so it starts at its default.
        /// </summary>
        public ChangeStateActionData(ChangeStateActionData other) : base(other)
        {
            changeState = new List<CharacterState>(other.changeState);
            loop = other.loop;
        }

        public CharacterState CurrentChangeState
        {
            // Null once the index is at or past the end. This is how a non-looping sequence
            // reports that it is done.
            get { return changeState != null && index < changeState.Count ? changeState[index] : null; }
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public void ChangeToNextState()
        {
            index++;
            // Wraps to 0 only when loop is set. Otherwise the index keeps growing and the current
            // entry stays null.
            if (loop && index >= changeState.Count)
                index = 0;
        }

        public override Dictionary<string, object> Serialize()
        {
            var ser = base.Serialize();
            // Stores the list object itself, not dictionaries, which is why Deserialize also
            // accepts a List<CharacterState>.
            ser.Add("changeStates", changeState);
            ser.Add("loop", loop);
            return ser;
        }
        
        public override void Deserialize(object actionSerializer)
        {
            base.Deserialize(actionSerializer);
            
            var dataList = (Dictionary<string, object>)actionSerializer;
            
            // The "changeStates" key must be present, because the indexer throws if it is absent.
            // The `as` cast gives null when the value is not an object array.
            object[] deserObjects = dataList["changeStates"] as object[];

            if (deserObjects != null && deserObjects.Length > 0)
            {
                // Assumes a non-empty object array is really an array of dictionaries. Missing
                // fields fall back to an empty name and zero delay.
                Dictionary<string, object>[] deser = (Dictionary<string, object>[])dataList["changeStates"];

                if (deser != null)
                {
                    foreach (Dictionary<string, object> serialized in deser)
                    {
                        string characterName = StarWarsUtils.TryGetValue(serialized, "characterName", string.Empty);
                        string stateName = StarWarsUtils.TryGetValue(serialized, "stateName", string.Empty);
                        float delay = StarWarsUtils.TryGetValue(serialized, "delay", 0f);

                        changeState.Add(new CharacterState(characterName, stateName, delay));
                    }
                }
            }
            else if (deserObjects == null)
            {
                List<CharacterState> deser = (List<CharacterState>)dataList["changeStates"];

                if (deser != null)
                {
                    foreach (var serialized in deser)
                    {
                        changeState.Add(new CharacterState(serialized.characterName, serialized.stateName, serialized.delay));
                    }
                }
            }

            loop = StarWarsUtils.TryGetValue(dataList, "loop", false);
        }
    }
}
