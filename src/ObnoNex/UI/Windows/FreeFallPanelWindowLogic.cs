/*
 * Just before the window shows, spawns the win celebration prefab for the droid of the current
 * chapter. When the entry animation ends, a coroutine waits waitTime seconds and then navigates
 * back. A new celebration instance is created on every pre-show.
 */
using System.Collections;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    public class FreeFallPanelWindowLogic : WindowLogic
    {
        [Header("References")]
        [SerializeField]
        protected Transform panelTransform;
        [SerializeField]
        protected float waitTime;

        /// <summary>
        /// Holds the most recently spawned celebration; each pre-show overwrites it.
        /// </summary>
        protected GameObject celebrationInstance;
        /// <summary>
        /// These are Resources paths, loaded with Resources.Load.
        /// </summary>
        protected const string bb8WinAnimationPath = "WinCelebration/BB8 - Win Celebration";
        protected const string r2d2WinAnimationPath = "WinCelebration/R2D2 - Win Celebration";

        protected void Initialize()
        {
            InstantiateWinAnimation();
        }

        private void InstantiateFreeFallPicture()
        {
            string resourcesPath = string.Format("Game/Puzzles/Panels/{0}/FreeFall", ElmeNex.Core.Utils.Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.chapterName.Split(new char[] { ' ' })[0]);
            GameObject gameObject = Instantiate(Resources.Load(resourcesPath, typeof(GameObject)), base.transform.position, base.transform.rotation) as GameObject;
            if (!gameObject)
            {
                Debug.LogError("Could not load Objective Panel picture ");
            }
            else
            {
                gameObject.transform.SetParent(panelTransform);
                gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Looks up the chapter of the user's current map in gameChapters and maps its droid value
        /// to a prefab path; any other droid value returns an empty string.
        /// </summary>
        private static string GetDroidPath()
        {
            string result = string.Empty;
            switch (ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.gameChapters[ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap()].droid)
            {
                case (int)global::Core.Json.DroidEnum.BB8:
                    result = bb8WinAnimationPath;
                    break;
                case (int)global::Core.Json.DroidEnum.R2D2:
                    result = r2d2WinAnimationPath;
                    break;
            }
            return result;
        }

        private void InstantiateWinAnimation()
        {
            string droidPath = GetDroidPath();
            // The celebration is spawned at a fixed world position with no parent.
            this.celebrationInstance = (Instantiate(Resources.Load <GameObject>(droidPath), new Vector3(12000f, -1000f, 0f), Quaternion.identity));
            // Strips the "(Clone)" suffix that Unity appends to instantiated object names.
            this.celebrationInstance.name = this.celebrationInstance.name.Replace("(Clone)", string.Empty);
        }


        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            // Only the end of the entry animation starts the delayed back navigation; other
            // animation contexts just reach the base handler.
            if (guiAnimationContext == GUIAnimationContext.Entry)
            {
                StartCoroutine(DelayedBack());
            }
            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            // Initialize runs before base pre-show, so the celebration already exists when the
            // base logic runs.
            Initialize();
            base.WindowPreShow(window, forward);
        }

        private IEnumerator DelayedBack()
        {
            yield return new WaitForSeconds(waitTime);
            // ExecuteIfReady is passed as the navigation priority for this back step.
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }
    }
}
