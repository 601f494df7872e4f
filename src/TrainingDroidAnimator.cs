/*
 * Drives a training droid that shoots at a board tile, alternating between two spawn points.
 * AttackAnim reads the stored tile and waits delayToTargeting. It then fires OnTargeting, runs the
 * targeting animation, sets a shoot trigger and waits delayToAttack. Finally it fires OnShooting
 * and shoots from the chosen spawn point before raising the manual finish. Other components can
 * subscribe to OnTargeting and OnShooting to react to these steps.
 */
using System;
using UnityEngine;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public class TrainingDroidAnimator : ShooterAnimator
{
    public string tileKeyData = "TileToAttack";
    public float delayToTargeting = 0.5F;
    public float delayToAttack = 0.5F;

    public Transform alternativeSpawnTransform;
    public string alternativeSpawnName;
    public string alternativeSpawnPath;

    public string idleMoveAudioEvent = "TRAININGDROIDMOVES";

    private int shootCount = 0;

    public Action OnTargeting;
    public Action OnShooting;

    protected override void InitCustomRenderer()
    {
        // Looks up the alternative spawn point at alternativeSpawnPath/alternativeSpawnName under
        // this object, but only when no transform was assigned and a name is given.
        if(alternativeSpawnTransform == null && !string.IsNullOrEmpty(alternativeSpawnName)) {
            alternativeSpawnTransform = transform.Find(string.Format("{0}/{1}", alternativeSpawnPath, alternativeSpawnName));
            if(alternativeSpawnTransform == null) {
                UnityEngine.Debug.LogError(alternativeSpawnName + " is null ");
            }
        }
        
        wasRendererInitializated = true;
    }    


    [AnimatorMethod]
    public void AttackAnim()
    {
        Vector2 tileToAttack = MyCharacter.Actions.GetTemporalData(tileKeyData, new Vector2(-1, -1));
        // With no stored tile the method returns without starting any animation or raising the
        // finish.
        if (!tileToAttack.Equals(new Vector2(-1, -1)))
        {
            var board = Singleton<Match3Manager>.Instance.boardData;
            // The row index is y and the column is x.
            var target = board[(int)tileToAttack.y, (int)tileToAttack.x] as AbstractBoardPiece;

            var piecePos = target.transform.position;
            // shootCount is incremented before it is used. An even count gives Shoot1 and a shot
            // from spawnTransform; an odd count gives Shoot2 and alternativeSpawnTransform. The
            // first attack sets the count to 1, so it uses Shoot2 and the alternative point.
            shootCount++;

            string shootTrigger = shootCount % 2 == 0 ? "Shoot1" : "Shoot2";
            Singleton<StarWarsUtils>.Instance.DoAfterSeconds(delayToTargeting, () =>
            {
                if (OnTargeting != null)
                {
                    OnTargeting();
                }

                shootAnim.DoTargetAnim(piecePos, () =>
                {
                    if (MyCharacter.Animator.MyAnimator != null)
                    {
                        MyCharacter.Animator.MyAnimator.SetTrigger(shootTrigger);
                    }

                    Singleton<StarWarsUtils>.Instance.DoAfterSeconds(delayToAttack, () =>
                    {
                        // Maps the piece position from the game camera to the layout's first-plane
                        // camera through screen space, so the shot's end point matches where the
                        // tile appears on screen.
                        var camera = Singleton<Match3Manager>.Instance.gameCamera;
                        var screenPos = camera.WorldToScreenPoint(piecePos);

                        var layout = Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Layout;
                        var newWorldPoint = layout.firstPlaneCamera.ScreenToWorldPoint(screenPos);

                        if (OnShooting != null)
                        {
                            OnShooting();
                        }

                        shootAnim.DoShootAnim((shootCount % 2 == 0 ? spawnTransform : alternativeSpawnTransform).position, newWorldPoint, () =>
                        {
                            RaiseManualFinish();
                        });
                    });
                });
            });
        }
    }

    [AnimatorMethod]
    public void IdleAnim()
    {
        Debug.Log("IDLE ANIM!");
        // Idle only sends the movement audio event and finishes at once.
        AudioEventsBroadcaster.SendAudioEvent(idleMoveAudioEvent);

        RaiseManualFinish();
    }
}
