/*
 * Runs the droid bay as a four-state machine: browsing the chapters shown by droid and planet,
 * loading a chapter's map scene additively, showing that map, and unloading back to browsing.
 * Public entry points build the parameters and switch states through ChangeState, which also
 * raises OnDroidBayFSMChangedState. The loading and unloading states do their work in coroutines
 * on this component and move to the next state when done. currentMemoryIndex and loadedPlanet are
 * shared by all states. Start restores the player's current map and, on return from a level,
 * reopens that map or the event scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Json.Levels;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObnoNex.DroidBay
{
    /// <summary>
    /// The droid bay: the player browses the memories (chapters), each shown by its droid and
    /// planet, and picks one. Its states: DroidBay (browsing), Loading (the chapter's map scene is
    /// loaded on top), Planet (the map is shown) and Unloading (back to browsing). Coming back from
    /// a level goes straight to the map of the current chapter.
    /// </summary>
    public class DroidBayFSM : Singleton<DroidBayFSM>
    {
        #region EVENTS
        /// <summary>
        /// This is raised after every switch made through ChangeState, with the new state already
        /// current.
        /// </summary>
        public static event Action OnDroidBayFSMChangedState;
        /// <summary>
        /// Only SelectMemory and LoadNextChapterCoroutine raise this. StartLoadingPlanet changes
        /// the index without raising it.
        /// </summary>
        public static event Action<int> OnChangedCurrentMemoryIndex;
        public static event Action<string> OnStartLoadingPlanet;
        public static event Action<string> OnPlanetLoaded;
        /// <summary>
        /// Listeners receive the name the unload used, which is empty when no planet was recorded.
        /// </summary>
        public static event Action<string> OnUnloadedPlanet;
        #endregion

        #region INSPECTOR MEMBERS
        /// <summary>
        /// mainCamera is optional; MainCamera falls back to Camera.main when it is left empty.
        /// </summary>
        [Header("References")]
        [SerializeField] private Camera mainCamera;
        public GameObject galaxyObject;
        /// <summary>
        /// List order sets the browsing order and the indexes stored in currentMemoryIndex. Null
        /// entries are skipped by the name lookup.
        /// </summary>
        public List<DroidMemoryData> memories = new List<DroidMemoryData>();

        /// <summary>
        /// ZoomToPlanet tweens the camera to the planet's position plus zoomOffset over
        /// zoomDuration seconds. With the default offset of (0, 0, -10), a planet at the origin
        /// puts the camera at z = -10.
        /// </summary>
        [Header("Zoom")]
        public Vector3 zoomOffset = new Vector3(0f, 0f, -10f);
        public float zoomDuration = 1f;
        #endregion

        #region MEMBERS
        /// <summary>
        /// LockEndNodePosition sets these two fields together: it stores the node and raises the
        /// flag.
        /// </summary>
        [HideInInspector] public bool islockNode;
        [HideInInspector] public int lockNode;

        /// <summary>
        /// The four state instances are created once in Awake, and the IsFsmIn queries compare
        /// against them by reference.
        /// </summary>
        private FSM fsm;
        private DroidBayState droidBayState;
        private LoadingPlanetState loadingState;
        private PlanetState planetState;
        private UnloadingPlanetState unloadingState;

        /// <summary>
        /// This is the index into memories of the selected chapter. Start sets it from the current
        /// map and falls back to 0 when the map is not listed.
        /// </summary>
        private int currentMemoryIndex = 0;
        /// <summary>
        /// The name of the map scene the loading state brought in. The unloading state unloads that
        /// scene and clears this field.
        /// </summary>
        private string loadedPlanet = string.Empty;
        /// <summary>
        /// This is true only when PlanetState itself hid the galaxy. DroidBayState therefore
        /// reactivates only a galaxy that was active when the map appeared.
        /// </summary>
        private bool galaxyHiddenByPlanet = false;
        #endregion

        #region PROPERTIES
        public Camera MainCamera
        {
            get { return mainCamera != null ? mainCamera : Camera.main; }
        }

        public int CurrentMemoryIndex
        {
            get { return currentMemoryIndex; }
        }

        public DroidMemoryData CurrentMemoryData
        {
            // Returns null for an empty list; otherwise the entry at currentMemoryIndex, which may
            // itself be null.
            get { return memories.Count > 0 ? memories[currentMemoryIndex] : null; }
        }

        #endregion

        #region LIFECYCLE METHODS
        private void Awake()
        {
            // Building the machine in Awake means it exists before Start or any other component's
            // Start can switch state.
            fsm = FSM.CreateFSM(this);
            droidBayState = new DroidBayState();
            loadingState = new LoadingPlanetState();
            planetState = new PlanetState();
            unloadingState = new UnloadingPlanetState();
            fsm.AddFSMState(new FSM.FSMState[] { droidBayState, loadingState, planetState, unloadingState });
        }

        private void Start()
        {
            // GetMemoryIndex returns -1 for an unlisted or empty map name, and Max turns that into
            // the first memory. For example, a map found at index 2 selects 2, while an unknown
            // map selects 0.
            currentMemoryIndex = Mathf.Max(0, GetMemoryIndex(CurrentMap));
            // Entering DroidBayState shows the selected memory and hides the other planets. This
            // happens even on return from a level, just before the map load starts.
            ChangeState(droidBayState, null);

            // Back from a level: its map is shown again at once; an event's level goes back to the event's scene.
            if (Singleton<BlackBoard>.IsInstanceValid && Singleton<BlackBoard>.Instance.cameFromGame && Singleton<DordaTo>.Instance.eventsController.InEvent)
            {
                // The event check comes first, so a return from an event's level never reopens the
                // chapter map.
                StartCoroutine(BackToEvent());
            }
            else if (Singleton<BlackBoard>.IsInstanceValid && Singleton<BlackBoard>.Instance.cameFromGame && CurrentMemoryData != null && !CurrentMemoryData.Locked)
            {
                // The load is not animated, so the droid does not move forward, and music plays
                // once the map is shown. A locked memory stays in browsing.
                StartLoadingPlanet(CurrentMemoryData.memoryName, false, true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops any coroutine still running on this component, including the loading and
            // unloading states' work.
            StopAllCoroutines();
        }

        /// <summary>
        /// The event's scene is loaded once the bay's own loading screen is gone (a load asked for
        /// during another is refused).
        /// </summary>
        private IEnumerator BackToEvent()
        {
            // Polls once per frame until no loading screen instance exists.
            while (ObnoNex.Menu.Loading.LoadingScreen.isInstanced())
            {
                yield return null;
            }
            Singleton<DordaTo>.Instance.eventsController.GoToEventScene();
        }
        #endregion

        #region STATE QUERIES
        public bool IsFsmInDroidBayState()
        {
            return fsm != null && fsm.GetCurrentState() == droidBayState;
        }

        public bool IsFsmInLoadingState()
        {
            return fsm != null && fsm.GetCurrentState() == loadingState;
        }

        public bool IsFsmInPlanetState()
        {
            return fsm != null && fsm.GetCurrentState() == planetState;
        }

        public bool IsFsmInUnloadingState()
        {
            return fsm != null && fsm.GetCurrentState() == unloadingState;
        }
        #endregion

        #region MEMORY SELECTION
        public void SelectNextMemory()
        {
            // Past the last memory, this wraps to the first through SelectMemory.
            SelectMemory(currentMemoryIndex + 1);
        }

        public void SelectPreviousMemory()
        {
            SelectMemory(currentMemoryIndex - 1);
        }

        /// <summary>
        /// Browsing wraps around; only works while browsing. The leaving droid goes out and the
        /// new one comes in.
        /// </summary>
        public void SelectMemory(int index)
        {
            // The call is ignored while a map is loading, shown or unloading, so the selection
            // cannot change under a map in use.
            if (memories.Count == 0 || !IsFsmInDroidBayState())
            {
                return;
            }
            // The double modulo also wraps negative values. With 5 memories, index -1 gives ((-1 %
            // 5) + 5) % 5 = 4, and index 5 gives 0.
            int newIndex = ((index % memories.Count) + memories.Count) % memories.Count;
            // Reselecting the same memory, including in a one-item list, plays no droid animation
            // and raises no event.
            if (newIndex == currentMemoryIndex)
            {
                return;
            }
            // The old memory is hidden before the index moves, because CurrentMemoryData follows
            // the index.
            ShowMemory(CurrentMemoryData, false);
            currentMemoryIndex = newIndex;
            ShowMemory(CurrentMemoryData, true);
            if (OnChangedCurrentMemoryIndex != null)
            {
                OnChangedCurrentMemoryIndex(currentMemoryIndex);
            }
        }

        /// <summary>
        /// Makes the selected memory the player's current map.
        /// </summary>
        public void SetCurrentMapByMemory()
        {
            if (CurrentMemoryData == null)
            {
                return;
            }
            Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(CurrentMemoryData.memoryName);
        }

        /// <summary>
        /// Stars won in the selected memory over all the stars it has (0 to 1).
        /// </summary>
        public float GetPercentageOfStarsArchievedForCurrentMemory()
        {
            if (CurrentMemoryData == null)
            {
                return 0f;
            }
            string chapter = CurrentMemoryData.memoryName;
            DordaTo dordaTo = Singleton<DordaTo>.Instance;
            // A chapter that was never opened has no progression entry and counts as 0.
            if (!dordaTo.memoryCard.planetProgression.ExistProgression(chapter, "coreMemories"))
            {
                return 0f;
            }
            // The maximum is node count times the chapter's top tier. For example, 20 nodes at
            // tier 3 give 60 stars, and 45 won stars then return 0.75.
            int totalStars = dordaTo.configuration.progression.GetNodeCount(chapter) * LevelDataController.GetChapterMaxTierInt(chapter);
            // This guard avoids a division by zero for a chapter with no nodes or no tiers.
            if (totalStars <= 0)
            {
                return 0f;
            }
            int stars = dordaTo.memoryCard.planetProgression.GetStarsAchievedUntilFarthestLevel(chapter, "coreMemories");
            return Mathf.Clamp01((float)stars / totalStars);
        }
        #endregion

        #region PLANET LOADING
        /// <summary>
        /// Loads the chapter's map on top of the droid bay and shows it; animated moves the droid to
        /// the table first, playMusic switches to the planet's music once the map is shown.
        /// </summary>
        public void StartLoadingPlanet(string planetName, bool animated, bool playMusic)
        {
            // The call is ignored while a load or unload runs, so loads cannot overlap. A call
            // while a map is already shown goes through and re-enters the loading state.
            if (string.IsNullOrEmpty(planetName) || IsFsmInLoadingState() || IsFsmInUnloadingState())
            {
                return;
            }
            // An unlisted planet keeps the current selection, so CurrentMemoryData may then
            // describe a different chapter from the one loading.
            int index = GetMemoryIndex(planetName);
            if (index >= 0)
            {
                currentMemoryIndex = index;
            }
            // The loading state reads exactly these three keys and casts them to string and bool.
            Hashtable parameters = new Hashtable();
            parameters["planet"] = planetName;
            parameters["animated"] = animated;
            parameters["playMusic"] = playMusic;
            ChangeState(loadingState, parameters);
        }

        /// <summary>
        /// Leaves the map for the droid bay; onUnloaded runs once the map scene is gone.
        /// </summary>
        public IEnumerator UnloadCurrentPlanet(Action onUnloaded = null)
        {
            // When no map is loading or shown, the method finishes at once and still calls
            // onUnloaded.
            if (!IsFsmInPlanetState() && !IsFsmInLoadingState())
            {
                if (onUnloaded != null)
                {
                    onUnloaded();
                }
                yield break;
            }
            // A load in progress is allowed to finish before the unload starts.
            while (IsFsmInLoadingState())
            {
                yield return null;
            }
            ChangeState(unloadingState, null);
            // UnloadingPlanetState switches back to DroidBayState at its end, which ends this
            // wait.
            while (IsFsmInUnloadingState())
            {
                yield return null;
            }
            if (onUnloaded != null)
            {
                onUnloaded();
            }
        }

        /// <summary>
        /// From one chapter's map straight to the next chapter's.
        /// </summary>
        public void LoadNextChapter(string nextPlanetName)
        {
            StartCoroutine(LoadNextChapterCoroutine(nextPlanetName));
        }

        private IEnumerator LoadNextChapterCoroutine(string nextPlanetName)
        {
            // Stops the current music before the map goes away. The next chapter's music starts
            // only once its map is shown.
            AudioEventsBroadcaster.SendMusicEvent("Music", MasterSoundManager.EventOption.STOP, null);
            yield return StartCoroutine(UnloadCurrentPlanet());
            // The index is set after the unload finishes, so the unloading state's droid GoBack
            // still applies to the old chapter.
            int index = GetMemoryIndex(nextPlanetName);
            if (index >= 0)
            {
                currentMemoryIndex = index;
                if (OnChangedCurrentMemoryIndex != null)
                {
                    OnChangedCurrentMemoryIndex(currentMemoryIndex);
                }
            }
            Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(nextPlanetName);
            // The load is animated, so the new chapter's droid moves forward as its map loads.
            StartLoadingPlanet(nextPlanetName, true, true);
        }

        public void PlayPlanetMusic()
        {
            // A memory with no music event leaves the current music playing.
            if (CurrentMemoryData != null && !string.IsNullOrEmpty(CurrentMemoryData.musicAudioEvent))
            {
                AudioEventsBroadcaster.SendMusicEvent(CurrentMemoryData.musicAudioEvent, MasterSoundManager.EventOption.SWITCH, null);
            }
        }

        /// <summary>
        /// Reloads the sounds the selected memory needs on its map or in its levels.
        /// </summary>
        public void ForceReloadSoundAssets(MasterSoundManager.SoundLocationType location, Action onReloaded = null)
        {
            // GAME picks the in-level list, and any other location picks the map list. With no
            // selected memory, null is passed on, and MasterSoundManager then calls onReloaded at
            // once.
            string[] sounds = CurrentMemoryData == null ? null
                : (location == MasterSoundManager.SoundLocationType.GAME ? CurrentMemoryData.soundsNeededInGame : CurrentMemoryData.soundsNeededInMap);
            Singleton<MasterSoundManager>.Instance.ForceReloadSoundAssets(sounds, onReloaded);
        }
        #endregion

        #region FTUE
        public void DisableGalaxyObject()
        {
            if (galaxyObject != null)
            {
                galaxyObject.SetActive(false);
            }
        }

        /// <summary>
        /// Moves the droid bay camera close to the selected memory's planet.
        /// </summary>
        public void ZoomToPlanet()
        {
            if (CurrentMemoryData == null || CurrentMemoryData.memoryPlanet == null || MainCamera == null)
            {
                return;
            }
            Vector3 target = CurrentMemoryData.memoryPlanet.transform.position + zoomOffset;
            // The DOTween tween is started and not awaited; the camera keeps moving after this
            // returns.
            MainCamera.transform.DOMove(target, zoomDuration);
        }

        /// <summary>
        /// The next map to open starts its camera at that node.
        /// </summary>
        public void LockEndNodePosition(string chapter, int node)
        {
            lockNode = node;
            islockNode = true;
        }
        #endregion

        #region PRIVATE methods
        private static string CurrentMap
        {
            get
            {
                DordaTo dordaTo = Singleton<DordaTo>.Instance;
                // Returns an empty string when any link in the chain is missing, which
                // GetMemoryIndex maps to -1.
                return dordaTo != null && dordaTo.memoryCard != null && dordaTo.memoryCard.user != null ? dordaTo.memoryCard.user.GetCurrentMap() : string.Empty;
            }
        }

        private int GetMemoryIndex(string memoryName)
        {
            for (int i = 0; i < memories.Count; i++)
            {
                // The match ignores case, so a memory name and a map or scene name may differ in
                // letter case.
                if (memories[i] != null && string.Equals(memories[i].memoryName, memoryName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private void ChangeState(FSM.FSMState state, Hashtable parameters)
        {
            // The event fires only after fsm.ChangeState returns.
            fsm.ChangeState(state, parameters);
            if (OnDroidBayFSMChangedState != null)
            {
                OnDroidBayFSMChangedState();
            }
        }

        private static void ShowMemory(DroidMemoryData memory, bool show)
        {
            if (memory == null)
            {
                return;
            }
            if (memory.memoryPlanet != null)
            {
                memory.memoryPlanet.SetActive(show);
                // Only the first Renderer found under the planet gets the material.
                Renderer planetRenderer = memory.memoryPlanet.GetComponentInChildren<Renderer>();
                // Before DordaTo is ready, no material is picked and the planet keeps its current
                // one. After that, locked and unlocked memories get their own materials.
                Material material = !DordaTo.isReady ? null : (memory.Locked ? memory.lockedMaterial : memory.unlockedMaterial);
                if (planetRenderer != null && material != null)
                {
                    // Setting sharedMaterial assigns the asset itself rather than creating a
                    // per-renderer copy.
                    planetRenderer.sharedMaterial = material;
                }
            }
            if (memory.memoryDroid != null)
            {
                // Showing a memory makes its droid enter with its sound; hiding it makes the droid
                // exit with its sound.
                if (show)
                {
                    memory.memoryDroid.EnterScreen();
                    memory.memoryDroid.PlayEnterSound();
                }
                else
                {
                    memory.memoryDroid.ExitScreen();
                    memory.memoryDroid.PlayExitSound();
                }
            }
        }

        private void SetMainCameraActive(bool active)
        {
            if (MainCamera != null)
            {
                MainCamera.enabled = active;
            }
        }
        #endregion

        #region STATES
        /// <summary>
        /// Browsing the memories: the selected one's droid and planet are shown.
        /// </summary>
        [Serializable]
        public class DroidBayState : FSM.FSMState
        {
            public override void Enter(Hashtable _parameters)
            {
                // The cast assumes these states run only in the machine that DroidBayFSM's Awake
                // builds.
                DroidBayFSM bay = owner as DroidBayFSM;
                // Turns back on the camera that PlanetState switched off.
                bay.SetMainCameraActive(true);
                if (bay.galaxyHiddenByPlanet && bay.galaxyObject != null)
                {
                    bay.galaxyObject.SetActive(true);
                }
                bay.galaxyHiddenByPlanet = false;
                // Only the planets of unselected memories are deactivated here; their droids are
                // not touched.
                for (int i = 0; i < bay.memories.Count; i++)
                {
                    if (i != bay.currentMemoryIndex && bay.memories[i] != null && bay.memories[i].memoryPlanet != null)
                    {
                        bay.memories[i].memoryPlanet.SetActive(false);
                    }
                }
                ShowMemory(bay.CurrentMemoryData, true);
            }
        }

        /// <summary>
        /// The chapter's map scene loads on top: progression, atlas and sounds of the chapter are
        /// made ready first; when the scene is in, its MapController starts and the map is shown.
        /// </summary>
        [Serializable]
        public class LoadingPlanetState : FSM.FSMState
        {
            public override void Enter(Hashtable _parameters)
            {
                DroidBayFSM bay = owner as DroidBayFSM;
                // These values come from StartLoadingPlanet, and the casts throw if a key is
                // missing.
                string planet = (string)_parameters["planet"];
                bool animated = (bool)_parameters["animated"];
                bool playMusic = (bool)_parameters["playMusic"];
                // Enter returns at once. The state stays current until the coroutine switches to
                // PlanetState.
                bay.StartCoroutine(Load(bay, planet, animated, playMusic));
            }

            private IEnumerator Load(DroidBayFSM bay, string planet, bool animated, bool playMusic)
            {
                if (OnStartLoadingPlanet != null)
                {
                    OnStartLoadingPlanet(planet);
                }

                if (animated && bay.CurrentMemoryData != null && bay.CurrentMemoryData.memoryDroid != null)
                {
                    bay.CurrentMemoryData.memoryDroid.GoForward();
                }

                DordaTo dordaTo = Singleton<DordaTo>.Instance;
                // A first visit creates the chapter's progression entry.
                if (!dordaTo.memoryCard.planetProgression.ExistProgression(planet, "coreMemories"))
                {
                    dordaTo.memoryCard.planetProgression.AddProgression(planet, "coreMemories");
                }
                if (dordaTo.memoryCard.user.GetCurrentMap() != planet)
                {
                    dordaTo.memoryCard.user.SetCurrentMap(planet);
                }
                // UpdateAtlas runs only after the current map has been set to this planet.
                dordaTo.UpdateAtlas();

                // Waits for the map sounds. MasterSoundManager calls back after every load answers
                // or its timeout passes, and at once for an empty list.
                bool soundsReady = false;
                bay.ForceReloadSoundAssets(MasterSoundManager.SoundLocationType.MAP, () => soundsReady = true);
                while (!soundsReady)
                {
                    yield return null;
                }

                // The scene load is skipped when a scene of that name is already loaded.
                if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(planet).isLoaded)
                {
                    AsyncOperation load = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(planet, LoadSceneMode.Additive);
                    // When no operation comes back, the code goes on without waiting.
                    if (load != null)
                    {
                        while (!load.isDone)
                        {
                            yield return null;
                        }
                    }
                }
                // The map's own Awake runs with the scene; MapController leaves its start to us. It asks for
                // its window only if the window manager is ready, so the bay's own window is shown first.
                yield return null;
                // The wait happens only when the window manager is initialized but not yet ready.
                // An uninitialized one is not waited for.
                while (Singleton<WindowManager>.Instance.Initialized && !Singleton<WindowManager>.Instance.IsReady)
                {
                    yield return null;
                }

                // The name is recorded before InitComponent, so the unload can still find the
                // scene even when the map has no controller.
                bay.loadedPlanet = planet;
                if (Singleton<MapController>.IsInstanceValid)
                {
                    Singleton<MapController>.Instance.InitComponent();
                }
                else
                {
                    Debug.LogError("[DroidBayFSM] The map scene " + planet + " has no MapController.");
                }

                // PlanetState is entered even when no MapController was found.
                bay.ChangeState(bay.planetState, null);
                if (playMusic)
                {
                    bay.PlayPlanetMusic();
                }
                if (OnPlanetLoaded != null)
                {
                    OnPlanetLoaded(planet);
                }
            }
        }

        /// <summary>
        /// The map is shown: the droid bay's camera and galaxy step aside.
        /// </summary>
        [Serializable]
        public class PlanetState : FSM.FSMState
        {
            public override void Enter(Hashtable _parameters)
            {
                DroidBayFSM bay = owner as DroidBayFSM;
                bay.SetMainCameraActive(false);
                // The flag is set only when this state actually hides an active galaxy.
                if (bay.galaxyObject != null && bay.galaxyObject.activeSelf)
                {
                    bay.galaxyObject.SetActive(false);
                    bay.galaxyHiddenByPlanet = true;
                }
            }
        }

        /// <summary>
        /// The map scene goes away and the droid comes back from the table.
        /// </summary>
        [Serializable]
        public class UnloadingPlanetState : FSM.FSMState
        {
            public override void Enter(Hashtable _parameters)
            {
                DroidBayFSM bay = owner as DroidBayFSM;
                bay.StartCoroutine(Unload(bay));
            }

            private IEnumerator Unload(DroidBayFSM bay)
            {
                // The name is captured first because it is cleared below, and the unload event
                // receives this captured name.
                string planet = bay.loadedPlanet;
                // An empty name, or a scene not currently loaded, skips the unload while the rest
                // of this method still runs.
                if (!string.IsNullOrEmpty(planet) && UnityEngine.SceneManagement.SceneManager.GetSceneByName(planet).isLoaded)
                {
                    AsyncOperation unload = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(planet);
                    if (unload != null)
                    {
                        while (!unload.isDone)
                        {
                            yield return null;
                        }
                    }
                }
                bay.loadedPlanet = string.Empty;
                if (bay.CurrentMemoryData != null && bay.CurrentMemoryData.memoryDroid != null)
                {
                    // GoBack applies to whatever memory is selected now, which may differ from the
                    // planet just unloaded.
                    bay.CurrentMemoryData.memoryDroid.GoBack();
                }
                if (OnUnloadedPlanet != null)
                {
                    OnUnloadedPlanet(planet);
                }
                // Switching back to browsing ends UnloadCurrentPlanet's wait.
                bay.ChangeState(bay.droidBayState, null);
            }
        }
        #endregion
    }
}
