/*
 * Handles the dialogue popup's view. It reads a CharacterDialoguePopupInfo from the first window
 * parameter and passes its dialogs and voice-over key to the current popup's
 * CharacterDialoguePopupWindowLogic, which runs the sequence. It also sets the background exit
 * trigger and the hologram open and close triggers, and can set the message text directly.
 */
namespace ObnoNex.UI.PopUps
{
    using Core.Json.Missions;
    using ElmeNex.Core.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    // This script is attach on the prefab of the Pop up window 
    public class CharacterDialogueWindowConfigurator : WindowViewConfigurator
    {
        public Text messageText;
        public Animator backgroundAnimator;
        public Animator[] hologramProgress;

        private string c3poMessage;
        public string C3poMessage { get { return c3poMessage; } }
        
        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            base.DynamicConfigure(conf);
            ConfigureUI(conf);
        }

        public void ConfigureUI(WindowViewConfiguration conf)
        {
            // A missing parameter or one of the wrong type leaves the window logic unconfigured,
            // so no dialog plays.
            if (conf == null || conf.parameters == null || conf.parameters.Count == 0)
            {
                return;
            }

            CharacterDialoguePopupInfo popupInfo = conf.parameters[0] as CharacterDialoguePopupInfo;
            if (popupInfo == null)
            {
                return;
            }

            WindowId windowId = WindowManager.Instance.CurrentPopup.WindowId;
            CharacterDialoguePopupWindowLogic windowLogic = WindowManager.Instance.CurrentPopup.WindowLogic as CharacterDialoguePopupWindowLogic;
	        // The logic starts loading at its pre-show only if this call has already configured
	        // it.
	        windowLogic.ConfigureDialogs(popupInfo.dialogs, popupInfo.audioVOKey);
        }

        /// <summary>
        /// The window logic calls this at the start of its delayed exit, before waiting waitTime.
        /// </summary>
        public void QuitBackground()
        {
            if (backgroundAnimator != null)
            {
                backgroundAnimator.SetTrigger("Exit");
            }
        }
        
        /// <summary>
        /// Null entries are skipped and a null array does nothing; the same holds for the close
        /// trigger below.
        /// </summary>
        public void SetHologramProgressOpen()
        {
            if (hologramProgress == null)
            {
                return;
            }

            foreach(Animator anim in hologramProgress)
            {
                if (anim == null)
                {
                    continue;
                }
                anim.SetTrigger("Open");
            }
        }

        public void SetHologramProgressClose()
        {
            if (hologramProgress == null)
            {
                return;
            }

            foreach (Animator anim in hologramProgress)
            {
                if (anim == null)
                {
                    continue;
                }
                anim.SetTrigger("Close");
            }
        }

        public void SetMessageDialog(string message)
        {
            messageText.text = message;
        }

        public bool HasC3PODialog()
        {
            return !string.IsNullOrEmpty(c3poMessage);
        }
    }
}
