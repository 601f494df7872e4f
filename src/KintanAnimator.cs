/*
 * Drives the Kintan's jump, attack and hit reactions, and keeps its UI counter's arrow pointing at
 * the next board piece. InitCustomRenderer finds the smash effect child, subscribes to match
 * events, wires the random trigger sender, registers the initial arrow rotation to run after tiles
 * reach the board, and starts Idle at a random phase. Each animation event is deferred until no
 * board reshuffle is running. JumpStartAnim blocks shuffling and AttackAnim unblocks it, so the
 * two must pair up. DestroyController unsubscribes and stops pending coroutines.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using UnityEngine;

//<summary>
// This component manages all the Kintan animations...
//</summary>
public class KintanAnimator : CharacterAnimator
{
    #region Inspector Variables

    [Header("Animations")]
    public string smashEffectPrefab;
    public GameObject smashEffect;


    [Header("Animations")]
    public string jumpTrigger = "jumpShort";
    public string attackTrigger = "jumpShort";
    public string idleTrigger = "walk";
    public string animatorPath = "CharGame_Kintan/DejarikStrider_Animations";

    [Header("Audio")]
    public string jumpAudioKey = "STRIDERJUMP";
    public string receiveHitAudioKey = "STRIDERHIT";
    public string landAudioKey = "STRIDERLAND";


    #endregion

    /// <summary>
    /// Board pieces read from temporal data, (-1,-1) when unset; they feed the arrow angle.
    /// </summary>
    private Vector2 currentPos = new Vector2(-1, -1);
    private Vector2 nextPos = new Vector2(-1, -1);

    private MatchesListenerAction matchesListenerAction;

    private UICounterKintan uiCounterKintan;
    /// <summary>
    /// Fetched lazily on first use from the match listener and cast with as, so it is null if that
    /// counter is not a UICounterKintan. It needs matchesListenerAction to be set.
    /// </summary>
    public UICounterKintan UiCounterKintan
    {
        get
        {
            if(uiCounterKintan == null)
            {
                uiCounterKintan = matchesListenerAction.GetUICounter() as UICounterKintan;
            }
            return uiCounterKintan;
        }
    }

    public override void InitController(Character _character)
    {
        base.InitController(_character);
    }

    protected override void InitCustomRenderer()
    {
        // Looks smashEffect up by path under rendererPrefab; when found it replaces any value set
        // in the inspector.
        Transform sEffectTransform = transform.Find(string.Format("{0}/{1}", rendererPrefab, smashEffectPrefab));
        if (sEffectTransform == null)
        {
            Debug.LogError("Smash Effect is null");
        }
        else
        {
            smashEffect = sEffectTransform.gameObject;
        }

        if (MyCharacter != null && MyCharacter.Actions != null)
        {
            CharacterActions myAction = MyCharacter.Actions;

            if (myAction != null)
            {
                matchesListenerAction = myAction.GetComponentInChildren<MatchesListenerAction>();
                if (matchesListenerAction != null)
                {
                    matchesListenerAction.OnMatchReceived += HandleOnMatchReceived;
                    matchesListenerAction.OnMatchesCompleted += HandleOnMatchesCompleted;
                }
            }
        }

        // If animatorPath is not found the sender is left uninitialised; when it is found, the
        // RandomTriggerSender component must exist.
        RandomTriggerSender tSender = GetComponent<RandomTriggerSender>();

        Transform animatorSender = transform.Find(animatorPath);
        if (animatorSender != null)
        {
            tSender.MyAnimator = animatorSender.GetComponent<Animator>();
            tSender.Initialize(MyAnimator);
        }

        // Registers SetInitialArrowRotation for the game-flow moment after the tiles are placed on
        // the board.
        Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.AddActionSpecified(ObnoNex.Game.Match3Engine.GameFlow.ActionMoments.AfterTheTilesAreOnTheBoard, SetInitialArrowRotation);

        // Starts Idle at a random normalised time on layer 0 so instances start out of step.
        MyAnimator.Play("Idle",0,Random.Range(0f, 1f));

        wasRendererInitializated = true;
    }

    public override void DestroyController()
    {
        base.DestroyController();

        if (matchesListenerAction != null)
        {
            matchesListenerAction.OnMatchReceived -= HandleOnMatchReceived;
            matchesListenerAction.OnMatchesCompleted -= HandleOnMatchesCompleted;
        }

        // Drops any deferred animation callbacks still waiting for a reshuffle to end.
        StopAllCoroutines();
    }

    private void HandleOnMatchesCompleted()
    {
        UiCounterKintan.Pulsate();
    }

    private void HandleOnMatchReceived()
    {
        MyAnimator.SetTrigger("hit");
        AudioEventsBroadcaster.SendAudioEvent(receiveHitAudioKey, MasterSoundManager.EventOption.PLAY);
    }

    private void UpdatePositions()
    {
        currentPos = GetTemporalData<Vector2>(AbstractAction.AbstractActionData.ActionKey.currentBoardPiece, new Vector2(-1, -1));
        nextPos = GetTemporalData<Vector2>(AbstractAction.AbstractActionData.ActionKey.nextBoardPiece, new Vector2(-1, -1));
    }
    private bool SetInitialArrowRotation()
    {
        SelectBoardPieceAction action = MyCharacter.Actions.GetComponentInChildren<SelectBoardPieceAction>();
        if (action != null)
        {
            UpdatePositions();
            // The next position is taken from the action's first editor position, overriding the
            // value UpdatePositions read from temporal data.
            nextPos = action.editorData.positionsOnBoard[0];
            // Board rows grow downward, so the row difference is flipped; Vector2.SignedAngle then
            // gives the arrow angle, -180–180° counter-clockwise from the left; e.g. current (2,0),
            // next (0,0) gives (2,0) and 180°.
            UiCounterKintan.SetArrowRotation(Vector2.SignedAngle(Vector2.left, new Vector2(currentPos.x - nextPos.x, nextPos.y - currentPos.y)));
        }
        return true;
    }

    #region Public Methods

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void JumpStartAnim()
    {
        // Shuffling stays blocked from this jump until AttackAnim's deferred callback runs.
        WaitAndExecute(() =>
        {
            Match3Manager.Instance.boardShuffleController.BlockShuffle(this);
            AudioEventsBroadcaster.SendAudioEvent(jumpAudioKey, MasterSoundManager.EventOption.PLAY);
            MyAnimator.SetTrigger(jumpTrigger);
            smashEffect.SetActive(false);
        });
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void JumpEndAnim()
    {
        WaitAndExecute(() =>
        {
            AudioEventsBroadcaster.SendAudioEvent(landAudioKey, 0.4f, MasterSoundManager.EventOption.PLAY);
            UiCounterKintan.Idle();
            UpdatePositions();

            // Same angle formula as SetInitialArrowRotation; for example current (1,1) and next
            // (1,0) give (0,-1) and 90°.
            UiCounterKintan.SetArrowRotation(Vector2.SignedAngle(Vector2.left, new Vector2(currentPos.x - nextPos.x, nextPos.y - currentPos.y)));
        });
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void AttackAnim()
    {
        WaitAndExecute(() =>
        {
            Match3Manager.Instance.boardShuffleController.UnblockShuffle(this);
            smashEffect.SetActive(true);
        });
    }

    #endregion


    private void WaitAndExecute(System.Action _action)
    {
        StartCoroutine(WaitToExecute(_action));
    }

    /// <summary>
    /// Polls each frame while a reshuffle runs, then invokes the callback; a null callback is
    /// skipped.
    /// </summary>
    private IEnumerator WaitToExecute(System.Action callback)
    {
        while (Match3Manager.Instance.boardShuffleController.IsBoardReshuffling)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }
}
