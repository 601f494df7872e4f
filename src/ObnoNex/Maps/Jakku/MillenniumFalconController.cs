/*
 * Runs a ship take-off on the map. TakeOff fires the same trigger on the ship, shadow and cloth
 * animators, disables map input and the current window's top buttons, and hides the mission popup.
 * The remaining public methods play or stop sand particles, switch on the engine glow and hide the
 * ship. ShowCommingSoon reports completion to the CinematicActor on this object.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.UI.Windows;
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
    public class MillenniumFalconController : MonoBehaviour
    {
        public Animator ship;
        public Animator shadow;
        public Animator cloth;

        public ParticleSystem sandParticle;

        public GlowLooper glowLooper;

        private CinematicActor cinematicActor;

        public float waitTimeUntilNextPlanetPopup = 1;

        #region Init

        public void Start()
        {
            cinematicActor = GetComponent<CinematicActor>();

            // The glow stays hidden until StartEngine turns it on.
            glowLooper._renderer.enabled = false;
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        #endregion

        public void TakeOff()
        {
            ship.SetTrigger("TakeOff");
            shadow.SetTrigger("TakeOff");
            cloth.SetTrigger("TakeOff");

            Singleton<MapController>.Instance.DisableInput(this);
            (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).DisableTopButtons(this);
            (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).HideMissionPopup(false);
        }

        public void ShowCommingSoon()
        {
            cinematicActor.CallToOnActionCompleted();
        }

        protected IEnumerator WaitAndShowCommingSoon()
        {
            // Delays completion by waitTimeUntilNextPlanetPopup seconds (1 by default) before
            // notifying the cinematic actor.
            yield return new WaitForSeconds(waitTimeUntilNextPlanetPopup);
            cinematicActor.CallToOnActionCompleted();
        }

        #region Animations

        public void PlayParticle()
        {
            sandParticle.Play();
        }

        public void StopParticle()
        {
            sandParticle.Stop();
        }

        public void StartEngine()
        {
            // The renderer is enabled before InitComponent so the glow is visible once looping
            // starts.
            glowLooper._renderer.enabled = true;
            glowLooper.InitComponent();
        }


        public void Disable()
        {
            ship.gameObject.SetActive(false);
            shadow.gameObject.SetActive(false);
        }

        #endregion
    }
}
