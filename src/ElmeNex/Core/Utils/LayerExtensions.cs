using UnityEngine;

namespace ElmeNex.Core.Utils
{
    public static class LayerExtensions
    {
        /// <summary>
        /// Puts the object and every descendant on the given layer.
        /// </summary>
        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            if (gameObject == null)
            {
                return;
            }
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }
    }
}
