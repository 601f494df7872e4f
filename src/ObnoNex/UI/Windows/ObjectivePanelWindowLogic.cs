/*
 * Shows a level's objectives and closes itself after a delay. Before the window shows, it sets up
 * the goals for the active board and the hard-level ribbon. When the entry animation ends, a
 * coroutine waits waitTime seconds and then closes the panel, which raises OnObjectivePanelClosed
 * and navigates back. isQuitting is shared between the timer and the close path, so the timer does
 * not close the panel again once closing has started.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;

namespace ObnoNex.UI.Windows
{
    public class ObjectivePanelWindowLogic : StarWarsWindowLogic
    {
        public static event Action OnObjectivePanelClosed;

        [SerializeField]
        [Header("References")]
        protected Animator myAnimator;
        public TargetGoalUIWrapper goalConfigurator;
        public GameObject hardRibbon;
        public float waitTime;
        protected bool isQuitting = false;

        protected void Initialize()
        {
            ShowGoals();
            ConfigureHardRibbon();
        }

        protected void ShowGoals()
        {
            if (goalConfigurator != null)
            {
                goalConfigurator.ShowGoals(Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition);
            }
        }

        private void ConfigureHardRibbon()
        {
            Core.Json.Levels.AbstractLevel level = Singleton<BlackBoard>.Instance.Level;
            // The ribbon shows only when a level is loaded and its difficulty is at least
            // HARD_DIFFICULTY; a missing level hides it.
            if (level != null
                && level.difficulty >= ObnoNex.AppManager.DordaTo.HARD_DIFFICULTY)
            {
                if (hardRibbon != null)
                {
                    hardRibbon.SetActive(true);
                }
            }
            else
            {
                if (hardRibbon != null)
                {
                    hardRibbon.SetActive(false);
                }
            }
        }


        public void SpeedUpQuit()
        {
        }

        private void CloseObjectivePanel()
        {
            // Set before the event and the navigation so a pending DelayedBack coroutine sees it
            // and skips its own close.
            isQuitting = true;
            if (OnObjectivePanelClosed != null)
            {
                OnObjectivePanelClosed.Invoke();
            }
            Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }

        public void OnObjectiveAnimationOut()
        {

            CloseObjectivePanel();
        }


        protected override void WindowPreShow(Window window, bool forward)
        {
            Initialize();
            base.WindowPreShow(window, forward);
        }

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
        }

        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            // Only the entry animation starts the timer; other animation contexts just pass
            // through to the base handler.
            if (guiAnimationContext == GUIAnimationContext.Entry)
            {
                StartCoroutine(DelayedBack());
            }
            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        IEnumerator DelayedBack()
        {
            yield return new WaitForSeconds(waitTime);
            if (!isQuitting)
            {
                OnObjectiveAnimationOut();
            }
        }

    }
}
