/*
 * Drives a trash-compactor wall through an Animator float, and plays the shaking, character,
 * particle and sound cues whenever the wall is sent somewhere new. ConfigWall sets the start
 * position and step size from a row count. DoBoardAnim, MoveWall and the move handler advance a
 * stored position by one step, capped at lastStep, and MoveTo records it as a target. Update then
 * eases the displayed value toward that target each frame and disables itself on arrival. The
 * objective-panel event plays a delayed voice cue.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class WallController : MonoBehaviour
{
    #region Members

    public Animator leftGarbageAnimator;
    public Animator rightGarbageAnimator;
    public Animator lukeAnimator;
    public Animator chewieAnimator;
    public Animator hanAnimator;
    public Animator leiaAnimator;
    
    public bool linearMovement = true;
    public float speed = 5f;

    protected Animator myAnimator;
    protected float targetValue;
    protected float currentValue;

    protected float wallCurrentPosition;
    
    public WallConfig myWallConfig;

    /// <summary>
    /// Default of -1 with no other use in this class.
    /// </summary>
    protected int lastPlayed = -1;
   
    [System.Serializable]
    public class WallEffect
    {
        public ParticleSystem particles;
        public float timeToDestroy = 1f;
    }

    [System.Serializable]
    public struct WallConfig
    {
        /// <summary>
        /// The remaining fields are wall positions on the same 0..1 scale as the Animator's "Move"
        /// float.
        /// </summary>
        public CustomAspectRatio.Type aspectRatio;
        
        [Range(0.0f, 0.5f)]
        public float wallIncrement;
        
        [Range(0.0f, 0.5f)]
        public float firstWallIncrement;
        
        [Range(0f, 1f)]
        public float firstStep;
        
        [Range(0f, 1f)]
        public float lastStep;
    }
    #endregion
    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so the Animator
        // reference can be serialized before play.
        myAnimator = GetComponent<Animator>();
    }
   
    public void ConfigWall(int minRows, int maxRows, int steps)
    {
        var totalRows = 9;
        // Example: maxRows 6 gives 1 - 6/9 ≈ 0.333. With steps 3, each increment is (1 - 0.333) /
        // 3 ≈ 0.222, so three moves reach 1.
        var firstStep = (1f - ((float)maxRows / (float)totalRows));
        var lastStep = 1f;
        var stepDifference = (lastStep - firstStep) / steps;

        myWallConfig = new WallConfig();
        myWallConfig.firstStep = firstStep;
        myWallConfig.lastStep = lastStep;
        myWallConfig.wallIncrement = stepDifference;
        myWallConfig.firstWallIncrement = stepDifference;
        
        // Snaps straight to the first step with no animation or cues.
        ForceSetPosition(myWallConfig.firstStep);
    }
    
    public float GetCurrentValue()
    {
        // Returns the destination, not the value being shown mid-move.
        return targetValue;
    }
    
    private void Start()
    {
        // Fallback for when Reset never ran.
        if (myAnimator == null)
        {
            myAnimator = GetComponent<Animator>();
        }
        
        Match3Logic.OnShowObjectivePanel += HandleOnShowObjectiveMatch3Engine;
    }

    public void DoBoardAnim()
    {
        // The shared firstStep flag means only the first advance uses firstWallIncrement. Later
        // advances use wallIncrement, and the result is capped at lastStep.
        if (!firstStep)
        {
            wallCurrentPosition = Mathf.Clamp(myWallConfig.firstWallIncrement + wallCurrentPosition, 0f, myWallConfig.lastStep);
            firstStep = true;
        }
        else
        {
            wallCurrentPosition = Mathf.Clamp(myWallConfig.wallIncrement + wallCurrentPosition, 0f, myWallConfig.lastStep);
        }
        MoveTo(wallCurrentPosition);
    }
    
    private void HandleOnShowObjectiveMatch3Engine()
    {
        StartCoroutine(DelayedPlayVoice(5f));
    }

    protected AudioSource currentWallAudioSource;
    protected AudioSource currentCharacterAudioSource;

    private IEnumerator DelayedPlayVoice(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        AudioEventsBroadcaster.SendAudioEvent(
            "CompactorCharacters", MasterSoundManager.EventOption.PLAY, null);
        Debug.Log("VOICE PLAYED!!!!!!!!", Color.cyan);
    }

    void OnDestroy()
    {
        Match3Logic.OnShowObjectivePanel -= HandleOnShowObjectiveMatch3Engine;
        TrashCompactorBoardController.OnWallShouldMove -= HandleOnWallShouldMove;
    }

    private bool firstStep = false;
    private  void HandleOnWallShouldMove(int turn)
    {
        if (!firstStep)
        {
            wallCurrentPosition = Mathf.Clamp(myWallConfig.firstWallIncrement + wallCurrentPosition, 0f, myWallConfig.lastStep);
            firstStep = true;
        }
        else
        {
            wallCurrentPosition = Mathf.Clamp(myWallConfig.wallIncrement + wallCurrentPosition, 0f, myWallConfig.lastStep);
        }
        MoveTo(wallCurrentPosition);
    }

    private void Update()
    {
        if (linearMovement)
        {
            if (currentValue < targetValue)
            {
                // Clamping to the target prevents overshoot. Example: speed 5 at a 0.02 s frame
                // moves 0.1 per frame.
                currentValue = Mathf.Clamp(currentValue + speed * Time.deltaTime, currentValue, targetValue);
            }
            else
            {
                currentValue = Mathf.Clamp(currentValue - speed * Time.deltaTime, targetValue, currentValue);
            }
        }
        else
        {
            // Eases by a fraction of the remaining gap. Mathf.Lerp clamps that fraction to 1, so a
            // large speed*deltaTime jumps straight to the target.
            currentValue = Mathf.Lerp(currentValue, targetValue, speed * Time.deltaTime);
        }
        SetPosition(currentValue);
        if (Mathf.Approximately(currentValue, targetValue))
        {
            // Stops per-frame work until MoveTo or ForceSetPosition enables the component again.
            enabled = false;
            leftGarbageAnimator.SetBool("Shaking", false);
            rightGarbageAnimator.SetBool("Shaking", false);
        }
    }
    
    public WallEffect LeftWallEffect;
    public WallEffect RigthWallEffect;
    public void MoveTo(float value)
    {
        // Re-enables Update so the animation toward the new target can run.
        enabled = true;
        targetValue = value;
        leftGarbageAnimator.SetBool("Shaking", true);
        rightGarbageAnimator.SetBool("Shaking", true);
        lukeAnimator.SetTrigger("Move");
        chewieAnimator.SetTrigger("Move");
        hanAnimator.SetTrigger("Move");
        leiaAnimator.SetTrigger("Move");
        
        DoRightWallEffect();
        DoLeftWallEffect();
        
        AudioEventsBroadcaster.SendAudioEvent(
            "CompactorWall", MasterSoundManager.EventOption.PLAY, null);
        AudioEventsBroadcaster.SendAudioEvent(
            "CompactorTilesBreak", MasterSoundManager.EventOption.PLAY, null);

        // The voice starts whenever no character source is set or it is not currently playing.
        if (currentCharacterAudioSource == null 
            || currentCharacterAudioSource != null
            && !currentCharacterAudioSource.isPlaying)
        {
            StartCoroutine(DelayedPlayVoice(0f));
        }
    }

    private void ForceSetPosition(float value)
    {
        // Update runs once, finds current equal to target, then disables itself and clears
        // shaking.
        enabled = true;
        wallCurrentPosition = value;
        targetValue = value;
        currentValue = value;
        SetPosition(value);
    }

    private void SetPosition(float value)
    {
        myAnimator.SetFloat("Move", value);
    }

    public void Block()
    {
        // Retargets to the value currently shown, halting the wall where it is while still playing
        // every cue.
        MoveTo(currentValue);
    }

    public void MoveWall()
    {
        HandleOnWallShouldMove(0);
    }

    public void ResetWall()
    {
        // The firstStep flag is left set, so the next advance uses wallIncrement.
        wallCurrentPosition = 0;
        MoveTo(wallCurrentPosition);
    }

    private void DoLeftWallEffect()
    {
        DoWallEffect(LeftWallEffect);
    }

    private void DoRightWallEffect()
    {
        DoWallEffect(RigthWallEffect);
    }

    private void DoWallEffect(WallEffect effect)
    {
        if (effect != null && effect.particles != null)
        {
            // Turning the object off and back on reactivates it even if it was already active. A
            // delayed call through the shared helper hides it after timeToDestroy seconds.
            effect.particles.gameObject.SetActive(false);
            effect.particles.gameObject.SetActive(true);
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(effect.timeToDestroy, () =>
            {
                effect.particles.gameObject.SetActive(false);
            });
        }
    }
}
