/*
 * Sizes a cage panel's tiled background sprite and its decorator sprites to the panel's size, and
 * keeps their sorting order in step with the panel. SetDimensions scales each sprite from the
 * graphic's dimensions and then defers to the base class. SetSortingOrder applies the order the
 * base uses to every sprite it owns. Each mesh renderer is looked up once and then cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardElements
{
    public class TiledBackgroundCagePanelRenderer : CagePanelRenderer
    {
        /// <summary>
        /// One decorator sprite plus the anchor it is attached to; a fixed dimension greater than
        /// zero replaces the scaled size on that axis.
        /// </summary>
        [System.Serializable]
        public class DecoratorConfig
        {
            public tk2dTiledSprite decoratorSprite;
            public Vector2 fixedDimensions;
            public Transform anchor;

            private MeshRenderer cachedDecoratorSpriteMeshRenderer;

            public bool HasFixedWidth()
            {
                return fixedDimensions.x > 0;
            }

            public bool HasFixedHeight()
            {
                return fixedDimensions.y > 0;
            }

            public MeshRenderer CachedDecoratorSpriteMeshRenderer
            {
                get
                {
                    if (cachedDecoratorSpriteMeshRenderer == null)
                    {
                        cachedDecoratorSpriteMeshRenderer = decoratorSprite.GetComponent<MeshRenderer>();
                    }

                    return cachedDecoratorSpriteMeshRenderer;
                }
            }
        }

        [SerializeField] protected tk2dTiledSprite backgroundSprite;
        [SerializeField] protected List<DecoratorConfig> decorators;

        private MeshRenderer cachedBackgroundSpriteMeshRenderer;

        /// <summary>
        /// Divisor applied to the graphic's dimensions in SetDimensions.
        /// </summary>
        protected override float SizeConstant
        {
            get
            {
                return 3f;
            }
        }

        private MeshRenderer CachedBackgroundSpriteMeshRenderer
        {
            get
            {
                if (cachedBackgroundSpriteMeshRenderer == null)
                {
                    cachedBackgroundSpriteMeshRenderer = backgroundSprite.GetComponent<MeshRenderer>();
                }

                return cachedBackgroundSpriteMeshRenderer;
            }
        }

        public override void SetDimensions(BoxCollider panelCollider, float horizontalSize, float verticalSize)
        {
            // Each axis is the graphic's dimension divided by SizeConstant, then multiplied by the
            // panel size on that axis: dimensions (300, 300) with sizes 2 and 1 give (200, 100).
            var spritesDimensions = graphicTransform.dimensions;
            backgroundSprite.dimensions = new Vector2(spritesDimensions.x / SizeConstant * horizontalSize, spritesDimensions.y / SizeConstant * verticalSize);

            foreach (var decorator in decorators)
            {
                decorator.decoratorSprite.dimensions = new Vector2(decorator.HasFixedWidth() ? decorator.fixedDimensions.x : spritesDimensions.x / SizeConstant * horizontalSize, 
                    decorator.HasFixedHeight() ? decorator.fixedDimensions.y : spritesDimensions.y / SizeConstant * verticalSize);
                // Reparenting to the anchor and zeroing the local position places each decorator
                // exactly at its anchor, whatever its earlier parent was.
                decorator.decoratorSprite.transform.SetParent(decorator.anchor);
                decorator.decoratorSprite.transform.localPosition = Vector3.zero;
            }

            base.SetDimensions(panelCollider, horizontalSize, verticalSize);
        }

        public override void SetSortingOrder(int sortingOrder)
        {
            base.SetSortingOrder(sortingOrder);

            // The background and all decorators take the same order that the base applies.
            CachedBackgroundSpriteMeshRenderer.sortingOrder = sortingOrder;

            foreach (var decorator in decorators)
            {
                decorator.CachedDecoratorSpriteMeshRenderer.sortingOrder = sortingOrder;
            }
        }
    }
}
