/*
 * Base behaviour for a level node on the map. InitComponent spawns the renderer prefab as a child
 * and shrinks the node to minScale; InitNode later lets Update scale it by camera distance. The
 * unlocked and active setters forward to the renderer, and the methods below push stars, the hard
 * ribbon and mission tiles to it. A click, when windows are ready and map input is not locked,
 * raises the static OnButtonClicked event with the level number, then calls the subclass's
 * GotoGame. Level numbers come from the GameObject name, and difficulty and mission lookups use
 * the grandparent's name.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using Core.Json;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Core.Json.Levels;

namespace ObnoNex.Maps.Bases.Abstract
{
    public abstract class AbstractLevelButton : MonoBehaviour, IPointerClickHandler
    {
        #region EVENTS
        /// <summary>
        /// These events are static and shared by every level button, so one subscriber hears clicks
        /// and animated star changes from all nodes.
        /// </summary>
        public static event Action<int> OnButtonClicked;
        public static event Action<int> OnNewAnimatedStars;
        #endregion

        #region INSPECTOR MEMBERS
        [Header("Visual Settings")]
        public float fallof = 48;
        public float threshold = 3;
        [Header("References")]
        public GameObject levelbuttonRenderer;
        public WindowId windowIdPopup;
        #endregion

        #region MEMBERS

        [HideInInspector] public bool wasAlreadyCompleted = false;
        protected AbstractLevelButtonRenderer abtractLevelButtonRenderer;
        protected int levelDifficulty;
        [SerializeField] protected bool isUnlocked;
        [SerializeField] protected bool isActive;
        /// <summary>
        /// Stays false from InitComponent until InitNode. Until then Update skips scaling, so the
        /// node stays at minScale.
        /// </summary>
        [HideInInspector] public bool isInitialized = false;
        private int stars;
        protected float distance;
        protected float step;
        [SerializeField] protected Vector3 originalScale = Vector3.one;
        [SerializeField] protected Vector3 minScale = new Vector3(0.001f, 0.001f, 0.001f);
        [SerializeField] private bool isVisible;
        private bool logShowed;
        #endregion

        #region PROPERTIES

        public int levelNumber
        {
            get
            {
                // Parses the GameObject name, so a node named "12" is level 12. int.Parse throws
                // FormatException for a non-numeric name, and an empty name gives -1.
                return !string.IsNullOrEmpty(name) ? int.Parse(name) : -1;
            }
        }
        public int Stars
        {
            get
            {
                return stars;
            }
        }

        /// <summary>
        /// IsUnlocked: get or set the state of the node (true for unlocked and false for locked)
        /// When getting set to true it plays the unlocking animation.
        /// </summary>
        public bool IsUnlocked
        {
            get
            {
                return isUnlocked;
            }
            set
            {
                // The field is written before the renderer call. The renderer must already exist
                // from InitComponent, or the call throws.
                isUnlocked = value;
                if (isUnlocked)
                {
                    Unlock();
                }
                else
                {
                    Lock();
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // Activate is left to the subclass, while deactivation goes through the renderer.
                isActive = value;
                if (isActive)
                {
                    Activate();
                }
                else
                {
                    Desactivate();
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                // Hiding snaps the node to minScale at once. Showing it again does not restore the
                // scale here; Update does that on its next frame once the node is initialized.
                if(!isVisible)
                {
                    transform.localScale = minScale;
                }
            }
        }
        #endregion

        #region PUBLIC methods

        public virtual void InitComponent(WindowId windowIdPopup = WindowId.LevelInfoPopup)
        {
            IsVisible = true;
            //Instantiate node renderer
            GameObject rendererGo = Instantiate(levelbuttonRenderer);
            rendererGo.transform.SetParent(transform);
            rendererGo.transform.localPosition = Vector3.zero;

            // Starts shrunk so the node does not appear at full size before InitNode enables
            // distance scaling.
            transform.localScale = minScale;

            isInitialized = false;
            abtractLevelButtonRenderer = rendererGo.GetComponent<AbstractLevelButtonRenderer>();

            abtractLevelButtonRenderer.InitComponent();

            // rendererScale is read after the renderer's own InitComponent, so any value set there
            // is the one applied.
            rendererGo.transform.localScale = abtractLevelButtonRenderer.rendererScale;

            // The parameter shadows the inspector field. This assignment replaces the inspector
            // value with the argument, which defaults to LevelInfoPopup.
            this.windowIdPopup = windowIdPopup;
        }

        public void InitNode()
        {
            isInitialized = true;
        }
        #endregion

        #region LIFECYCLE METHODS

        protected virtual void OnDestroy()
        {
            // Stops all coroutines running on this behaviour, so none continue after destruction.
            StopAllCoroutines();
        }

        protected virtual void Update()
        {
            if(!IsVisible)
            {
                return;
            }

            if (!isInitialized)
            {
                return;
            }
            // Example with fallof 48 and threshold 3: distance 40 gives originalScale and 52 gives
            // minScale. Distance 49.5 gives step (49.5 - 48) / 3 = 0.5, halfway between the two.
            distance = Vector3.Distance(Singleton<MapController>.Instance.cameraMap.transform.position, transform.position);
            if (distance > fallof + threshold)
            {
                gameObject.transform.localScale = minScale;
            }
            else if (distance < fallof)
            {
                gameObject.transform.localScale = originalScale;
            }
            else
            {
                step = (distance - fallof) / threshold;
                gameObject.transform.localScale = Vector3.Lerp(originalScale, minScale, step);
            }
        }

        #endregion

        #region LEVEL BUTTON BEHAVIOUR

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored while WindowManager is not ready or MapController has input
            // locked. The event fires before GotoGame, so listeners see the level number first.
            if (Singleton<WindowManager>.Instance.IsReady && !Singleton<MapController>.Instance.IsInputLock)
            {
                if (OnButtonClicked != null)
                {
                    OnButtonClicked(levelNumber);
                }
                GotoGame();
            }
        }

        /// <summary>
        /// Returns a MapNodePosition struct with the data to give to DropShip view
        /// </summary>
        /// <returns>The current map node position.</returns>
        public MapNodePosition GetCurrentMapNodePosition()
        {
            MapNodePosition mapNodePosition = new MapNodePosition();
            // Camera position and rotation are taken in world space, while the node position is
            // local to its parent. Rotation is stored as Euler angles in degrees.
            mapNodePosition.xPos = Singleton<MapController>.Instance.cameraMap.transform.position.x;
            mapNodePosition.yPos = Singleton<MapController>.Instance.cameraMap.transform.position.y;
            mapNodePosition.zPos = Singleton<MapController>.Instance.cameraMap.transform.position.z;

            mapNodePosition.distance = Singleton<MapController>.Instance.moveCameraBehaviour.T_CurrentDistance;

            mapNodePosition.xNodePos = transform.localPosition.x;
            mapNodePosition.yNodePos = transform.localPosition.y;
            mapNodePosition.zNodePos = transform.localPosition.z;

            Vector3 rot = Singleton<MapController>.Instance.cameraMap.transform.rotation.eulerAngles;
            mapNodePosition.xRot = rot.x;
            mapNodePosition.yRot = rot.y;
            mapNodePosition.zRot = rot.z;

            return mapNodePosition;
        }

        public virtual void OpenButtonLevelInfo()
        {
            GotoGame();
        }

        /// <summary>
        /// Method that sets the level unlocked without triggering the unlock animation.
        /// Can be useful for when we reload the map and we don't one to play the unlocked animation again.
        /// </summary>
        public void SetUnlockedWithoutAnimation()
        {
            // Writes the field directly, bypassing the IsUnlocked setter, so the renderer's Unlock
            // is not called.
            isUnlocked = true;
        }

        protected abstract void Activate();

        protected virtual void Desactivate()
        {
            abtractLevelButtonRenderer.Desactivate();
        }

        protected virtual void Unlock()
        {
            abtractLevelButtonRenderer.Unlock();
        }

        protected virtual void Lock()
        {
            abtractLevelButtonRenderer.Lock();
        }

        public void SetNumberOfStars(int number, bool animated)
        {
            // The star count is stored on both paths, but only the animated path raises
            // OnNewAnimatedStars.
            stars = number;

            if (animated)
            {
                abtractLevelButtonRenderer.SetAnimateTier(number);

                if (OnNewAnimatedStars != null)
                {
                    OnNewAnimatedStars(number);
                }
            }
            else
            {
                abtractLevelButtonRenderer.SetTier(number);
            }
        }

        public virtual void Enable()
        {
            abtractLevelButtonRenderer.Enable();
        }

        public virtual void Disable()
        {
            abtractLevelButtonRenderer.Disable();
        }

        public virtual void SetAsPurchasable()
        {
            abtractLevelButtonRenderer.SetAsPurchasable();
        }

        protected abstract void CheckTiers();

        protected abstract void GotoGame();

        protected virtual void ManageHardRibbonActivation()
        {
            // The grandparent's name picks the level set, and the index is zero-based, so level 5
            // looks up index 4. A difficulty at or above DordaTo.HARD_DIFFICULTY shows the hard
            // ribbon; this method never hides it.
            int difficulty = LevelDataController.GetLevelDifficulty(Singleton<DordaTo>.Instance.gameLevels, transform.parent.parent.name, levelNumber - 1);
            if (difficulty >= DordaTo.HARD_DIFFICULTY)
            {
                abtractLevelButtonRenderer.ShowHard();
            }
        }

        protected virtual void ManageMissionTileActivation()
        {
            // Only renderers that override HasTileToCollect to return true get a tile. Here the
            // level number is passed without the minus one used for difficulty, and a null sprite
            // leaves the renderer unchanged.
            if(abtractLevelButtonRenderer.HasTileToCollect())
            {
                Sprite tileSprite = Singleton<DordaTo>.Instance.missionsManager.GetActiveCollectTileSpriteForLevel(transform.parent.parent.name, levelNumber);
                if(tileSprite != null)
                {
                    abtractLevelButtonRenderer.ShowTileToCollect(tileSprite);
                }
            }
            
        }

        public void RefreshMissionTileIcon()
        {
            // Public entry that reruns the mission tile check from outside the class.
            ManageMissionTileActivation();
        }

        protected abstract void CheckLevelData();

        public abstract void ConfigureButton();

        public abstract void ConfigureBlackboard();


        #endregion
    }
}
