using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// Where the HUD's floating score labels come from.
    /// </summary>
    public class ScoreSpawner : MonoBehaviour
    {
        public FloatingLabelManager floatingLabelManager;
    }

    /// <summary>
    /// Keeps the floating score labels on screen; a label leaves the list when it is done.
    /// </summary>
    public class FloatingLabelManager : MonoBehaviour
    {
        public DecrementScoreTextController decrementLabelPrefab;

        private readonly List<DecrementScoreTextController> activeLabels = new List<DecrementScoreTextController>();

        public int ActiveLabels
        {
            get { return activeLabels.Count; }
        }

        /// <summary>
        /// A label for the element id (reused when one is already showing for it).
        /// </summary>
        public DecrementScoreTextController GetDecrementLabel(Transform id)
        {
            for (int i = 0; i < activeLabels.Count; i++)
            {
                if (activeLabels[i] != null && activeLabels[i].id == id)
                {
                    return activeLabels[i];
                }
            }
            if (decrementLabelPrefab == null)
            {
                return null;
            }
            DecrementScoreTextController label = Instantiate(decrementLabelPrefab, transform);
            label.SetID(id);
            activeLabels.Add(label);
            return label;
        }

        public void RemoveDecrementLabel(DecrementScoreTextController label)
        {
            activeLabels.Remove(label);
        }
    }
}
