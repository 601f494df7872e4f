/*
 * Drives a shooter character's attack. When the attack animation method runs, it reads a state
 * string from the character's temporal data, finds the character named before the first '-',
 * blocks input, saves that character's spawn position and fires the shoot trigger. DoShot then
 * plays a shot from this character's spawn point to the saved position and raises a manual finish
 * when the shot completes. The next idle animation releases the input lock and asks the board
 * logic to check stability.
 */
using System;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;


public class MilleniumFalconAnimator : ShooterAnimator
{
    private bool locked;
    private ChangeStateAction changeAction;
    private CollectTileAction collectAction;

    //Editor items
    public float timeToShot = 1.5f;
    public string shootTrigger = "Shoot";
    /// <summary>
    /// The value (-1, -1, -1) means no target is pending; DoShot does nothing while it holds, and
    /// the shot callback puts it back.
    /// </summary>
    private Vector3 destPos = new Vector3(-1, -1, -1);
    public string upsideAudioEvent = "MilleniumFalconUpsideDown";

    public override void InitController(Character _character)
    {
        base.InitController(_character);
        
        changeAction = MyCharacter.GetComponentInChildren<ChangeStateAction>();
        collectAction = MyCharacter.GetComponentInChildren<CollectTileAction>();

        //We need to check if the last state on characters to
        //hide ui and show next character arrow
        if (changeAction != null && collectAction != null)
        {
            // The handler only subscribes when both actions exist, because it calls collectAction.
            changeAction.OnFinishStates += HandleOnFinishStates;
        }
    }

    private void HandleOnFinishStates()
    {
        // Unsubscribing first means the UI is hidden at most once per subscription.
        changeAction.OnFinishStates -= HandleOnFinishStates;
        
        collectAction.HideUIPermanently();
        
        Debug.Log("FINISHED STATES", Color.cyan);
    }

    protected override void InitCustomRenderer()
    {
        wasRendererInitializated = true;
    }

    [AnimatorMethod]
    public void IdleAnim()
    {
        Debug.Log("MILLENIUM IDLE ANIM!!!");
        
        // Only AttackAnim sets locked, and only after locking input, so this unlock always pairs
        // with an earlier lock.
        if (locked == true)
        {
            locked = false;
            Singleton<StarWarsUtils>.Instance.UnlockInput();
            Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        }
    }

    [AnimatorMethod]
    public void AttackAnim()
    {
        string stateInfo = MyCharacter.Actions.GetTemporalData<string>(AbstractAction.changeStateKey, string.Empty);

        if (string.IsNullOrEmpty(stateInfo) == false)
        {
            // For example, "Name-2" gives "Name"; a string with no '-' is used whole.
            string collectibleName = stateInfo.Split('-')[0];
            CharacterActions destChar = FoundCharacter(collectibleName);
            
            if (destChar != null)
            {
                Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;
                
                //Ignore other clicks
                Singleton<StarWarsUtils>.Instance.LockInput();
                
                locked = true;
                
                //Spawn transform of destiny character
                destPos = destChar.MyCharacter.Animator.spawnTransform.position;
                
                //We save position too, because we need it after Falcon shot.
                //In some case, we can move Falcon in animation.
                
                AudioEventsBroadcaster.SendAudioEvent(upsideAudioEvent,
                                                      MasterSoundManager.EventOption.PLAY);
                
                MyAnimator.SetTrigger(shootTrigger);
            }
            else
            {
                // With no matching character or no state data, the action finishes at once instead
                // of waiting for a shot that never starts.
                RaiseManualFinish();
            }
        }
        else
        {
            RaiseManualFinish();
        }
    }

    public void DoShot()
    {
        // Vector3.Equals compares exactly, so only the reset value skips the shot.
        if (destPos.Equals(new Vector3(-1, -1, -1)) == false)
        {
            shootAnim.DoShootAnim(MyCharacter.Animator.spawnTransform.position, destPos, () =>
            {
                destPos = new Vector3(-1, -1, -1);
                
                //Finish of characters
                RaiseManualFinish();
            });
        }
    }
    

    private CharacterActions FoundCharacter(string characterName)
    {
        // Scans every CharacterActions in the scene and returns the first exact, case-sensitive
        // name match, or null if none matches.
        var results = FindObjectsOfType<CharacterActions>().ToList();

        if (results != null && results.Count > 0)
        {
            foreach (var characterAction in results)
            {
                if (characterAction.CharacterName.Equals(characterName))
                {
                    return characterAction;
                }
            }
        }
        return null;
    }
}
