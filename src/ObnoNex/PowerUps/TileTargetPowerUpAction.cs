using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.PowerUps
{
    /// <summary>
    /// A power-up action aimed at a tile. Once activated, the next finger down on a board tile ends
    /// the manual part and launches the action's destroy effect there; the action is complete when
    /// that effect has finished, or was cancelled (wasDestroyEffectCanceled: the use is not taken).
    /// </summary>
    public abstract class TileTargetPowerUpAction : AbstractPowerUpAction
    {
        public DestroyEffect destroyEffectPrefab;

        private bool isWaitingForTarget;
        private DestroyEffect launchedEffect;

        public override void Activate()
        {
            wasDestroyEffectCanceled = false;
            if (!isWaitingForTarget)
            {
                isWaitingForTarget = true;
                FingerGestures.OnFingerEvent += HandleOnFingerEvent;
            }
        }

        /// <summary>
        /// Stops waiting for a target; an effect already launched runs to its end.
        /// </summary>
        public override void Deactivate()
        {
            StopWaitingForTarget();
        }

        private void OnDestroy()
        {
            StopWaitingForTarget();
            DestroyEffect.OnDestroyEffectCanceled -= HandleOnDestroyEffectCanceled;
        }

        private void StopWaitingForTarget()
        {
            if (isWaitingForTarget)
            {
                isWaitingForTarget = false;
                FingerGestures.OnFingerEvent -= HandleOnFingerEvent;
            }
        }

        private void HandleOnFingerEvent(FingerEvent fingerEvent)
        {
            if (fingerEvent == null || fingerEvent.Name != "OnFingerDown" || !Singleton<Match3Manager>.IsInstanceValid)
            {
                return;
            }

            AbstractTile tile = fingerEvent.Selection != null ? fingerEvent.Selection.GetComponentInParent<AbstractTile>() : null;
            // A tutorial's locked cell: its layer takes the finger, the tile under it is not aimed at.
            if (fingerEvent.Selection != null && fingerEvent.Selection.GetComponent<TutorialTileLayer>() != null)
            {
                return;
            }
            if (tile == null)
            {
                tile = Singleton<Match3Manager>.Instance.tileSwitchInput.GetTileAtScreenPosition(fingerEvent.Position);
            }
            if (!CanTarget(tile))
            {
                return;
            }

            StopWaitingForTarget();
            ManualPartEnded();
            LaunchOn(tile);
        }

        protected virtual bool CanTarget(AbstractTile tile)
        {
            return tile != null && tile.isDestructible && !tile.isDestroying && !tile.cantBeTarget && !tile.IsMoving;
        }

        /// <summary>
        /// Does the power-up's work on the tile chosen, through LaunchEffect.
        /// </summary>
        protected abstract void LaunchOn(AbstractTile tile);

        /// <summary>
        /// The destroy effect, put in the effects pool at the owner's place and launched from it.
        /// </summary>
        protected DestroyEffect LaunchEffect(AbstractTile owner, params object[] parameters)
        {
            Transform pool = Singleton<Match3Manager>.Instance.fxPool;
            launchedEffect = pool != null ? Instantiate(destroyEffectPrefab, pool) : Instantiate(destroyEffectPrefab);
            launchedEffect.transform.position = owner.transform.position;
            launchedEffect.OnEffectFinished += HandleOnEffectFinished;
            DestroyEffect.OnDestroyEffectCanceled += HandleOnDestroyEffectCanceled;
            DestroyEffect effect = launchedEffect;
            effect.InitAndLaunchEffect(owner, parameters);
            return effect;
        }

        private void HandleOnEffectFinished(DestroyEffect effect)
        {
            if (effect == launchedEffect)
            {
                EffectEnded(false);
            }
        }

        private void HandleOnDestroyEffectCanceled(DestroyEffect effect)
        {
            if (effect == launchedEffect)
            {
                EffectEnded(true);
            }
        }

        private void EffectEnded(bool canceled)
        {
            DestroyEffect.OnDestroyEffectCanceled -= HandleOnDestroyEffectCanceled;
            launchedEffect = null;
            wasDestroyEffectCanceled = canceled;
            ActionComplete();
        }
    }
}
