namespace ObnoNex.Game.WorldRepresentation.Layout
{
    using UnityEngine;

    /// <summary>
    /// Utility class to grab a game object into a controller creation mechanism
    /// </summary>
    public class AssetToBePickedUpByController : MonoBehaviour
    {
        public static event System.Action<GameObject> OnSendAssetForController;

        private void Reset()
        {
        }

        private void Awake()
        {
        }

        private void Start()
        {
            // Sent once from Start; only listeners already subscribed at that moment receive this
            // object, and later subscribers never do.
            if (OnSendAssetForController != null)
            {
                OnSendAssetForController(gameObject);
            }
        }

        private void OnDestroy()
        {
        }
    }
}
