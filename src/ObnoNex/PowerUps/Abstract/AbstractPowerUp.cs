/*
 * Drives a power-up button. A static usingPUP slot, shared by every subclass, holds the one
 * power-up selected at a time. InitComponent must run first: it caches the UI components,
 * instantiates the action prefab and subscribes to the action's completion and to board events. A
 * press toggles selection one frame later; selecting turns off tile input and hints and activates
 * the action. When the action completes, the power-up is deselected and, unless its destroy effect
 * was canceled, uses are refreshed and the launch event fires. Lose and free-fall events force
 * deselection and can lock the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace ObnoNex.PowerUps.Abstract
{
    [RequireComponent(typeof(ButtonGraphicSwaper))]
    public abstract class AbstractPowerUp : MonoBehaviour
    {
        [Header("References")]
        public string powerUpKey;
        public Image icon;
        public AbstractPowerUpAction powerUpActionPrefab;

        /// <summary>
        /// True only for the power-up that currently holds the shared usingPUP slot.
        /// </summary>
        public bool isSelected { get { return usingPUP == this; } }
        public Button button { get; set; }
        public ButtonGraphicSwaper buttonGraphicSwaper { get; set; }

        public AbstractPowerUpAction powerUpActionInst { get; set; }

        protected Text usesText;

        /// <summary>
        /// Records whether this instance turned off input and hints, so deactivation turns them
        /// back on only when this instance was the one that turned them off.
        /// </summary>
        protected bool hasDisabledInputAndHints;

        private bool isEnable;
        public static bool isPowerUpsInputEnabled = true;
        /// <summary>
        /// Set by the lose-condition and free-fall events and cleared only when the lose condition
        /// is solved; while it is set, button presses are ignored.
        /// </summary>
        private bool isTempLocked;
        private bool initLocked;

        protected static AbstractPowerUp usingPUP;

        public static event Action<AbstractPowerUp> OnSelectedPowerUp;
        public static event Action<AbstractPowerUp> OnPowerUpManualPartEnded;
        public static event Action<AbstractPowerUp> OnLaunchedPowerUp;
        public static event Action<AbstractPowerUp> OnCancelPowerUp;

        public virtual void InitComponent()
        {
            hasDisabledInputAndHints = false;
            isTempLocked = false;
            // In levels with tutorials the button starts locked, until the first tutorial start or
            // finish event calls DisableInitLocked.
            initLocked = Singleton<DordaTo>.Instance.tutorialsManager.currentLevelHasTutorials;
            
            if (usesText == null)
            {
                usesText = GetComponentInChildren<Text>(true);
            }

            if (button == null)
            {
                button = GetComponent<Button>();
            }

            if (buttonGraphicSwaper == null)
            {
                buttonGraphicSwaper = GetComponent<ButtonGraphicSwaper>();
            }

            // Must come after the component lookups above, because it drives buttonGraphicSwaper.
            CheckPowerUpStatus();

            powerUpActionInst = Instantiate(powerUpActionPrefab);
            powerUpActionInst.OnActionComplete += HandleOnActionComplete;
            powerUpActionInst.OnManualPartEnded += HandleOnManualPartEnded;

            Match3Logic.OnLoseConditionReached += HandleOnLoseConditionReached;
            Match3Logic.OnLoseConditionReachedSolved += HandleOnLoseConditionReachedSolved;
            Match3Logic.OnFreeFall += HandleOnFreeFall;

            isEnable = true;
            UpdateUses();

            TutorialsManager.OnStartRunningTutorials += DisableInitLocked;
            TutorialsManager.OnFinishRunningTutorials += DisableInitLocked;
        }

        private void DisableInitLocked()
        {
            // Either tutorial event removes both handlers, so the lock is cleared once and later
            // tutorial events no longer reach this object.
            TutorialsManager.OnStartRunningTutorials -= DisableInitLocked;
            TutorialsManager.OnFinishRunningTutorials -= DisableInitLocked;
            initLocked = false;
        }

        /// <summary>
        /// The action handlers and Match3Logic subscriptions are removed here; the tutorial
        /// subscriptions are left in place.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (powerUpActionInst != null)
            {
                powerUpActionInst.OnActionComplete -= HandleOnActionComplete;
                powerUpActionInst.OnManualPartEnded -= HandleOnManualPartEnded;
            }

            Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;
            Match3Logic.OnLoseConditionReachedSolved -= HandleOnLoseConditionReachedSolved;
            Match3Logic.OnFreeFall -= HandleOnFreeFall;
        }

        protected virtual void ActivatePowerUp()
        {
            // Taking the shared slot first makes isSelected true, and other power-ups' toggles
            // cannot activate until this one is deselected.
            usingPUP = this;

            if (Singleton<Match3Manager>.IsInstanceValid)
            {
                Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
                Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
            }
            hasDisabledInputAndHints = true;

            if (buttonGraphicSwaper != null)
            {
                buttonGraphicSwaper.SetHighlightSprite();
            }

            powerUpActionInst.Activate();
        }

        protected virtual void DeactivatePowerUp()
        {
            usingPUP = null;

            // Skipped when activation never turned input off, which keeps EnableInput and ShowHint
            // paired with the earlier DisableInput and StopHintTiles calls.
            if (hasDisabledInputAndHints)
            {
                if (Singleton<Match3Manager>.IsInstanceValid)
                {
                    Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
                    Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
                }
                hasDisabledInputAndHints = false;
            }

            if (buttonGraphicSwaper != null)
            {
                CheckPowerUpStatus();
            }

            powerUpActionInst.Deactivate();

            // The cancel event fires on every deactivation, including the one that follows a
            // completed action.
            TriggerOnCancelPowerUp();
        }

        public void CheckPowerUpStatus()
        {
            // If there is no DordaTo instance or the key is not owned, the button shows the locked
            // sprite; otherwise HasUsesLeft picks the normal or the disabled sprite.
            if (DordaTo.IsInstanceValid && DordaTo.Instance.itemController.ExistsPowerUp(powerUpKey))
            {
                if (HasUsesLeft())
                {
                    buttonGraphicSwaper.SetNormalSprite();
                }
                else
                {
                    buttonGraphicSwaper.SetDisableSprite();
                }
            }
            else
            {
                buttonGraphicSwaper.SetLockedSprite();
            }
        }

        //METODOS QUE TIENEN QUE IMPLEMENTAR LOS HIJOS
        public abstract void UpdateUses();

        protected abstract bool HasUsesLeft();

        public virtual void TogglePowerUp()
        {
            // With nothing selected, this activates and announces the selection; if this one is
            // selected, it deactivates; if another power-up is selected, nothing happens.
            if (isEnable)
            {
                if (usingPUP == null)
                {
                    ActivatePowerUp();
                    TriggerOnSelectedPowerUp();
                }
                else if (isSelected)
                {
                    DeactivatePowerUp();
                }
            }
        }

        protected virtual void LaunchedPowerUp()
        {
            UpdateUses();

            if (Singleton<Match3Manager>.IsInstanceValid)
            {
                // Asks the board logic to check for a stable board after the launch; skipped when
                // there is no Match3Manager instance.
                Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
            }

            TriggerOnLaunchedPowerUp();
        }

        protected void TriggerOnLaunchedPowerUp()
        {
            if (OnLaunchedPowerUp != null)
            {
                OnLaunchedPowerUp.Invoke(this);
            }
        }

        // Handlers Actions
        private void HandleOnActionComplete()
        {
            // In the base toggle this power-up is the selected one, so it is deselected and input
            // is restored before uses are refreshed and the board check runs.
            TogglePowerUp();

            if (!powerUpActionInst.wasDestroyEffectCanceled)
            {
                LaunchedPowerUp();
            }
        }

        private void HandleOnManualPartEnded()
        {
            if (OnPowerUpManualPartEnded != null)
            {
                OnPowerUpManualPartEnded.Invoke(this);
            }
        }
        // Handlers Actions

        // Handlers Match3Logic
        private void HandleOnLoseConditionReached()
        {
            isTempLocked = true;

            if (isEnable && isSelected)
            {
                DeactivatePowerUp();
            }
        }

        private void HandleOnLoseConditionReachedSolved()
        {
            // Clears the lock, but still deselects a selected power-up, just as the events that
            // set the lock do.
            isTempLocked = false;

            if (isEnable && isSelected)
            {
                DeactivatePowerUp();
            }
        }

        private void HandleOnFreeFall()
        {
            isTempLocked = true;

            if (isEnable && isSelected)
            {
                DeactivatePowerUp();
            }
        }
        // Handlers Match3Logic

        /*
         * LLAMADO AL TOCAR AL POWER UP
         */
        public void PressPowerUpButton()
        {
            if (isTempLocked || !isPowerUpsInputEnabled || initLocked)
            {
                return;
            }
            // The toggle runs one frame after the press rather than at once.
            Singleton<RenneZoUtils>.Instance.DoAfterFrames(1, () =>
            {
                TogglePowerUp();
            });
        }

        protected void CantSelectPowerUp()
        {
            Singleton<DordaTo>.Instance.paymentsManager.ShowVirtualStore(powerUpKey);
        }

        protected void TriggerOnSelectedPowerUp()
        {
            if (OnSelectedPowerUp != null)
            {
                OnSelectedPowerUp.Invoke(this);
            }
        }

        protected void TriggerOnCancelPowerUp()
        {
            if (OnCancelPowerUp != null)
            {
                OnCancelPowerUp.Invoke(this);
            }
        }
    }
}
