/*
 * Starts the speeder loop 3D audio event on the assigned AudioSource whenever this object's
 * renderer becomes visible to a camera.
 */
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
    public class ReySpeederController : MonoBehaviour
    {
        #region Properties

        [Header("")]
        public AudioSource audioSource;

        #endregion

        #region Methods 

        private void Reset()
        {
            // Runs in the editor when the component is added or reset, filling audioSource from
            // the same object.
            audioSource = GetComponent<AudioSource>();
        }

        #endregion

        #region Events

        private void OnBecameVisible()
        {
            AudioEventsBroadcaster.Send3DAudioEvent("JakkuLayout_Speeder_loop", audioSource);
        }

        #endregion
    }
}
