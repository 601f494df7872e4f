/*
 * Plays sand particles together with a worm 3D audio event that alternates between in and out on
 * each EmitParticle call. ShowShadow and HideShadow switch the shadow object on and off.
 */
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
    public class NightwatcherWormController : MonoBehaviour
    {

        #region Properties

        [Header("")]
        public ParticleSystem sandParticle;

        public GameObject shadow;

        public string wormInAudioEvent = "JakkuLayout_Worm_in";

        public string wormOutAudioEvent = "JakkuLayout_Worm_out";

        bool wormInAnim = true;

		
        #endregion

        #region Animations

		public void EmitParticle()
        {
            sandParticle.Play();

            if (wormInAnim)
            {
                AudioEventsBroadcaster.Send3DAudioEvent(wormInAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);
            }
            else
            {
                AudioEventsBroadcaster.Send3DAudioEvent(wormOutAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);
            }

            // The flip makes calls alternate: the first plays the in event, the second the out
            // event, the third the in event again, and so on.
            wormInAnim = !wormInAnim;
        }

        public void ShowShadow()
        {
            shadow.SetActive(true);
        }

        public void HideShadow()
        {
            shadow.SetActive(false);
        }

      #endregion
    }
}
