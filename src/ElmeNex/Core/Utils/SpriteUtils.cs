/*
 * Makes a standalone copy of a tile's picture. It copies the model's layer, world scale, rotation
 * and, when the model has a SpriteRenderer, its colour and sorting, then places the copy at a
 * world position.
 */
using UnityEngine;

namespace ElmeNex.Core.Utils
{
    public class SpriteUtils : Singleton<SpriteUtils>
    {
        /// <summary>
        /// A new parentless object that shows the sprite with the model's world scale and rotation,
        /// placed at the given world position.
        /// </summary>
        public SpriteRenderer CopyTile(Sprite sprite, Transform model, Vector3 worldPosition)
        {
            // With no model the name comes from the sprite, so the sprite must not be null then.
            GameObject copy = new GameObject("Copy of " + (model != null ? model.name : sprite.name));
            SpriteRenderer spriteRenderer = copy.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            if (model != null)
            {
                copy.layer = model.gameObject.layer;
                // The copy has no parent, so its local scale is its world scale and it shows as
                // large as the model.
                copy.transform.localScale = model.lossyScale;
                copy.transform.rotation = model.rotation;
                SpriteRenderer modelRenderer = model.GetComponent<SpriteRenderer>();
                if (modelRenderer != null)
                {
                    spriteRenderer.color = modelRenderer.color;
                    spriteRenderer.sortingLayerName = modelRenderer.sortingLayerName;
                    spriteRenderer.sortingOrder = modelRenderer.sortingOrder;
                }
            }
            copy.transform.position = worldPosition;
            return spriteRenderer;
        }
    }
}
