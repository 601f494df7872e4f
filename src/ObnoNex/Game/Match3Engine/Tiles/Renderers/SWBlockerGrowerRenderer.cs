/*
 * Plays a grow-in animation for a blocker tile that appears during play, flying an effect and then
 * the tile graphic from the piece recorded by ReplicatorController to this renderer's position.
 * Start runs it only once the match-3 game has started, so blockers present at board setup appear
 * without it. The coroutine blocks the owning board piece and starts tweens and timers whose
 * callbacks each decrement one shared counter. It polls that counter every frame until all four
 * have reported, then unblocks the piece.
 */
using System.Collections;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using DG.Tweening;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
    public class SWBlockerGrowerRenderer : SWNormalRenderer
    {
        public GameObject tileGO;
        public GameObject growEffectGO;
        public float timeToMoveGrowEffect = 0.5f;
        public float timeToHideGrowEffect = 0.2f;
        public float timeToShowTileRenderer = 0.2f;
        public float delayToScaleTileAfterGrow = 0.4f;
        public float timeToScaleTileAfterGrow = 0.5f;
        
        private SWNeighbourRender neightRenderer;

        protected override void Start()
        {
            base.Start();
            TryDoGrowAnimn();
        }

        private void TryDoGrowAnimn()
        {
            if (Singleton<Match3Manager>.Instance.logic.isMatch3EngineGameStarted)
            {
                var lastTile = ReplicatorController.lastCandidatePiece;
                // With no recorded source piece there is nothing to fly from, so the tile stays as
                // placed.
                if(lastTile != null)
                    StartCoroutine(DoGrowAnimation(lastTile));
            }
        }

        private IEnumerator DoGrowAnimation(AbstractBoardPiece fromBoardPiece)
        {
            if(ownerTile != null && growEffectGO != null && tileGO != null)
            {
                (ownerTile.BoardPiece as Match3BoardPiece).IsBlocked = true;
                
                tileGO.SetActive(false);
                growEffectGO.SetActive(true);
                // One count per completion callback below: the two timers after the effect
                // arrives, plus the tile's scale and move tweens. The lambdas capture this local,
                // so their decrements are seen by the wait loop.
                int pending = 4;

                growEffectGO.transform.position = fromBoardPiece.transform.position;
                growEffectGO.transform.DOMove(transform.position, timeToMoveGrowEffect).OnComplete(() =>
                    {
                        StarWarsUtils.Instance.DoAfterSeconds(timeToHideGrowEffect, () =>
                            {
                                pending --;
                                if(growEffectGO != null)
                                    growEffectGO.SetActive(false);
                            });
                        StarWarsUtils.Instance.DoAfterSeconds(timeToShowTileRenderer, () =>
                            {
                                pending --;
                            });
                    });

                // This timer starts together with the effect's move, not after it; with the
                // defaults the tile starts growing at 0.4 s while the effect arrives at 0.5 s.
                StarWarsUtils.Instance.DoAfterSeconds(delayToScaleTileAfterGrow, () =>
                    {
                        var finalScale = tileGO.transform.localScale;
                        tileGO.transform.localScale = Vector3.zero;
                        tileGO.SetActive(true);
                        tileGO.transform.DOScale(finalScale, timeToScaleTileAfterGrow).OnComplete(() =>
                            {
                                pending --;
                            });
                        // The tile grows from zero and travels from the source piece at the same
                        // time, both over timeToScaleTileAfterGrow.
                        tileGO.transform.position = fromBoardPiece.transform.position;
                        tileGO.transform.DOMove(transform.position, timeToScaleTileAfterGrow).OnComplete(() =>
                            {
                                pending --;
                            });  
                    });

                while (pending > 0)
                    yield return null;
                
                (ownerTile.BoardPiece as Match3BoardPiece).IsBlocked = false;
            }
        }
    }
}
