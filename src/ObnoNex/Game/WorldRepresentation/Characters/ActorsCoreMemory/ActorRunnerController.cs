/*
 * Drives a runner character that moves across a rectangle set by four corner transforms, reacting
 * to match-3 progress. Match3Logic, ScoreSystem and goal-tile events feed handlers that switch an
 * internal FSM between Out, Idle, HardTime and Win. Each FSM state picks an authored RunningState,
 * and a cloned copy of it becomes the target. Every frame, Update eases positionValue, depthValue
 * and tilt toward that clone and turns them into world position, scale and Animator tilt
 * parameters. Timers scheduled through StarWarsUtils drive random bounces and worried looks, and a
 * coroutine adds zig-zag depth changes while idle.
 */
using System.Collections;
using ElmeNex.StatesMachine;
using ObnoNex.Utils;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Layout;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class ActorRunnerController : AbstractIdleActorController
  {
    #region ActorIdle properties

    [Header("")]
    [Space(5)]
    public Transform myTransform;

    [Tooltip("Extremo izquierdo de movimiento")]
    public Transform leftCorner;

    [Tooltip("Extremo derecho de movimiento")]
    public Transform rightCorner;

    [Tooltip("Extremo frontal de movimiento")]
    public Transform frontCorner;

    [Tooltip("Extremo trasero de movimiento")]
    public Transform backCorner;

    /// <summary>
    /// Normalized X placement: 0 puts the actor at leftCorner's x, 1 at rightCorner's x, and 0.5
    /// halfway between them.
    /// </summary>
    [Tooltip("Posición actual en el eje X")]
    [Range(0,1)]
    public float positionValue;
    /// <summary>
    /// Normalized Z placement: 0 is frontCorner's z at full scale, and 1 is backCorner's z at half
    /// scale.
    /// </summary>
    [Range(0,1)]
    [Tooltip("Posición actual en el eje Z")]
    public float depthValue;

    /// <summary>
    /// The x component feeds the xTilt Animator float and the y component feeds zTilt.
    /// </summary>
    [Tooltip("Inclinación actual de la cabeza")]
    public Vector2 tilt;

    /// <summary>
    /// Minimum (x) and maximum (y) seconds for the random delay before the next bounce.
    /// </summary>
    [Tooltip("Tiempo entre saltos")]
    public Vector2 bounceFrequency;

    [Tooltip("Estado de animación Out. Es el inicial.")]
    [Header("Estados de animación. Son los estados visuales (no FSM) del actor. Definen posicion, rotación de cabeza...")]
    public RunningState animOutState;
    [Tooltip("Estado de animación Idle")]
    public RunningState animIdleState;
    [Tooltip("Estado de animación Pasandolo mal")]
    public RunningState animHardTimeState;
    [Tooltip("Estado de animación Ganar")]
    public RunningState animWinState;

    [Tooltip("Tiempo entre movimientos zig zag")]
    public Vector2 zigZagWaitTime;
    [Tooltip("Tiempo que dura el zig zag")]
    public Vector2 zigZagTime;
    [Tooltip("Profundidad del zig zag")]
    public Vector2 zigZagDepth;

    #endregion

    #region FSM

    [Header("FSM. Estos son los verdaderos estados internos del actor. Hacemos lerp entre los estados de animación al llegar a cada uno de estos estados.")]
    [Space(5)]
    public FSM fsm;

    public OutState outState;
    public IdleState idleState;
    public HardTimeState hardTimeState;

    public WinState winState;

    #endregion

    #region Action Events
    public string worriedAnimEvent;
    public string happyAnimEvent;
    [Header("Eventos audio")]
    public string goToIdleAudioEvent;
    public string idleloopAudioEvent;
    public string idleloopStopAudioEvent;
    public string bounceAudioEvent;
    public string[] worriedAudioEvents;
    public string[] happyAudioEvents;
    public string[] goToWinAudioEvents;
    public string acelerateAudioEvent;
    public string decelerateAudioEvent;
    #endregion

    /// <summary>
    /// Working copy of currentAnimState that Update blends toward; zig-zag and hard-time
    /// progression edit this copy so the authored inspector states stay unchanged.
    /// </summary>
    private RunningState clonedAnimState;
    /// <summary>
    /// The authored state chosen by the last FSM transition; zig-zag uses its depth as the resting
    /// value to return to.
    /// </summary>
    private RunningState currentAnimState;

    private float newX, newZ;

    private TerrainMoverController runningController;

    /// <summary>
    /// Score thresholds at 25%, 50%, 75% and 100% of targetScore; each reached threshold is
    /// overwritten with float.MaxValue so it reacts only once.
    /// </summary>
    private float[] scoreMilestones;
    private float targetScore;

    [Header("Config de zig zag. Se usa un valor random entre los dos valores del Vector2")]
    public bool doZigZag = true;

    /// <summary>
    /// Counts bounces since the last special variation and decides when the rarer variations 3–4
    /// are used.
    /// </summary>
    private int bounceCounter = 0;

    [Header("Cuando el actor cambia su depth, se inclina para acompañar el movimiento. Este multiplicador acentúa el efecto.")]
    public float tiltByDepthChangeMultiplier = 1.5f;

    public bool autoBounces = true;

    #region Animation Params
    [Header("Eventos animacion")]

    public string bounceAnimEvent = "Bounce";
    public string bounceAltAnimEvent = "Bounce Variation";
    public string happyVariations = "Match Variation";
    public string xTiltAnimParam = "xTilt";
    public string zTiltAnimParam = "zTilt";

    #endregion

    #region Properties

    /// <summary>
    /// Looks up the TerrainMoverController in the parents on first use and caches it.
    /// </summary>
    private TerrainMoverController RunningController
    {
      get
      {
        if (runningController == null)
        {
          runningController = GetComponentInParent<TerrainMoverController>();
        }
        return runningController;
      }
    }

    #endregion



    /// <summary>
    /// InitFSM must run before the Out transition. OutState snaps the values to animOutState, and
    /// ChangeCurrentAnimState then makes the same state the blend target, so the actor starts
    /// still.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();

      InitFSM();

      ChangeStateToOut();

      ChangeCurrentAnimState(animOutState);
    }

    protected override void InitComponent()
    {
      base.InitComponent();

      if (autoBounces)
      {
        // Schedules the first bounce after a random delay; each DoBounce then schedules the next.
        Singleton<StarWarsUtils>.Instance.Invoke(this, DoBounce, Random.Range(bounceFrequency.x, bounceFrequency.y), false);
      }
      Match3Logic.OnWinGame += HandleOnWinGame;
      Match3Logic.OnStableBoard += HandleOnStableBoard;

      StartCoroutine(CheckWinCondition());
    }

    /// <summary>
    /// Chooses which progress signal makes the actor happy. Score goals, either as the whole win
    /// condition or as the first of several, subscribe to score updates and record targetScore. Any
    /// other goal listens for goal tiles reaching the UI.
    /// </summary>
    private IEnumerator CheckWinCondition()
    {
      if (Match3Manager.IsInstanceValid == false || Match3Manager.Instance.ActiveBoard == null)
      {
        yield return null;
      }
      if (Match3Manager.Instance.WinConditions is SWMultipleWinCondition)
      {
        SWMultipleWinCondition multiple = Match3Manager.Instance.WinConditions as SWMultipleWinCondition;
        if (multiple.GetWinConditions()[0] is SWWinScore)
        {
          ScoreSystem.OnScoreUpdated += ScoreSystem_OnScoreUpdated;
          targetScore = (multiple.GetWinConditions()[0] as SWWinScore).targetScore;
        }
        else
        {
          SendSpecificTileToUI.OnSpecificTileReachedUI += SendSpecificTileToUI_OnSpecificTileReachedUI;
        }
      }
      else if (Match3Manager.Instance.WinConditions is SWWinScore)
      {
        ScoreSystem.OnScoreUpdated += ScoreSystem_OnScoreUpdated;
        targetScore = (Match3Manager.Instance.WinConditions as SWWinScore).targetScore;
      }
      else
      {
        SendSpecificTileToUI.OnSpecificTileReachedUI += SendSpecificTileToUI_OnSpecificTileReachedUI;
      }

      // For example, targetScore 1000 gives milestones 250, 500, 750 and 1000. Milestones are
      // built only for score goals.
      if (targetScore > 0f)
      {
        scoreMilestones = new float[4];

        scoreMilestones[0] = targetScore / 4f;
        scoreMilestones[1] = (2f * targetScore) / 4f;
        scoreMilestones[2] = (3f * targetScore) / 4f;
        scoreMilestones[3] = targetScore;
      }

    }
    /// <summary>
    /// Blending runs before ApplyParams, so the transform and Animator get this frame's values.
    /// </summary>
    private void Update()
    {
      BlendToAnimationState(clonedAnimState);

      ApplyParams();
    }

    /// <summary>
    /// Unsubscribes from both handlers that may have been attached. The timers are cancelled only
    /// while the StarWarsUtils singleton still exists and this object has not been destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
      base.OnDestroy();
      Match3Logic.OnWinGame -= HandleOnWinGame;
      Match3Logic.OnStableBoard -= HandleOnStableBoard;
      SendSpecificTileToUI.OnSpecificTileReachedUI -= SendSpecificTileToUI_OnSpecificTileReachedUI;
      ScoreSystem.OnScoreUpdated -= ScoreSystem_OnScoreUpdated;
      if (Singleton<StarWarsUtils>.IsInstanceValid && this != null)
      {
        Singleton<StarWarsUtils>.Instance.CancelInvoke(this, DoBounce);
        Singleton<StarWarsUtils>.Instance.CancelInvoke(this, DoLookAtCameraWorried);
      }
    }


    #region Handle Events
    /// <summary>
    /// Checks milestones in order and reacts to the first one the score has passed, then stops.
    /// With milestones 250/500/750/1000, a jump to 600 fires once for 250, and the next update
    /// fires for 500.
    /// </summary>
    private void ScoreSystem_OnScoreUpdated()
    {
      for (int i = 0; i < scoreMilestones.Length; i++)
      {
        if (Match3Manager.Instance.scoreSystem.Score > scoreMilestones[i])
        {
          scoreMilestones[i] = float.MaxValue;
          DoLookAtCameraHappy();
          break;
        }
      }
    }

    /// <summary>
    /// Reacts happily only for tile types 3 and 4.
    /// </summary>
    public void HandleOnDirectionalDestroyed(AbstractTile tile)
    {
      if (tile.tileType == 3 || tile.tileType == 4)
      {
        DoLookAtCameraHappy();
      }
    }

    /// <summary>
    /// Reacts happily only for tile type 1.
    /// </summary>
    public void HandleOnBombDestroyed(AbstractTile tile)
    {
      if (tile.tileType == 1)
      {
        DoLookAtCameraHappy();
      }
    }

    /// <summary>
    /// Reacts only when the tile was sent to the first goal frame's SendSpecificTileToUI, not to
    /// other goal frames.
    /// </summary>
    private void SendSpecificTileToUI_OnSpecificTileReachedUI(SendSpecificTileToUI arg1, AbstractTile arg2)
    {
      if (Singleton<SWGame>.Instance.UI.goalFrames[0].GetComponent<SendSpecificTileToUI>() == arg1)
      {
        DoLookAtCameraHappy();
      }
    }
    
    private void HandleOnWinGame()
    {
      ChangeStateToWin();
    }

    /// <summary>
    /// With 10 or fewer moves left, the actor enters HardTime unless it has already won, then
    /// deepens the hard-time pose. With more moves left, it returns to Idle unless it is already
    /// there or has won. No handler here moves the actor out of Win.
    /// </summary>
    private void HandleOnStableBoard()
    {
      if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves <= 10)
      {
        if (fsm.GetCurrentState() != hardTimeState && fsm.GetCurrentState() != winState)
        {
          ChangeStateToHardTime();
        }
        if (fsm.GetCurrentState() == hardTimeState)
        {
          ProgressiveHardTime();
        }
      }
      else
      {
        if (fsm.GetCurrentState() != idleState && fsm.GetCurrentState() != winState)
        {
          ChangeStateToIdle();
        }
      }
    }

    #endregion


    #region Hard Time State
    /// <summary>
    /// Moves the blend target's position from the idle pose toward the hard-time pose as moves run
    /// out. 10 or 9 moves give 0.5, 8 gives 0.6, 7 gives 0.7, 6 gives 0.8, and 5 or fewer give 1.
    /// </summary>
    private void ProgressiveHardTime()
    {
      float hardTimeBlendFactor = 1f;

      if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 8)
      {
        hardTimeBlendFactor = 0.5f;
      }
      else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 7)
      {
        hardTimeBlendFactor = 0.6f;
      }
      else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 6)
      {
        hardTimeBlendFactor = 0.7f;
      }
      else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 5)
      {
        hardTimeBlendFactor = 0.8f;
      }
      else if ((Match3Manager.Instance.LoseCondition as LoseMoves).RemainingMoves > 4)
      {
        hardTimeBlendFactor = 1f;
      }

      // Only the clone's position changes, so depth and tilt keep the hard-time values.
      clonedAnimState.position = Mathf.Lerp(animIdleState.position, animHardTimeState.position, hardTimeBlendFactor);
    }

    #endregion

    #region State methods

    public void ChangeStateToOut(Hashtable hashtable = null)
    {
      fsm.ChangeState(outState, hashtable);
    }

    /// <summary>
    /// The audio events fire after the FSM change, so they follow IdleState.Enter's idle loop
    /// event.
    /// </summary>
    public void ChangeStateToIdle(Hashtable hashtable = null)
    {
      fsm.ChangeState(idleState, hashtable);
      AudioEventsBroadcaster.SendAudioEvent(goToIdleAudioEvent, MasterSoundManager.EventOption.PLAY);
      AudioEventsBroadcaster.SendAudioEvent(acelerateAudioEvent, MasterSoundManager.EventOption.PLAY);
    }

    public void ChangeStateToHardTime(Hashtable hashtable = null)
    {
      fsm.ChangeState(hardTimeState, hashtable);
      AudioEventsBroadcaster.SendAudioEvent(decelerateAudioEvent, MasterSoundManager.EventOption.PLAY);
    }

    public void ChangeStateToWin(Hashtable hashtable = null)
    {
      fsm.ChangeState(winState, hashtable);
      // Plays one random entry from goToWinAudioEvents.
      AudioEventsBroadcaster.SendAudioEvent(goToWinAudioEvents[Random.Range(0, goToWinAudioEvents.Length)], MasterSoundManager.EventOption.PLAY);
    }
    #endregion

    #region Animation States

    /// <summary>
    /// Copies field by field so later edits to the result never reach the authored inspector state.
    /// </summary>
    private RunningState CloneRunningState(RunningState state)
    {
      return new RunningState
      {
        depth = state.depth,
        tilt = state.tilt,
        position = state.position
      };
    }

    /// <summary>
    /// Setting both references together resets any zig-zag or hard-time changes that were made to
    /// the previous clone.
    /// </summary>
    public void ChangeCurrentAnimState(RunningState _state)
    {
      currentAnimState = _state;
      clonedAnimState = CloneRunningState(_state);
    }

    /// <summary>
    /// Each value moves a Time.deltaTime fraction of the remaining gap per frame, easing out as it
    /// nears the target, and stops once within 0.01. At 60 fps a gap of 0.3 shrinks by about 0.005
    /// in the first frame.
    /// </summary>
    private void BlendToAnimationState(RunningState _state)
    {
      if (Mathf.Abs(positionValue - _state.position) > 0.01f)
      {
        positionValue = Mathf.Lerp(positionValue, _state.position, Time.deltaTime);
      }
      if (Mathf.Abs(depthValue - _state.depth) > 0.01f)
      {
        depthValue = Mathf.Lerp(depthValue, _state.depth, Time.deltaTime);
      }

      // Compares squared lengths, so the blend runs only when the length of the tilt differs from
      // the target's.
      if (Mathf.Abs(tilt.sqrMagnitude - _state.tilt.sqrMagnitude) > 0.01f)
      {
        tilt = Vector2.Lerp(tilt, _state.tilt, Time.deltaTime);
      }

      TiltFromDepthVariation(_state);
    }

    /// <summary>
    /// Sets the target tilt's y from the distance still to travel in depth, which tips the head
    /// toward the movement. With multiplier 1.5, target depth 0.6 and current 0.4, tilt.y becomes
    /// 0.3, falling to 0 as the actor arrives.
    /// </summary>
    private void TiltFromDepthVariation(RunningState _state)
    {
      _state.tilt = new Vector2(_state.tilt.x, tiltByDepthChangeMultiplier * (_state.depth - depthValue));
    }

    /// <summary>
    /// Snaps the values with no blending; only OutState uses this.
    /// </summary>
    private void ApplyAnimationState(RunningState _state)
    {
      positionValue = _state.position;
      depthValue = _state.depth;
      tilt = _state.tilt;
    }

    /// <summary>
    /// Converts the normalized values to world space. The corners are read every frame, so moving a
    /// corner transform moves the actor's range.
    /// </summary>
    private void ApplyParams()
    {
      newX = Mathf.Lerp(leftCorner.position.x, rightCorner.position.x, positionValue);

      newZ = Mathf.Lerp(frontCorner.position.z, backCorner.position.z, depthValue);

      myTransform.position = new Vector3(newX, myTransform.position.y, newZ);

      // Depth 0 gives scale 1, depth 1 gives scale 0.5, and depth 0.5 gives 0.75, so farther means
      // smaller.
      myTransform.localScale = Vector3.one * Mathf.Lerp(1f, 0.5f, depthValue);

      if (!string.IsNullOrEmpty(xTiltAnimParam))
      {
        myAnimator.SetFloat(xTiltAnimParam, tilt.x);
      }

      if (!string.IsNullOrEmpty(zTiltAnimParam))
      {
        myAnimator.SetFloat(zTiltAnimParam, tilt.y);
      }
    }

    #endregion

    #region Move Actions

    /// <summary>
    /// For the first three bounces the variation is drawn from 0–2, since the integer Random.Range
    /// excludes its upper bound. The fourth bounce draws 3 or 4 and resets the counter, so the
    /// cycle repeats every four bounces.
    /// </summary>
    public void DoBounce()
    {
      bounceCounter++;

      int randomFlyVariation;
      if (bounceCounter <= 3)
      {
        randomFlyVariation = Random.Range(0, 3);
      }
      else
      {
        randomFlyVariation = Random.Range(3, 5);
        bounceCounter = 0;
      }

      if (!string.IsNullOrEmpty(bounceAltAnimEvent))
      {
        myAnimator.SetFloat(bounceAltAnimEvent, randomFlyVariation);
      }

      if (!string.IsNullOrEmpty(bounceAnimEvent))
      {
        myAnimator.SetTrigger(bounceAnimEvent);
      }

      // Reschedules itself, so bouncing continues until OnDestroy cancels it.
      Singleton<StarWarsUtils>.Instance.Invoke(this, DoBounce, Random.Range(bounceFrequency.x, bounceFrequency.y), false);
    }

    /// <summary>
    /// Sets Match Variation to 0 before the worried trigger and plays a random worried audio event.
    /// </summary>
    private void DoLookAtCameraWorried()
    {
      myAnimator.SetFloat("Match Variation", 0f);
      myAnimator.SetTrigger(worriedAnimEvent);
      AudioEventsBroadcaster.SendAudioEvent(worriedAudioEvents[Random.Range(0,worriedAudioEvents.Length)], MasterSoundManager.EventOption.PLAY);
    }

    /// <summary>
    /// Picks a variation 0–2 for the happy animation and plays a random happy audio event.
    /// </summary>
    private void DoLookAtCameraHappy()
    {
      int randomFlyVariation = Random.Range(0, 3);

      if (!string.IsNullOrEmpty(happyVariations))
      {
        myAnimator.SetFloat(happyVariations, randomFlyVariation);
      }

      if (!string.IsNullOrEmpty(happyAnimEvent))
      {
        myAnimator.SetTrigger(happyAnimEvent);
      }

      AudioEventsBroadcaster.SendAudioEvent(happyAudioEvents[Random.Range(0, happyAudioEvents.Length)], MasterSoundManager.EventOption.PLAY);
    }

    /// <summary>
    /// HardTimeState starts this on Enter and stops it on Exit.
    /// </summary>
    public void InvokeRepeatingLookAtCamera()
    {
      Singleton<StarWarsUtils>.Instance.InvokeRepeating(this, DoLookAtCameraWorried, 2f, 3f);
    }

    public void CancelInvokeRepeatingLookAtCamera()
    {
      Singleton<StarWarsUtils>.Instance.CancelInvoke(this, DoLookAtCameraWorried);
    }

    Coroutine zigzagRoutine;

    public void StartZigZag()
    {
      zigzagRoutine = StartCoroutine(DoZigZag());
    }

    /// <summary>
    /// Alternates between two phases. At rest (clone depth equal to the authored depth), it waits
    /// zigZagWaitTime, picks a random depth from zigZagDepth and triggers the BigRock moving group.
    /// Away from rest, it waits zigZagTime and returns to the authored depth. Update does the
    /// actual easing between them.
    /// </summary>
    private IEnumerator DoZigZag()
    {
      while (true)
      {
        if (clonedAnimState.depth == currentAnimState.depth)
        {
          yield return new WaitForSeconds(Random.Range(zigZagWaitTime.x, zigZagWaitTime.y));

          clonedAnimState.depth = Random.Range(zigZagDepth.x, zigZagDepth.y);

          RunningController.TriggerMovingGroup("BigRock");
        }
        else
        {
          yield return new WaitForSeconds(Random.Range(zigZagTime.x, zigZagTime.y));
          clonedAnimState.depth = currentAnimState.depth;
        }


      }
    }

    /// <summary>
    /// Stops the coroutine started by the last StartZigZag; the clone keeps whatever depth it had.
    /// </summary>
    public void StopZigZag()
    {
      if (zigzagRoutine != null)
      {
        StopCoroutine(zigzagRoutine);
      }
    }
    #endregion

    #region Puntual Process Methods

    /// <summary>
    /// Registers the four serialized state instances with a new FSM owned by this controller.
    /// </summary>
    private void InitFSM()
    {
      fsm = FSM.CreateFSM(this);
      fsm.fsmName = "Runner FSM";

      fsm.AddFSMState(new FSM.FSMState[] { outState, idleState, hardTimeState, winState });
    }
    #endregion

    /// <summary>
    /// A pose: normalized position and depth plus head tilt. FSM states choose one of these as the
    /// blend target.
    /// </summary>
    [System.Serializable]
    public class RunningState
    {
      [Range(0, 1)]
      public float position;
      [Range(0, 1)]
      public float depth;
      public Vector2 tilt;
    }

    #region Fsm State Defs
    /// <summary>
    /// Initial state; entering it snaps the actor to animOutState instead of blending.
    /// </summary>
    [System.Serializable]
    public class OutState : FSM.FSMState
    {
      private ActorRunnerController myOwner;

      public OutState()
      {
      }

      /// <summary>
      /// Caches the owner cast to this controller so Enter can reach its poses.
      /// </summary>
      public override void Init()
      {
        base.Init();
        myOwner = owner as ActorRunnerController;
      }

      public override void Enter(Hashtable _parameters)
      {
        base.Enter(_parameters);

        myOwner.ApplyAnimationState(myOwner.animOutState);
      }
    }

    [System.Serializable]
    public class IdleState : FSM.FSMState
    {
      private ActorRunnerController myOwner;

      public IdleState()
      {

      }

      public override void Init()
      {
        base.Init();
        myOwner = owner as ActorRunnerController;
      }

      /// <summary>
      /// Blends toward the idle pose, optionally starts zig-zag, and starts the idle audio loop,
      /// which Exit stops.
      /// </summary>
      public override void Enter(Hashtable _parameters)
      {
        base.Enter(_parameters);

        myOwner.ChangeCurrentAnimState(myOwner.animIdleState);

        if (myOwner.doZigZag)
        {
          myOwner.StartZigZag();
        }

        AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.PLAY);
      }

      public override void OnDestroy()
      {
        AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
        base.OnDestroy();
      }

      /// <summary>
      /// Stopping zig-zag here keeps the coroutine from changing clone depth after another state
      /// has taken over.
      /// </summary>
      public override void Exit(FSM.FSMState _nextState)
      {
        myOwner.StopZigZag();

        AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
        base.Exit(_nextState);
      }
    }

    [System.Serializable]
    public class HardTimeState : FSM.FSMState
    {
      private ActorRunnerController myOwner;

      public HardTimeState()
      {

      }

      public override void Init()
      {
        base.Init();
        myOwner = owner as ActorRunnerController;
      }

      /// <summary>
      /// Blends toward the hard-time pose and starts the repeating worried looks;
      /// ProgressiveHardTime then moves the position further as moves run out.
      /// </summary>
      public override void Enter(Hashtable _parameters)
      {
        base.Enter(_parameters);

        myOwner.ChangeCurrentAnimState(myOwner.animHardTimeState);

        myOwner.InvokeRepeatingLookAtCamera();

        AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.PLAY);
      }

      public override void OnDestroy()
      {
        AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
        base.OnDestroy();
      }

      /// <summary>
      /// Cancels the worried looks so they do not continue into Idle or Win.
      /// </summary>
      public override void Exit(FSM.FSMState _nextState)
      {
        myOwner.CancelInvokeRepeatingLookAtCamera();

        AudioEventsBroadcaster.SendAudioEvent(myOwner.idleloopAudioEvent, MasterSoundManager.EventOption.STOP);
        base.Exit(_nextState);
      }
    }

    [System.Serializable]
    public class WinState : FSM.FSMState
    {
      private ActorRunnerController myOwner;

      public WinState()
      {

      }

      public override void Init()
      {
        base.Init();
        myOwner = owner as ActorRunnerController;
      }

      /// <summary>
      /// Only changes the blend target; no timers or zig-zag start here.
      /// </summary>
      public override void Enter(Hashtable _parameters)
      {
        base.Enter(_parameters);

        myOwner.ChangeCurrentAnimState(myOwner.animWinState);
      }
    }
    #endregion
  }
}
