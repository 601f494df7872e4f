/*
 * Drives a TIE fighter's attack, evade and destruction animations through methods the animator
 * calls. AttackAnim reads the target tile stored in the character's temporal data and hides the
 * ship. It then chains the shoot helper's targeting, the travel helper's flight and the shot,
 * raises the manual finish, and re-enters after a delay. The input lock and the unstable-board
 * flag set during the attack, along with the character's state-change lock, are released together
 * by IdleAnim after timeToEnableLockState. The attacking flag stops a second attack from starting
 * before the ship has re-entered.
 */
using System;
using UnityEngine;
using ObnoNex.Utils;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.Game.Characters.InGame.Controllers.Animators
{
    public class TieFighterAnimator : ShooterAnimator
    {
        private const string evadeAudioEvent = "TieFighterFlyBy";
        private const string flyAudioEvent = "TieFighterFlyLoop";

        private const string destroyAudioEvent = "TieFighterDestroyed";
        private const string destroyTileAudioEvent = "TieFighterDestroysTile";
        private const string explosionAudioEvent = "TieFighterExplosionLayout";


        public GameObject hitEffectPrefab;
        public GameObject dieEffectPrefab;

        [Header("Animations")]
        public string enterTrigger = "Enter";
        public string exitTrigger = "Exit";
        public string evadeTrigger = "Evade";
        public string hitTrigger = "Hit";
        public string dieTrigger = "Die";
        public string animAltTrigger = "Anim Alt";

        /// <summary>
        /// Chooses between the die and hit variants of the trigger, audio event and effect prefab
        /// in SpawnExitEffect.
        /// </summary>
        public bool dieOnLastHit = true;
        /// <summary>
        /// True from the start of AttackAnim until the ship re-enters or ForceFinish runs;
        /// AttackAnim calls made in between do nothing.
        /// </summary>
        private bool attacking = false;
        [Header("Attack Properties")]
        public string tileKeyData = "TileToAttack";
        public float delayToAttack = 0.5F;
        public float timeToEnterAfterAttack = 1.5F;
        public float timeToEnableLockState = 1.5F;

        protected float zOffsetOnMoveOnAttackAnim = 10;


        protected override void InitCustomRenderer()
        {
            // Only marks the renderer as initialized; no other renderer setup is done for this
            // ship.
            wasRendererInitializated = true;
        }

        [AnimatorMethod]
        public void AttackAnim()
        {
            if (!attacking)
            {
                LockCharacterChangeState(true);
                attacking = true;

                // (-1, -1) is returned when no tile was stored, and that case ends in ForceFinish.
                Vector2 tileToAttack = MyCharacter.Actions.GetTemporalData(tileKeyData, new Vector2(-1, -1));
                if (!tileToAttack.Equals(new Vector2(-1, -1)))
                {
                    var board = Singleton<Match3Manager>.Instance.boardData;
                    // The row index is y and the column is x. A cell that is not an
                    // AbstractBoardPiece also ends in ForceFinish.
                    var target = board[(int)tileToAttack.y, (int)tileToAttack.x] as AbstractBoardPiece;
                    if (target != null)
                    {
                        var basePos = MyAnimator.transform.position;

                        MyAnimator.SetTrigger(exitTrigger);

                        var moveOutPos = basePos;
                        moveOutPos.z -= zOffsetOnMoveOnAttackAnim;

                        // The input lock and the unstable board are released later by IdleAnim,
                        // not inside this method.
                        Singleton<StarWarsUtils>.Instance.LockInput(false);
                        Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;

                        // The position is captured as a Vector3 value now, so the later callbacks
                        // keep using this point even if the piece moves.
                        var piecePos = target.transform.position;
                        Singleton<StarWarsUtils>.Instance.DoAfterSeconds(delayToAttack, () =>
                        {
                            // The animated ship stays hidden while the travel helper's traveller
                            // flies to the target.
                            MyAnimator.gameObject.SetActive(false);
                            shootAnim.DoTargetAnim(piecePos, () =>
                            {
                                travelAnim.DoTravelAnim(piecePos, () =>
                                {   
                                    // The shot starts from wherever the traveller ended up, not
                                    // from the ship's base position.
                                    Vector3 myPosition = travelAnim.TravellerGO.transform.position;
                                    shootAnim.DoShootAnim(myPosition, piecePos,  () =>
                                    {
                                        // The finish is raised as soon as the shot completes.
                                        // Re-entry runs timeToEnterAfterAttack seconds later, and
                                        // attacking stays true until then.
                                        RaiseManualFinish();
                                       
                                        Singleton<StarWarsUtils>.Instance.DoAfterSeconds(timeToEnterAfterAttack, () =>
                                        {
                                            MyAnimator.gameObject.SetActive(true);
                                            MyAnimator.SetTrigger(enterTrigger);
                                            attacking = false;
                                        });                                        
                                    });
                                });
                            });
                                                        
                        });
                    }
                    else
                    {
                        ForceFinish();
                    }
                }
                else
                {
                    ForceFinish();
                }
            }
        }

        [AnimatorMethod]
        public void IdleAnim()
        {
            // Example: with the default 1.5 s, input, the board stability check and the state lock
            // are all released 1.5 s after idle begins.
            Singleton<StarWarsUtils>.Instance.DoAfterSeconds(timeToEnableLockState, () =>
            {
                Singleton<StarWarsUtils>.Instance.UnlockInput(false);
                Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
                LockCharacterChangeState(false);
            });
        }

        [AnimatorMethod]
        public void EvadeAnim()
        {
            MyAnimator.SetTrigger(evadeTrigger);
            // Evading leaves the state lock set; only IdleAnim clears it in this class.
            LockCharacterChangeState(true);
        }

        [AnimatorMethod]
        public void DestroyAnim()
        {
            Debug.Log("TIE DESTROIY ANIM!!!!!!");
            SpawnExitEffect();
            LockCharacterChangeState(true);
        }

        /// <summary>
        /// Plays the die or the hit variant: the trigger, audio event and particle prefab all
        /// follow dieOnLastHit. The particles are parented at spawnTransform on this object's
        /// layer, and then the character flies off sideways.
        /// </summary>
        private void SpawnExitEffect()
        {
            string trigger = dieOnLastHit ? dieTrigger : hitTrigger;
            MyAnimator.SetTrigger(trigger);

            string audioEvent = dieOnLastHit ? explosionAudioEvent : destroyAudioEvent;
            AudioEventsBroadcaster.SendAudioEvent(audioEvent);

            GameObject prefab = dieOnLastHit ? dieEffectPrefab : hitEffectPrefab;
            // The prefab needs a ParticleSystem on itself or among its children, because the code
            // that follows works with that component.
            ParticleSystem exitEffect = GameObject.Instantiate(prefab).GetComponentInChildren<ParticleSystem>();

            exitEffect.transform.SetParent(spawnTransform.transform);
            exitEffect.transform.localPosition = Vector3.zero;
            exitEffect.gameObject.layer = this.transform.gameObject.layer;

            exitEffect.Play(true);


            var camera = Singleton<StarWarsUtils>.Instance.GetCameraLayer(MyCharacter.gameObject.layer);
            // Viewport x runs from 0 to 1 across the camera's view.
            var viewportPoint = (Vector2)camera.WorldToViewportPoint(MyCharacter.transform.position);
            
            Vector3 tieDesiredPos = MyCharacter.transform.position;
            // Example: a ship right of centre (x 0.7) moves 100 units further right; a ship at or
            // left of centre (0.5 or less) moves 100 units left.
            tieDesiredPos.x += viewportPoint.x > 0.5F ? 100 : -100;

            // Speed based, so 20 means units per second and the 100-unit move takes 5 seconds.
            MyCharacter.transform.DOMove(tieDesiredPos, 20).SetSpeedBased();
        }

        /// <summary>
        /// Used when there is no valid target. It ends the attack at once but leaves the state lock
        /// set for IdleAnim to clear.
        /// </summary>
        private void ForceFinish()
        {
            LockCharacterChangeState(true);
            attacking = false;
            RaiseManualFinish();
        }

        /// <summary>
        /// Does nothing when the character or its actions are missing.
        /// </summary>
        private void LockCharacterChangeState(bool locked)
        {
            if (MyCharacter != null && MyCharacter.Actions != null)
            {
                MyCharacter.Actions.isChangeStateLock = locked;
            }
        }
    }
}
