/*
 * Keeps the shadow hidden until OnLand shows it. For trigger value 0, plays the bite 3D audio
 * event and the spark particles; any other value does nothing.
 */
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
    public class SteelPeckerController : MonoBehaviour
    {
        public ParticleSystem spark;

        public GameObject shadow;

        public string biteAudioEvent = "JakkuLayout_Pecker_bite";

        #region Init

        private void Awake()
        {
            shadow.SetActive(false);
        }

        #endregion

        #region Animations

        public void OnLand()
        {
            shadow.SetActive(true);
        }

        public void LaunchTriggerEvent(int trigger)
        {
            if (trigger == 0)
            {
                AudioEventsBroadcaster.Send3DAudioEvent(biteAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);

                spark.Play();
            }
        }

        #endregion
    }
}
