/*
 * Animates a UI Text counter from its current value to a new target over about 1/speed seconds.
 * SetCounter records the start value, resets progress and enables the component. Update then steps
 * the value each frame and disables the component once the target is reached or progress reaches
 * 1.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI
{
    public class CounterTweener : MonoBehaviour
    {
        public Text text;
        public int currentCounter;
        protected int fromCounter;
        protected int targetCounter;

        /// <summary>
        /// Starts at 1, so the first Update finds nothing to animate and disables the component
        /// until SetCounter runs.
        /// </summary>
        protected float timeCount = 1;
        [Range(0, 2)]
        public float speed = 1;

        public string toStringFormat = "N0";

        private void Reset()
        {
            text = GetComponent<Text>();
        }

        private void Start()
        {
            text.text = currentCounter.ToString();
        }

        private void Update()
        {
        
            if (targetCounter != currentCounter && timeCount < 1)
            {
                timeCount = Mathf.Clamp01(timeCount + Time.deltaTime * speed);
                // Rounds up. Counting from 200 down to 100, progress 1/3 gives 166.67, which is
                // shown as 167.
                currentCounter = Mathf.CeilToInt(Mathf.Lerp((float)fromCounter, (float)targetCounter, timeCount));
                text.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(currentCounter);
            }
            else
            {
                this.enabled = false;
            }
            
        }

        public void InitOnCounterChanged(int oldTargetCounter)
        {
            currentCounter = oldTargetCounter;
            text.text = oldTargetCounter.ToString();
        }

        public void SetCounter(int newTargetCounter)
        {
            targetCounter = newTargetCounter;
            fromCounter = currentCounter;
            timeCount = 0;
            this.enabled = true;
        }
    }
}
