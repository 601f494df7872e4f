/*
 * Enables the map camera and, over blendingTotalTime seconds, eases the lookup filter's amount,
 * bloom, depth fog and fog alpha from their init values to their final values. InitCamera starts
 * the Blending coroutine, which calls Blend with the elapsed ratio once per frame, ends with an
 * exact Blend(1), and then raises OnBlendFinished.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Maps
{
    public class MapCameraController : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance; subscribers are called once each time a blend
        /// completes.
        /// </summary>
        public static Action OnBlendFinished;

        [Header("Components")]
        public Camera thisCamera;

        public David_LookupFilter fxFilter;

        [SerializeField]
        [Header("FX Values")]
        private float amount_init;
        [SerializeField]
        private float amount_final = 0.83f;

        [SerializeField]
        private float bloom_intensity_init;
        [SerializeField]
        private float bloom_intensity_final = 0.1f;

        [SerializeField]
        private float bloom_threshold_init;
        [SerializeField]
        private float bloom_threshold_final = 0.179f;

        [SerializeField]
        private float depthfog_init;
        [SerializeField]
        private float depthfog_final = 0.94f;

        [SerializeField]
        private float fogcolor_alpha_init;
        /// <summary>
        /// Given on a 0–255 scale; Blend divides it by 255, so 90 becomes about 0.353 alpha.
        /// </summary>
        [SerializeField]
        private float fogcolor_alpha_final = 90;

        private float blendingCurrentTime;
        [SerializeField]
        private float blendingTotalTime = 1f;

        /// <summary>
        /// Created once in InitFx and reused on every frame of the blend.
        /// </summary>
        private WaitForEndOfFrame wait;

        private void Reset()
        {
            thisCamera = GetComponent<Camera>();
            fxFilter = GetComponent<David_LookupFilter>();
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        public void InitCamera()
        {
            thisCamera.enabled = true;

            InitFx();
        }

        #region Blend stuffs

        private void InitFx()
        {
            blendingCurrentTime = 0;

            wait = new WaitForEndOfFrame();

            StartCoroutine(Blending());
        }

        private IEnumerator Blending()
        {
            // If blendingTotalTime is 0 or less the loop is skipped and the values jump straight
            // to final. With 1 second at 60 fps, the ratios run 0, about 0.017 and so on, up to
            // just under 1.
            while (blendingCurrentTime < blendingTotalTime)
            {
                Blend(blendingCurrentTime / blendingTotalTime);

                yield return wait;

                blendingCurrentTime += Time.deltaTime;
            }

            // The loop stops short of a ratio of 1, so this call lands exactly on the final
            // values.
            Blend(1);

            if (OnBlendFinished != null)
            {
                OnBlendFinished();
            }
        }

        private void Blend(float blend_amount)
        {
            // Without a filter nothing changes, but OnBlendFinished still fires after the delay.
            if (fxFilter != null)
            {
                fxFilter.amount = Mathf.Lerp(amount_init, amount_final, blend_amount);
                fxFilter.Bloom_intensity = Mathf.Lerp(bloom_intensity_init, bloom_intensity_final, blend_amount);
                fxFilter.Bloom_threshold = Mathf.Lerp(bloom_threshold_init, bloom_threshold_final, blend_amount);
                fxFilter.DepthFog = Mathf.Lerp(depthfog_init, depthfog_final, blend_amount);
                // Only the fog alpha is blended; the existing red, green and blue are kept.
                fxFilter.fogColor = new Color(fxFilter.fogColor.r, fxFilter.fogColor.g, fxFilter.fogColor.b, Mathf.Lerp(fogcolor_alpha_init / 255, fogcolor_alpha_final / 255, blend_amount));
            }
        }

        #endregion
    }
}
