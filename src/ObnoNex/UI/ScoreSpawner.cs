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
        private readonly List<DecrementScoreTextController> activeLabels = new List<DecrementScoreTextController>();

        public void RemoveDecrementLabel(DecrementScoreTextController label)
        {
            activeLabels.Remove(label);
        }
    }
}
