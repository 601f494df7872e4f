/*
 * Shows one mission tile's icon, a "+N" label for what was collected in the current level, and a
 * fill bar for overall progress toward a total. Init records the starting count and refreshes the
 * display at once. SetCount adds the level's collection on top of that starting count and raises
 * OnSetCount. Each bar refresh runs as a coroutine that raises OnProgressbarUpdated once the fill
 * reaches its target.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace ObnoNex.UI
{
	public class MissionTileIndicator : MonoBehaviour
	{
		public float fillTime = 0.5f;
		public Image image;
		public Image barProgress;
		public Text label;
        public MissionTileIndicatorAnimator missiontileaIndicatorAnimator;

		/// <summary>
		/// After SetCount, current equals initCount plus collectedInLevel, and initCount is fixed
		/// by Init. Repeated SetCount calls therefore replace the level amount rather than add to
		/// it: Init(s, 3, 10) then SetCount(2) gives 5, and a later SetCount(4) gives 7, not 9.
		/// </summary>
		private int total, current, initCount, collectedInLevel;
		private float time;

		public event Action OnSetCount;
		public event Action OnProgressbarUpdated;

		public void Init(Sprite _sprite, int _current, int _total)
		{
			initCount = _current;
			current = _current;
			total = _total;

			image.sprite = _sprite;
			barProgress.fillAmount = 0;
			UpdateValuesNow();
		}

		public void SetCount(int _count)
		{
			current = initCount + _count;
			collectedInLevel = _count;
			UpdateValues();
			if(OnSetCount != null)
			{
				OnSetCount();
			}
		}

		private void UpdateValues()
		{
			// When an animator is assigned, nothing is refreshed here, so the label and bar keep
			// their old values until UpdateValuesNow is called.
			if(missiontileaIndicatorAnimator == null)
			{
				UpdateValuesNow();
			}
		}

		public void UpdateValuesNow()
        {
            label.text = "+" + collectedInLevel.ToString();

            // A total of zero or less skips the bar and avoids dividing by zero, but the label is
            // still set.
            if(total > 0)
			{
				// For example, current 5 and total 10 give a fill target of 0.5.
				float valueToFill = (float)current / (float)total;
				StartCoroutine(AnimateBarProgress(valueToFill, fillTime));
			}
        }

		private string GetValuePercentFormat(int current)
        {
            return string.Format("{0}/{1}", current, total);
        }

		#region Animation Methods

		/// <summary>
		/// Lerps from the current fill to the target over duration seconds; 0.5 s at 60 fps takes
		/// about 30 steps. The loop ends before lerpVal reaches 1, so the target is set once it
		/// ends.
		/// </summary>
		private System.Collections.IEnumerator AnimateBarProgress(float fillAmount, float duration)
		{
			time = duration;
			var lastAmount = barProgress.fillAmount;
			while (time > 0)
			{
				float lerpVal = 1 - time / duration;
				barProgress.fillAmount = Mathf.Lerp(lastAmount, fillAmount, lerpVal);
				time -= Time.deltaTime;
				yield return null;
			}
			barProgress.fillAmount = fillAmount;

			if(OnProgressbarUpdated != null)
			{
				OnProgressbarUpdated();
			}
		}

		#endregion
	}
}
