/*
 * Routes Unity scene load and unload events to one of two FTUE handlers, each built from tweak
 * settings in the app configuration. InitComponent must run before any scene event arrives,
 * because the handlers are created there, and it also replays the load for the scene that is
 * already active. OnDestroy unsubscribes from the events and destroys both handlers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ObnoNex.AppManager;

namespace ObnoNex.FTUESystem
{
    public class FTUEController : MonoBehaviour
    {
        #region Private Variables
        private GameFTUE                    gameFTUE;
        private ProgressionFTUE             progressionFTUE;
        #endregion

        #region Public Functions
        public void InitComponent()
        {
            SceneManager.sceneLoaded                                            += SceneManager_sceneLoaded;
            SceneManager.sceneUnloaded                                          += SceneManager_sceneUnloaded;

            this.gameFTUE                                                       = new GameFTUE(this, DordaTo.Instance.configuration.ftue.GetGameFTUETweaks());
            this.progressionFTUE                                                = new ProgressionFTUE(this, DordaTo.Instance.configuration.ftue.GetProgressionFTUETweaks());

            // sceneLoaded does not fire for the scene that is already open, so that scene is
            // passed through the same routing by hand. Both handlers above must exist before this
            // call.
            this.SceneManager_sceneLoaded                                       (SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }
        #endregion

        #region MonoBehaviour Functions
        void OnDestroy()
        {
            // The scene events are static, so without this they would keep invoking this destroyed
            // component.
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;

            if (this.gameFTUE != null)
            {
                this.gameFTUE.Destroy();
            }

            if (this.progressionFTUE != null)
            {
                this.progressionFTUE.Destroy();
            }
        }
        #endregion
        #region Private Functions
        #region Callbacks
        private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode arg1)
        {
            // 3_Game goes to the game handler, 9_Empty and 4_Event are ignored, and every other
            // scene name goes to the progression handler.
            switch (scene.name)
            {
                case "3_Game":
                    gameFTUE.SceneLoaded(scene.name); 
                    break;
                case "9_Empty":
                case "4_Event":
                    break;
                default:
                    this.progressionFTUE.SceneLoaded(scene.name);
                    break;
            }
        }
        
        private void SceneManager_sceneUnloaded(Scene scene)
        {
            // Coroutines running on this component are stopped on every unload, including unloads
            // of ignored scenes.
            this.StopAllCoroutines();
            switch (scene.name)
            {
                case "3_Game":
                    gameFTUE.SceneUnloaded(scene.name); 
                    break;
                case "9_Empty":
                    break;
                // Unlike loading, 4_Event is not listed here, so its unload reaches the
                // progression handler.
                default:
                    this.progressionFTUE.SceneUnloaded(scene.name);
                    break;
            }
        }
        #endregion
        #endregion
    }
}
