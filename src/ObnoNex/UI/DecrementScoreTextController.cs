/*
 * A floating score label whose text color is sampled each frame from the chosen gradient at time.
 * Enabling it restarts startAnim from its first frame and resets time to 0. Removal goes through
 * the spawner's floatingLabelManager. AutoDestroy also clears the score and deactivates the
 * object, so it can be enabled again later.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.UI
{
    public class DecrementScoreTextController : MonoBehaviour
    {
        public Gradient[] colorGradients;
        public float time;
        public Gradient colorGradient;
        public TextMeshProUGUI text;
        public Outline outline;
        public Animator myAnimator;

        public AnimationClip startAnim;

        private int score;

        private Color gradientValue;

        public Transform id { get; private set; }

        private void Start()
        {
            GetComponent<Canvas>().overrideSorting = true;
        }

        /// <summary>
        /// The index must be within colorGradients. The chosen gradient is read by Update every
        /// frame.
        /// </summary>
        public void SetColorGradient(int color)
        {
            colorGradient = colorGradients[color];
        }

        public void SetID(Transform id)
        {
            this.id = id;
        }

        public void SetText(string t)
        {
            text.text = t;
        }

        public void UpdateText(string input)
        {
            text.text = input;
        }

        void Update()
        {
            // With time at 0 after OnEnable, this gives the gradient's start color until something
            // changes time.
            gradientValue = colorGradient.Evaluate(time);
            text.color = gradientValue;
        }

        public void DiscardThisController()
        {
            Singleton<SWGame>.Instance.UI.scoreSpawner.floatingLabelManager.RemoveDecrementLabel(this);
        }

        void AutoDestroy()
        {
            score = 0;
            Singleton<SWGame>.Instance.UI.scoreSpawner.floatingLabelManager.RemoveDecrementLabel(this);
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            myAnimator.Play(startAnim.name, 0, 0f);
            time = 0;
        }

    }
}
