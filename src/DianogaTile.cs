/*
 * A board tile that periodically moves onto another board cell and consumes the tile there. After
 * movesToAttack stable-board moves, MovesListener calls HandleAction. FindTargetAndAttack then
 * waits for a stable board that is not reshuffling and asks the AISearchController for a target.
 * AttackPiece plays a timed sequence that moves this tile onto the target piece and destroys the
 * tile that was there. Ordinary destroy requests only hide the body; a real destruction happens
 * once forceDestruction is set.
 */
using UnityEngine;

using System.Collections.Generic;

using ElmeNex.Core.Utils;

using DG.Tweening;

using System.Collections;
using System;

[PriorizedStableBoard]
public class DianogaTile : SpecialTile {

    [Space(5)] [Header("Dianoga Settings")]

    public int movesToAttack = 1;

    /// <summary>
    /// Hits per life: layers counts down and is reset to the starting value kept in initialLayers
    /// each time a life is lost.
    /// </summary>
    public int layers = 1;
    public int lives = 1;

    [TileType]
    public List<string> validAIPriorities = new List<string>(){ "Pipe" };


    #region Privates

    private AISearchController aiController;

    private SWDianogaRenderer dianogaRenderer;

    private MovesListener movesListener;

    /// <summary>
    /// Set from target selection until the attack's callback runs; FindTargetAndAttack waits while
    /// it is true, so attacks never overlap.
    /// </summary>
    private bool isAttacking;

    /// <summary>
    /// Fixed at init: if lives starts at zero or below, hits never count down and never set
    /// forceDestruction.
    /// </summary>
    private bool hasLives;

    private int initialLayers;

    /// <summary>
    /// Once set, TileDestroy performs a real destruction, and a pending attack finishes without
    /// acting.
    /// </summary>
    private bool forceDestruction;

    #endregion

    public override void InitAfterAttachedToBoard()
    {
        base.InitAfterAttachedToBoard();

        aiController = FindObjectOfType<AISearchController>();

        // The priority is looked up by the type's name string.
        var priority = Match3Manager.Instance.stableBoardPriorityAsset.GetPriority(GetType().ToString());

        movesListener = GetComponent<MovesListener>();

        // Reuse a MovesListener already on the object, otherwise add one.
        if(movesListener == null)
        {
            movesListener = gameObject.AddComponent<MovesListener>();
        }

        movesListener.Init(priority, movesToAttack, false);

        movesListener.OnStableBoardMovesCompleted += HandleAction;

        hasLives = lives > 0;

        initialLayers = layers;
    }

    protected override void Start()
    {
        base.Start();

        // This is a static event. The handler removes itself when it fires, and OnDestroy removes
        // it in case it never fired.
        TurnBoardModificatorController.OnFullTurnModificator += HandleOnFullTurnModificator;
    }

    private void HandleOnFullTurnModificator()
    {
        // One-shot handler: it unsubscribes, then forces a real destroy.
        TurnBoardModificatorController.OnFullTurnModificator -= HandleOnFullTurnModificator;

        forceDestruction = true;
        TileDestroy(true);
    }

    public override void InitComponent()
    {
        base.InitComponent();

        StartCoroutine(GetRenderer());
    }

    IEnumerator GetRenderer()
    {
        // The renderer child is only looked up after graphics load, so dianogaRenderer stays null
        // until then; that is why every animation helper null-checks it.
        while(!tileGraphicController.AreGraphicsLoaded)
        {
            yield return null;
        }

        dianogaRenderer = GetComponentInChildren<SWDianogaRenderer>();

        dianogaRenderer.SetParent(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        TurnBoardModificatorController.OnFullTurnModificator -= HandleOnFullTurnModificator;

        if (movesListener != null)
        {
            movesListener.OnStableBoardMovesCompleted -= HandleAction;
        }
    }

    private void HandleOnNearMatchReceived(AbstractTile tile)
    {
        // Example with layers 2 and lives 1: the first hit leaves layers at 1. The second hit
        // takes layers to 0, so lives drops to 0, layers resets to 2 and forceDestruction is set.
        if(hasLives)
        {
            layers--;

            if(layers <= 0)
            {
                lives--;

                layers = initialLayers;
            }

            if(lives <= 0)
            {
                forceDestruction = true;
            }
        }

        TileDestroy(true);
    }

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        // Without forceDestruction, a destroy request only hides the body, and the tile stays on
        // its piece.
        if(forceDestruction)
        {
            base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
        }
        else
        {
            EnableDiagonaBody(false);
        }
    }

    public override void DestroyGameObject()
    {
        // Removal from outside only hides the body; the object itself stays alive.
        EnableDiagonaBody(false);
    }

    void DoTentacleAnim(AbstractTile tile, Vector3 endVal, float time)
    {
        if (dianogaRenderer != null)
        {
            dianogaRenderer.DoTentacleAnim(tile, endVal, time);
        }
    }

    void DoDownAnim()
    {
        if(dianogaRenderer != null)
        {
            dianogaRenderer.DoDownAnim();
        }
    }

    void DoUpAnim()
    {
        if (dianogaRenderer != null)
        {
            dianogaRenderer.DoUpAnim();
        }
    }

    void EnableDiagonaBody(bool enabled)
    {
        if(dianogaRenderer != null)
        {
            dianogaRenderer.EnableBody(enabled);
        }
    }

    void EnableDiagonaTentacle(bool enabled)
    {
        if (dianogaRenderer != null)
        {
            dianogaRenderer.EnableTentacles(enabled);
        }
    }

    private void HandleAction(Action OnFinish)
    {
        // Unity's overloaded null check is true once the object is destroyed. OnFinish is still
        // invoked, so the listener is not left waiting.
        if (this != null)
        {
            StartCoroutine(FindTargetAndAttack(() =>
            {
                OnFinish?.Invoke();
            }
            ));
        }
        else
        {
            OnFinish?.Invoke();
        }
    }

    IEnumerator FindTargetAndAttack(System.Action OnFinish)
    {
        while (isAttacking || !Match3Manager.Instance.logic.IsBoardStable || Match3Manager.Instance.boardShuffleController.IsBoardReshuffling)
        {
            yield return null;
        }

        if(forceDestruction)
        {
            OnFinish?.Invoke();
            yield break;
        }

        // finish stays true unless an attack starts; then the attack's callback calls OnFinish
        // instead, so it runs exactly once.
        var finish = true;

        if (!isAttacking && aiController != null)
        {
            var target = aiController.GetTarget(validAIPriorities, new AbstractAISearch.AISearchData(true));

            if (target != null && !target.IsNull)
            {
                var targetTile = target.Tile;

                if (targetTile != null)
                {
                    var targetPiece = targetTile.BoardPiece as Match3BoardPiece;

                    // Falling is turned off on the target piece during the attack and restored to
                    // its earlier value in the callback.
                    var cachedAllowTileFalling = targetPiece.AllowTileFalling;

                    finish = false;
                    isAttacking = true;
                    targetTile.cantBeTarget = true;

                    targetPiece.AllowTileFalling = false;

                    StartCoroutine(AttackPiece(targetTile.BoardPiece, () =>
                    {
                        targetPiece.AllowTileFalling = cachedAllowTileFalling;

                        targetTile.cantBeTarget = false;

                        isAttacking = false;

                        OnFinish?.Invoke();
                    }
                    ));
                }
                else
                {
                    // If the target has no tile, the empty piece itself is attacked.
                    var piece = target.Piece;

                    if (piece != null)
                    {
                        finish = false;
                        isAttacking = true;
                        (piece as Match3BoardPiece).cantBeTarget = true;

                        StartCoroutine(AttackPiece(piece, () =>
                        {
                            (piece as Match3BoardPiece).cantBeTarget = false;

                            isAttacking = false;

                            OnFinish?.Invoke();
                        }
                        ));
                    }
                }
            }
        }

        if(finish)
        {
            OnFinish?.Invoke();
        }
    }

    IEnumerator AttackPiece(AbstractBoardPiece piece, Action OnFinish)
    {
        if(piece != null)
        {
            var oldPiece = BoardPiece as Match3BoardPiece;

            var nextPiece = piece as Match3BoardPiece;

            var nextTile = nextPiece.Tile;

            // Waits again because the board may have changed since the target was picked.
            while (!Match3Manager.Instance.logic.IsBoardStable || Match3Manager.Instance.boardShuffleController.IsBoardReshuffling)
            {
                yield return null;
            }

            // UnstableLock is held for the whole sequence. It is released at the end, then
            // TryCheckStableBoard lets the board settle.
            Match3Manager.Instance.logic.UnstableLock++;

            SetPendingAction(true);

            nextPiece.ReservePiece(this, this);

            DoDownAnim();

            // With a renderer, the waits total 0.5 + 0.2 + 0.6 + 0.4 + 0.2 + 0.3 = 2.2 seconds.
            // Without one, the last 0.3 is skipped, giving 1.9 seconds.
            yield return new WaitForSeconds(.5f);

            EnableDiagonaBody(false);

            yield return new WaitForSeconds(.2f);

            // Moves this tile from its old piece to the target piece. nextTile was read before the
            // move, so it still refers to the tile being consumed.
            BoardPiece.Tile = null;

            BoardPiece = nextPiece;

            transform.position = nextPiece.transform.position;

            nextPiece.Tile = this;

            EnableDiagonaTentacle(true);

            yield return new WaitForSeconds(.6f);

            DoTentacleAnim(nextTile, Vector3.zero, .4f);

            yield return new WaitForSeconds(.4f);

            if (nextTile != null)
            {
                nextTile.DestroyGameObject();
            }

            yield return new WaitForSeconds(.2f);

            if (dianogaRenderer != null)
            {
                EnableDiagonaBody(true);

                DoUpAnim();

                EnableDiagonaTentacle(false);

                yield return new WaitForSeconds(0.3f);
            }

            nextPiece.UnreservePiece(this);

            SetPendingAction(false);

            Match3Manager.Instance.logic.UnstableLock--;

            Match3Manager.Instance.logic.TryCheckStableBoard();
        }

        // OnFinish also runs for a null piece, so the caller's flags are always restored.
        OnFinish?.Invoke();
    }
}
