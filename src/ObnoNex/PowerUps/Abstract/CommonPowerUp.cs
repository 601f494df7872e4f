/*
 * Adds use counting to the power-up button. The count comes from DordaTo's item controller and is
 * shown on the uses text; at zero a plus label replaces it. Each launch reduces the count and
 * saves the game, unless infinite mode is on. Toggling is gated by the static CanTapOnPUP flag and
 * by the item controller, which shows the virtual store when the power-up can't be used. Selection
 * and hide events are subscribed in InitComponent and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.PowerUps.Abstract
{
    public class CommonPowerUp : AbstractPowerUp
    {
        /// <summary>
        /// Static count shared by all instances, raised by one on each InitComponent call.
        /// </summary>
        public static int activeCommonPowerUps;

        public Text plusText;

        protected int usesCounter;

        public static bool CanTapOnPUP = true;

        protected bool isInfiniteMode;

        public static event Action<CommonPowerUp> OnCommonPowerUpToggled;
        public static event Action<string, int> OnUsesCounterUpdated;

        private void OnDisable()
        {
            AbstractPowerUp.OnSelectedPowerUp -= HandleOnSelectedPowerUp;

            PowerUpsUiButton.OnHidePowerUps -= HandleOnHidePowerUps;
        }

        private void HandleOnSelectedPowerUp(AbstractPowerUp powerUp)
        {
            // Deselects this power-up only when another one is announced as selected while this
            // one still holds the slot.
            if (powerUp != this && isSelected)
            {
                TogglePowerUp();
            }
        }

        private void HandleOnHidePowerUps()
        {
            if (isSelected)
            {
                TogglePowerUp();
            }
        }

        public override void InitComponent()
        {
            base.InitComponent();

            isInfiniteMode = false;

            activeCommonPowerUps++;

            AbstractPowerUp.OnSelectedPowerUp += HandleOnSelectedPowerUp;
            
            PowerUpsUiButton.OnHidePowerUps += HandleOnHidePowerUps;
        }

        public override void UpdateUses()
        {
            // Returns before touching the texts or the sprite when there is no DordaTo instance or
            // the key is not owned.
            if (!DordaTo.IsInstanceValid || !DordaTo.Instance.itemController.ExistsPowerUp(powerUpKey))
            {
                return;
            }

            usesCounter = DordaTo.Instance.itemController.GetPowerUpUsesLeft(powerUpKey);

            if (usesCounter > 0)
            {
                usesText.gameObject.SetActive(true);
                plusText.gameObject.SetActive(false);

                // In infinite mode the text keeps whatever it already holds, which
                // ActivateInfiniteMode clears to empty.
                if (!isInfiniteMode)
                {
                    usesText.text = usesCounter.ToString();
                }
            }
            else
            {
                usesText.gameObject.SetActive(false);
                plusText.gameObject.SetActive(true);
            }

            // Only a count of exactly zero shows the disabled sprite; for example, 3 uses show the
            // normal sprite and the number 3.
            if (usesCounter == 0)
            {
                buttonGraphicSwaper.SetDisableSprite();
            }
            else
            {
                buttonGraphicSwaper.SetNormalSprite();
            }

            if (OnUsesCounterUpdated != null)
            {
                OnUsesCounterUpdated(powerUpKey, usesCounter);
            }
        }

        protected override bool HasUsesLeft()
        {
            return usesCounter > 0;
        }

		public override void TogglePowerUp()
        {
            if (!CanTapOnPUP)
            {
                Debug.Log("CAN NOT LAUNCH PUP!!");
                return;
            }

			if(DordaTo.IsInstanceValid && !DordaTo.Instance.itemController.CanUsePowerUp(powerUpKey))
			{
				CantSelectPowerUp();
				return;
			}

            // Fires after both gates pass but before the base toggle, so it is raised even when
            // the base toggle ends up doing nothing.
            if (OnCommonPowerUpToggled != null)
            {
                OnCommonPowerUpToggled.Invoke(this);
            }

            base.TogglePowerUp();
        }

        protected override void LaunchedPowerUp()
        {
            // During a reshuffle, or while CanTapOnPUP is false, the launch is dropped entirely:
            // no use is spent, nothing is saved and the launch event is not raised.
            if (Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardReshuffling)
            {
                Debug.Log("CAN NOT LAUNCH PUP -> Is BoardReshuffling");
                return;
            }

            if (!CanTapOnPUP)
            {
                Debug.Log("CAN NOT LAUNCH PUP!!");
                return;
            }
            
            if (!isInfiniteMode && DordaTo.IsInstanceValid)
            {
                DordaTo.Instance.itemController.ReduceUsesOfPowerUp(powerUpKey);
                DordaTo.Instance.SaveGame();
            }
            
            base.LaunchedPowerUp();
        }

        public void ActivateInfiniteMode()
        {
            isInfiniteMode = true;
            usesText.text = string.Empty;
            DordaTo.Instance.itemController.ActivatePowerUpInfiniteMode(powerUpKey);
            SWGame.Instance.UI.CheckPowerUpStatus();
        }

        public void DeactivateInfiniteMode()
        {
            isInfiniteMode = false;
            usesText.text = string.Empty;
            DordaTo.Instance.itemController.DeactivatePowerUpInfiniteMode(powerUpKey);
            SWGame.Instance.UI.CheckPowerUpStatus();
        }

        public void SetQuantity(int quantity)
        {
            DordaTo.Instance.itemController.SetPowerUp(powerUpKey, quantity);
            SWGame.Instance.UI.CheckPowerUpStatus();
            DordaTo.Instance.SaveGame();
        }
    }
}
