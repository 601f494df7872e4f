/*
 * Fades the board in and out by animating the material's _Alpha float when the board is shown or
 * hidden, but only for levels without horizontal in-out, which slide instead. Each handler waits
 * the given delay in a coroutine, then sets a mode flag and resets the shared counter. Update
 * advances the active fade every frame until the counter passes 1. Starting either fade stops the
 * other one.
 */
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardGame
{
    public class RenderCameraFade : MonoBehaviour
    {

        bool startFadeIn = false;
        bool startFadeOut = false;

        float timeToFade;
        /// <summary>
        /// Progress of the current fade, running from 0 to just past 1 and shared by both
        /// directions.
        /// </summary>
        float timeCounter = 0f;

        private Material material;

        // Use this for initialization
        void Awake()
        {
            material = GetComponent<Renderer>().material;
            Match3Logic.OnShowBoard += HandleOnFadeInBoard;
            Match3Logic.OnHideBoard += HandleOnFadeOutBoard;
        }

        private void OnDestroy()
        {
            Match3Logic.OnShowBoard -= HandleOnFadeInBoard;
            Match3Logic.OnHideBoard -= HandleOnFadeOutBoard;
        }

        // Update is called once per frame
        void Update()
        {
            if (startFadeIn)
            {
                FadingIn();
            }

            if (startFadeOut)
            {
                FadingOut();
            }
        }

        private void HandleOnFadeInBoard( float delayedTime, float durationTime)
        {
            if (Singleton<BlackBoard>.Instance.Level.isHorizontalInOut) { return; }

            StartCoroutine(FadeIn(delayedTime, durationTime));
        }

        private void HandleOnFadeOutBoard( float delayedTime, float durationTime)
        {
            if (Singleton<BlackBoard>.Instance.Level.isHorizontalInOut) { return; }

            StartCoroutine(FadeOut(delayedTime, durationTime));
        }

        private IEnumerator FadeIn(float time, float durationTime)
        {
            yield return new WaitForSeconds(time);
            DoFadeIn(durationTime);
        }

        private IEnumerator FadeOut(float time, float durationTime)
        {
            yield return new WaitForSeconds(time);
            DoFadeOut(durationTime);
        }

        protected void DoFadeOut( float durationTime )
        {
            startFadeIn = false;
            startFadeOut = true;

            timeToFade = durationTime;
            timeCounter = 0f;
        }

        protected void DoFadeIn( float durationTime )
        {
            startFadeIn = true;
            startFadeOut = false;

            timeToFade = durationTime;
            timeCounter = 0f;

        }

        private void FadingIn()
        {
            if (timeCounter <= 1)
            {
                // Adds the fraction of the duration that elapsed this frame: a 0.5 s fade at 60
                // fps adds about 0.033 per frame and ends after about 30 frames. Lerp clamps its
                // input, so a last step past 1 still writes the end value.
                timeCounter += Time.deltaTime * 1 / timeToFade;
                material.SetFloat("_Alpha", Mathf.Lerp(0f, 1f, timeCounter));
            }
            else
            {
                // The check comes before the step, so the flag clears on the frame after the
                // counter passes 1.
                startFadeIn = false;
            }
        }

        private void FadingOut()
        {
            if (timeCounter <= 1)
            {
                timeCounter += Time.deltaTime * 1 / timeToFade;
                material.SetFloat("_Alpha", Mathf.Lerp(1f, 0f, timeCounter));
            }
            else
            {
                startFadeOut = false;
            }
        }
    }
}
