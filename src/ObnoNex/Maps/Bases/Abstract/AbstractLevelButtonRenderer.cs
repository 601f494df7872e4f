/*
 * Base for the visual part of a level node, which AbstractLevelButton instantiates and drives
 * through the abstract state methods. Awake sets the render queue of the shared materials on child
 * renderers and remembers the material named "Exo-ExtraBold SDF Material"; OnDestroy resets that
 * one material. The purchasable, hard and tile hooks do nothing by default.
 */
using Core.Json;
using DG.Tweening;
using UnityEngine;

namespace ObnoNex.Maps.Bases.Abstract
{
    public abstract class AbstractLevelButtonRenderer : MonoBehaviour
    {
        #region INSPECTOR MEMBERS

        [Header("Visibility check references")]
        public Renderer visibilityRenderChecker;
        public Transform midPoint;
        public Transform topPoint;
        #endregion

        #region MEMBERS
        /// <summary>
        /// AbstractLevelButton applies this scale to the spawned renderer after calling
        /// InitComponent.
        /// </summary>
        public Vector3 rendererScale = new Vector3(0.8f, 0.8f, 0.8f);
        private Material fontMaterial;
        #endregion

        #region PUBLIC methods

        public virtual void Awake()
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                // sharedMaterials are assets shared with every renderer that uses them, so the
                // queue change also reaches objects outside this node. Null slots are skipped.
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material == null)
                    {
                        continue;
                    }
                    if (material.name == "Exo-ExtraBold SDF Material")
                    {
                        fontMaterial = material;
                    }
                    material.renderQueue = 3002;
                }
            }
        }

        public abstract void InitComponent();

        #endregion

        #region LIFECYCLE METHODS
        public virtual void OnDestroy()
        {
            if (fontMaterial != null)
            {
                // A render queue of -1 makes Unity use the shader's own queue again. The other
                // materials keep 3002.
                fontMaterial.renderQueue = -1;
            }
        }

        #endregion
        public abstract void Activate();
        public abstract void Enable();
        public abstract void Disable();
        public abstract void DirectActivate();
        public abstract void Desactivate();
        public abstract void Unlock();
        public abstract void Lock();
        public abstract void SetTier(int tierNumber);
        public abstract void SetAnimateTier(int tierNumber);
        public virtual void SetAsPurchasable()
        {

        }
        public virtual void ShowHard()
        {

        }
        public virtual bool HasTileToCollect()
        {
            return false;
        }
        public virtual void ShowTileToCollect(Sprite tileSprite)
        {

        }
    }
}
