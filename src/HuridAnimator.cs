/*
 * Drives the Hurid's platform-hopping animations on the match-3 board. Setup needs two
 * asynchronous paths to finish, in either order. InitCustomRenderer loads the target and crack
 * effects one after the other, and the board-finished-setup event loads one platform per path
 * position. Each path sets a flag, and only when both are set is the renderer marked initialised.
 * Animation events then read the current and next board pieces from temporal data, pick a short or
 * long jump, move the target marker and reposition the two platforms. Platforms open by tweening
 * their X scale from zero.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System.Collections.Generic;
using UnityEngine;

//<summary>
// This component manages all the Hurid animations...
//</summary>
public class HuridAnimator : CharacterAnimator
{
    #region Inspector Variables

    [Header("Animations")]
    public string jumpShortTrigger = "jumpShort";
    public string jumpLongTrigger = "jumpLong";
    public string walkTrigger = "walk";

    [Header("Audio")]
    public string jumpAudioKey = "Hurid_Jump";
    public string landAudioKey = "Hurid_Land";

    [Header("Particles And Effects")]
    public string bundleName = "characters/hurid-327";
    public string plataformPrefabName = "HuridEffect";
    public string targetEffetPreafabName = "Hurid_Target_Effect";
    public string crackEffectPrefabName = "Hurid_Crack_Effect";

    /// <summary>
    /// Animator bool on the target effect; JumpStartAnim turns it on and UpdateTargetEffect clears
    /// it after a delay.
    /// </summary>
    private string targetEffetFastKey = "fast";
    private BoardEffect targetEffect;
    private Animator targetEffectAnim;
    private BoardEffect crackEffect;

    /// <summary>
    /// Duration in seconds of the X-scale tween when a platform opens or closes.
    /// </summary>
    private float timeToPlatformActive = 0.5f;
    /// <summary>
    /// The first two platforms to finish loading become current and next; any later ones are only
    /// placed and opened.
    /// </summary>
    private BoardEffect platformCurrent;
    private BoardEffect platformNext;

    #endregion

    private Vector2 lastBoard = new Vector2(-1, -1);

    /// <summary>
    /// True until the first JumpEndAnim; while true, UpdatePlatformEffects places both platforms
    /// unconditionally.
    /// </summary>
    bool firstExecute = true;

    /// <summary>
    /// Board pieces read from temporal data, with (-1,-1) meaning unset; currentPos and nextPos
    /// instead hold where the two platforms sit.
    /// </summary>
    Vector2 currenBoard = new Vector2(-1, -1);
    Vector2 currentPos = new Vector2(-1, -1);
    Vector2 nextBoard = new Vector2(-1, -1);
    Vector2 nextPos = new Vector2(-1, -1);
    string jumpKey = "";

    private bool initCustomRendererProcessed = false;
    private bool boardFinishedSetupProcessed = false;

    public override void InitController(Character _character)
    {
        base.InitController(_character);
        // The event is static, so OnDestroy removes this handler again to drop the event's
        // reference to this component.
        AbstractBoardRenderer.OnBoardFinishedSetup += HandleOnBoardFinishedSetup;
    }
    protected override void InitCustomRenderer()
    {
        // The crack effect is requested only after the target effect arrives. If either comes back
        // null, the flag stays false and the renderer is never marked initialised.
        InstantiateBoardEffect(bundleName, targetEffetPreafabName, (effect) =>
        {
            if (effect != null)
            {
                targetEffect = effect;
                targetEffectAnim = targetEffect.GetComponent<Animator>();

                InstantiateBoardEffect(bundleName, crackEffectPrefabName, (effect2) =>
                {
                    if (effect2 != null)
                    {
                        crackEffect = effect2;
                        initCustomRendererProcessed = true;
                        CheckProcessedConfiguration();
                    }
                    else
                    {
                        Debug.LogError(crackEffectPrefabName + " is null");
                    }
                });
            }
            else
            {
                Debug.LogError(targetEffetPreafabName + " is null");
            }
        });
    }
    private void OnDestroy()
    {
        base.DestroyController();
        AbstractBoardRenderer.OnBoardFinishedSetup -= HandleOnBoardFinishedSetup;
    }

    private void CheckProcessedConfiguration()
    {
        if (initCustomRendererProcessed && boardFinishedSetupProcessed)
        {
            wasRendererInitializated = true;
        }
    }

    public void HandleOnBoardFinishedSetup(AbstractBoardRenderer sender)
    {
        // With a null or empty path no platform is requested, and boardFinishedSetupProcessed is
        // never set.
        List<Vector2> positions = GetTemporalData<List<Vector2>>(AbstractAction.boardPathKey, null);

        if (positions != null && positions.Count > 0)
        {
            Vector2 sizePos = MyCharacter.Animator.sizeOnBoard;

            // Counts outstanding load callbacks. It drops on success and failure alike, so the
            // last callback to arrive sets the flag, whatever the order; with three positions it
            // goes 3, 2, 1, 0 and then the flag is set.
            int completedList = positions.Count;

            foreach (Vector2 pos in positions)
            {
                InstantiateBoardEffect(bundleName, plataformPrefabName, (platform) =>
                {
                    if (platform != null)
                    {
                        // pos is the foreach variable, captured per iteration, so each callback
                        // places its own platform.
                        platform.SetOnBoard(pos, sizePos);
                        OpenPlatform(platform);

                        if (platformCurrent == null)
                        {
                            platformCurrent = platform;
                        }
                        else if (platformNext == null)
                        {
                            platformNext = platform;
                        }
                    }
                    else
                    {
                        Debug.LogError(plataformPrefabName + " is null");
                    }

                    completedList--;
                    if (completedList == 0)
                    {
                        boardFinishedSetupProcessed = true;
                        CheckProcessedConfiguration();
                    }
                });
            }
        }
    }

    #region Public Methods

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void CreatePlatforms()
    {
        MyAnimator.SetBool(walkTrigger,false);
        MyAnimator.SetBool(jumpShortTrigger, false);
        MyAnimator.SetBool(jumpLongTrigger, false);
        // Needs both platforms assigned, because UpdatePositions reads their BoardPos.
        UpdatePositions();
        UpdatePlatformEffects();
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void WalkAnim()
    {
        MyAnimator.SetBool(walkTrigger,true);
        MyAnimator.SetBool(jumpShortTrigger, false);
        MyAnimator.SetBool(jumpLongTrigger, false);
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void JumpStartAnim()
    {
        UpdatePositions();
        AudioEventsBroadcaster.SendAudioEvent(jumpAudioKey, MasterSoundManager.EventOption.PLAY);

        // Chooses the jump by board distance: (0,0) to (4,0) is 4, above 3, so long; (0,0) to
        // (2,2) is about 2.83, so short.
        float dist = Vector2.Distance(currenBoard, nextBoard);

        if (dist > 3)
        {
            // long jump
            jumpKey = jumpLongTrigger;
        }
        else
        {
            // short jump
            jumpKey = jumpShortTrigger;
        }

        MyAnimator.SetTrigger(jumpKey);

        if (targetEffectAnim != null)
        {
            // Switches the target marker to its fast state for the jump; UpdateTargetEffect
            // switches it back.
            targetEffectAnim.SetBool(targetEffetFastKey,true);
        }

        UpdatePlatformEffects();
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void JumpEndAnim()
    {
        UpdatePositions();
        MyAnimator.SetBool(walkTrigger, false);
        UpdateTargetEffect();
        // From here on, platforms move only when the swap check in UpdatePlatformEffects holds.
        firstExecute = false;
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void IdleAnim()
    {
        MyAnimator.SetBool(walkTrigger, false);
    }

    #endregion

    private void UpdatePositions()
    {
        // Board pieces come from temporal data with a (-1,-1) default. Platform positions come
        // from the platforms themselves, so both platforms must already be assigned.
        currenBoard = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.currentBoardPiece, new Vector2(-1,-1));
        currentPos = platformCurrent.BoardPos;
        nextBoard = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.nextBoardPiece, new Vector2(-1, -1));
        nextPos = platformNext.BoardPos;
    }

    private void UpdateTargetEffect()
    {
        if (targetEffect != null && targetEffectAnim != null)
        {
            // The next board piece is read when the 1.5 s delay ends, not at call time, so the
            // marker lands on whatever value is stored then.
            StarWarsUtils.Instance.DoAfterSeconds(1.5f, () =>
            {
                targetEffectAnim.SetBool(targetEffetFastKey, false); // "fast"

                Vector2 nextPosition = GetTemporalData(AbstractAction.AbstractActionData.ActionKey.nextBoardPiece, new Vector2(-1, -1));
                Vector2 sizePos = MyCharacter.Animator.sizeOnBoard;
                targetEffect.SetOnBoard(nextPosition, sizePos, false);
            });
        }
    }

    public void UpdateCrackEffect()
    {
        if(crackEffect != null && MyCharacter != null)
        {
            // (-1,-1) on the current platform means there is no landing spot, so neither sound nor
            // crack plays.
            if (!platformCurrent.BoardPos.Equals(new Vector2(-1, -1)))
            {
                AudioEventsBroadcaster.SendAudioEvent(landAudioKey, MasterSoundManager.EventOption.PLAY);

                // Crack size comes from temporal data, defaulting to (1,1).
                Vector2 sizePos = GetTemporalData<Vector2>(AbstractAction.AbstractActionData.ActionKey.boardSize,new Vector2(1,1));
                crackEffect.gameObject.SetActive(false); // To make sure the particle begins from scratch
                crackEffect.gameObject.SetActive(true);

                BoardData data = Match3Manager.Instance.boardData;
                // Placed at the current board piece from the last UpdatePositions call, then
                // hidden again 1.5 s later.
                crackEffect.SetOnBoard(currenBoard, sizePos);

                StarWarsUtils.Instance.DoAfterSeconds(1.5f, () =>
                {
                    crackEffect.gameObject.SetActive(false);
                });
            }
        }
    }

    private void UpdatePlatformEffects()
    {
        Vector2 sizePos = MyCharacter.Animator.sizeOnBoard;
        // Repositions both platforms on the first run, or when each platform sits on the other's
        // board piece. For example, with current (2,3) and next (2,5), a platformCurrent at (2,5)
        // and a platformNext at (2,3) pass the check and are moved.
        if (firstExecute || (currentPos.Equals(nextBoard) && nextPos.Equals(currenBoard)))
        {
            platformCurrent.SetOnBoard(currenBoard, sizePos);
            platformNext.SetOnBoard(nextBoard, sizePos);
        }
    }

    private void ClosePlatform(BoardEffect effect, System.Action OnClosed = null)
    {
        if (effect != null)
        {
            // Only scales X to zero over timeToPlatformActive; the object stays active.
            effect.transform.DOScaleX(0, timeToPlatformActive).OnComplete(() =>
            {
                // OnComplete
                if (OnClosed != null)
                {
                    OnClosed();
                }
            });
        }
    }

    private void OpenPlatform(BoardEffect effect, System.Action OnOpened = null)
    {
        // Activates the effect, sets its X scale to zero while keeping Y and Z, and tweens X back
        // to the value it had on entry.
        Vector3 originalScale = effect.transform.localScale;
        effect.gameObject.SetActive(true);
        effect.transform.localScale = new Vector3(0, originalScale.y, originalScale.z);
        effect.transform.DOScaleX(originalScale.x, timeToPlatformActive).OnComplete(() =>
        {
            // OnComplete
            if (OnOpened != null)
            {
                OnOpened();
            }
        });
    }

    bool IsLikePrevOrNull(Vector2 boardPiecePos)
    {
        // True only when the position is not the (-1,-1) sentinel and equals lastBoard.
        return !boardPiecePos.Equals(new Vector2(-1, -1)) && boardPiecePos.Equals(lastBoard);
    }
}
