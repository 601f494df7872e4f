/*
 * A pipe tile whose destruction is delayed. A destroy request stops the pipe hints and waits one
 * frame. It then waits until every tile in its match has returned to the scale recorded at Start,
 * this tile has stopped moving and no matched tile is bouncing. After that, one pipe effect is
 * spawned for the whole match, the hint is shown again, and base destruction runs without effect
 * or points. isInPipeEffect makes sure that only the first pipe of a match spawns the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Renderers;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
{
    public class PipeTile_Old : SpecialTile
    {
        /// <summary>
        /// Static, so one flag is shared by every PipeTile_Old instance.
        /// </summary>
        static bool hasToWait;

        public GameObject pipeEffectPrefab;
        private Vector3 originalTileScale;
        public bool isInPipeEffect { get; set; }
        public PipeRenderer TileRenderer
        {
            get {
                return tileGraphicController.GetRendererComponent() as PipeRenderer;
            }
        }

        #region MBehaviour

        protected override void Awake()
        {
            base.Awake();
            isInPipeEffect = false;
        }

        protected override void Start()
        {
            base.Start();
            originalTileScale = transform.localScale;
            tileGraphicController.UpdateGraphics(tileColor);
        }

        #endregion MBehaviour

        #region Destruction

        protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
        {
            StartCoroutine(SteppedDestruction());
        }

        /// <summary>
        /// Only a forced break succeeds.
        /// </summary>
        public override bool BreakGem(bool isForceBreak)
        {
            return isForceBreak;
        }

        public IEnumerator SteppedDestruction()
        {
            Singleton<Match3Manager>.Instance.hintsController.StopHintTiles("PipeTile", true);
            yield return null;
            yield return StartCoroutine(WaitUntilFinishMatchAnimation());

            AddTilesToPipeEffect();
            Singleton<Match3Manager>.Instance.hintsController.ShowHint("PipeTile", true);
            base.TileDestroy(false, false, true, true);
        }

        private IEnumerator WaitUntilFinishMatchAnimation()
        {
            bool keepWaiting = false;
            hasToWait = true;
            // With an empty matchedWithTiles, the loop finds nothing to wait for and exits after
            // one frame.
            while (hasToWait)
            {
                yield return null;
                keepWaiting = false;
                foreach (var matchTile in matchedWithTiles)
                {
                    if (matchTile.tileModelTransform.localScale != originalTileScale ||
                        IsMoving ||
                        CheckIfAnyTileInMatchIsBouncing())
                    {
                        keepWaiting = true;
                        break;
                    }
                }
                if (!keepWaiting)
                {
                    hasToWait = false;
                }
            }
        }

        private bool CheckIfAnyTileInMatchIsBouncing()
        {
            foreach (var matchTile in matchedWithTiles)
            {
                if (matchTile.gravity.tileBounceEffect.isBouncing)
                {
                    return true;
                }
            }
            return false;
        }

        void AddTilesToPipeEffect()
        {
            if (!isInPipeEffect)
            {
                // Each matched tile is cast to PipeTile_Old and flagged, so matched pipes that
                // reach this step later skip spawning a second effect.
                foreach (AbstractTile tile in matchedWithTiles)
                {
                    (tile as PipeTile_Old).isInPipeEffect = true;
                }
                SpawnPipeEffect(matchedWithTiles);
            }
        }

        /// <summary>
        /// The spawned effect receives the whole match list.
        /// </summary>
        public void SpawnPipeEffect(List<AbstractTile> pipesMatch)
        {
            GameObject effectObject = Instantiate<GameObject>(pipeEffectPrefab);
            PipeEffect effect = effectObject.GetComponent<PipeEffect>();
            effect.InitializeEffect(pipesMatch);
        }

        #endregion Destruction
    }
}
