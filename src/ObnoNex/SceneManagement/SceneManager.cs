/*
 * Tracks which game scenes are loaded by mapping Unity scene names to SceneEnum values.
 * InitComponent records the current active scene and subscribes to Unity's scene events, and
 * OnDestroy unsubscribes. Changes of active scene update activeScene. Additive loads set
 * secondScene, and any unload resets it to None. The Is…Loaded properties read these two fields.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObnoNex.SceneManagement
{
    public class SceneManager : MonoBehaviour
    {
        /// <summary>
        /// The values are numbered explicitly, so reordering the members does not change their
        /// numbers.
        /// </summary>
        public enum SceneEnum
        {
            None = 0,
            Permissions = 1,
            Splash = 2,
            Main = 3,
            DroidBay = 4,
            Game = 5,
            Map = 6,
            GameUi = 7,
            AgeGate = 8,
            Empty = 9,
        }

        protected SceneEnum activeScene;
        public SceneEnum ActiveScene { get { return activeScene; } }

        protected SceneEnum secondScene;
        public SceneEnum SecondScene { get { return secondScene; } }

        public bool IsMapLoaded
        {
            get
            {
                // Checks both slots, because either one can hold Map; both update methods map
                // names they don't recognise to Map.
                return (activeScene == SceneEnum.Map || secondScene == SceneEnum.Map);
            }
        }

        public bool IsGameLoaded
        {
            get
            {
                return activeScene == SceneEnum.Game;
            }
        }

        public bool IsDroidBayLoaded
        {
            get
            {
                return activeScene == SceneEnum.DroidBay;
            }
        }

        /// <summary>
        /// Must be called for tracking to start. It reads the current scene first because
        /// activeSceneChanged only reports later changes.
        /// </summary>
        public void InitComponent()
        {            
            UpdateActiveScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
        }

        void OnDestroy()
        {            
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
        }

        void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
        {
            UpdateActiveScene(arg1.name);
        }

        void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            // Single-mode loads are skipped here; they change the active scene, which
            // activeSceneChanged already handles.
            if (loadSceneMode == LoadSceneMode.Additive)
            {
                UpdateSecondScene(scene.name);
            }
        }

        void SceneManager_sceneUnloaded(Scene arg0)
        {
            // Unloading any scene, whichever one it is, resets secondScene.
            UpdateSecondScene(arg0.name, true);
        }

        void UpdateActiveScene(string _name)
        {
			// Logs only when a DebugController exists and its "SceneControl" channel is enabled.
			if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("SceneControl")) 
				Debug.Log ("<color=magenta>UpdateActiveScene Name: " + _name + "</color>"); 

            // Names are compared in lower case, so "3_Game" also matches. Both DroidBay variants
            // map to DroidBay, and any other name, including "Game UI", becomes Map.
            switch (_name.ToLower())
            {
                case "permissions":
                    activeScene = SceneEnum.Permissions;
                    break;

                case "0_splash":
                    activeScene = SceneEnum.Splash;
                    break;

                case "1_main":
                    activeScene = SceneEnum.Main;
                    break;

                case "2_droidbay":
                    activeScene = SceneEnum.DroidBay;
                    break;

                case "2_droidbay_ftue":
                    activeScene = SceneEnum.DroidBay;
                    break;

                case "3_game":
                    activeScene = SceneEnum.Game;
                    break;

                case "9_empty":
                    activeScene = SceneEnum.Empty;
                    break;

                default:
                    activeScene = SceneEnum.Map;
                    break;
            }

			if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("SceneControl")) 
				Debug.Log ("<color=magenta>Current Active Scene: " + activeScene.ToString () + "</color>"); 
		}

		/// <summary>
		/// Only "game ui" maps to GameUi; any other additive scene name becomes Map.
		/// </summary>
		void UpdateSecondScene(string _name, bool unload = false)
		{
			if (unload) 
			{
				secondScene = SceneEnum.None;
			} 
			else 
			{
				switch (_name.ToLower ()) 
				{
				    case "game ui":
					    secondScene = SceneEnum.GameUi;
                        break;
                    default:
					    secondScene = SceneEnum.Map;
					break;
				}
			}

			if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs("SceneControl")) 
				Debug.Log ("<color=orange>Current Second Scene: " + secondScene.ToString () + "</color>"); 
		}
    }
}
